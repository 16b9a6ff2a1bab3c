/*
 * Shows a pop-up for an obtained object. SetObject activates the child of "Cont_object" whose name
 * matches and writes the TextManager description into every cached text mesh. Show plays a jingle.
 * The screen asks to be hidden through OnHideScreen when any animation event fires, when
 * "Cont_Obtention_Obj" is clicked, or when Validate is pressed.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/GUI/ObjectObtentionGUI")]
public class ObjectObtentionGUI : GUIScreen
{
	private string			m_ObjectName;
	private tk2dTextMesh[]	m_TextMeshes;
	
	#region Public methods

	// Use this for initialization
	public override void Awake()
	{
		// Cached once, so text meshes added under the screen later are not updated by SetObject.
		m_TextMeshes = gameObject.GetComponentsInChildren<tk2dTextMesh>();
		// Searches the scene only when no TextManager is already set.
		if (m_TextManager == null)
		{
			m_TextManager = (TextManager)FindObjectOfType(typeof(TextManager));
		}
		
		base.Awake();
	}
	
	public override void Show()
	{
		base.Show();
		SoundHelper.PlayJingle(this, SoundType.FXSoundType.FX_GUI_OBJECT_OBTENTION);
	}
	
	// Animation events
	public override void OnAnimationEvent(string eventName)
	{
		// The event name is not checked, so any animation event hides the screen.
		Hashtable notificationData = new Hashtable();
		notificationData.Add("screenID", GUIManager.GUIType.ObjectObtentionGUI);
		NotificationCenter.DefaultCenter.PostNotification(this, "OnHideScreen", notificationData);

	}
	
	public override void OnInteractiveItem(string item)
	{
		switch (item)
		{
		case "Cont_Obtention_Obj":
			Hashtable notificationData = new Hashtable();
			notificationData.Add("screenID", GUIManager.GUIType.ObjectObtentionGUI);
			NotificationCenter.DefaultCenter.PostNotification(this, "OnHideScreen", notificationData);
			SoundHelper.StopJingle(this);
			break;
		}
	}
	
	public override bool OnInputKey()
	{
		if (!m_IsActive) return false;
		
		if (MPInputManager.IsStarting("Validate", 1))
		{
			OnInteractiveItem("Cont_Obtention_Obj");
			SoundHelper.StopJingle(this);
		}
		
		// Returns false even after handling Validate, so the key is never reported as consumed.
		return false;
	}
	
	public void SetObject(string objectName)
	{
		m_ObjectName = objectName;
		Transform objectCont = transform.Find("Cont_object");
		// Names are compared exactly, and if none match, every child ends up inactive.
		for (int i=0; i<objectCont.childCount; i++)
		{
			if (objectCont.GetChild(i).name == m_ObjectName)
			{
				objectCont.GetChild(i).gameObject.SetActive(true);
			}
			else
			{
				objectCont.GetChild(i).gameObject.SetActive(false);
			}
		}
		string desc = m_TextManager.GetObjectObtentionDesc(objectName);
		foreach (tk2dTextMesh textMesh in m_TextMeshes)
		{
			textMesh.text = desc;
			textMesh.Commit();
		}
	}
	#endregion
}
