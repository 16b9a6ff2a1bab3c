using UnityEngine;

/// <summary>
/// A clickable action icon (Pop_Action, Pop_Look, Pop_Getout). Its collider is handed to the
/// InteractionManager, which sends a click or a Validate press on it to the parent's interaction;
/// the icon's layer (InteractionActivateIcon or InteractionDeActivateIcon) tells which. A clicked
/// icon hides and ignores clicks until it is activated again.
/// </summary>
[AddComponentMenu("Scripts/Icon/IconAction")]
public class IconAction : BaseIcon
{
	private bool m_Clicked = false;

	public override void Initialize(GameObject parent, Vector2 relativePosition)
	{
		base.Initialize(parent, relativePosition);

		InteractionManager interactionManager = (InteractionManager)FindObjectOfType(typeof(InteractionManager));
		if (interactionManager != null)
		{
			interactionManager.AddIconCollider(GetComponent<Collider>());
		}
	}

	/// <summary>
	/// Shows the icon and makes it clickable again, also after a Click.
	/// </summary>
	public override void Activate()
	{
		m_Clicked = false;
		base.Activate();
	}

	public void Click()
	{
		m_Clicked = true;
		DeActivate();
	}

	public bool IsClicked()
	{
		return m_Clicked;
	}

	/// <summary>
	/// Back to the start: hidden and not clicked.
	/// </summary>
	public void Reset()
	{
		m_Clicked = false;
		DeActivate();
	}
}
