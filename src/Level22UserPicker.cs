/*
 * Shows the session user name and a localized title in text meshes, rewriting the name on user
 * events, on any frame where it differs from the session's, and every two seconds from a
 * coroutine.
 */
using UnityEngine;
using System.Collections;

public class Level22UserPicker : MonoBehaviour
{
	public GameObject userName;
	public GameObject userPicker;
	// Use this for initialization
	void Start ()
	{
		// Sets the session's name formatting before the first name is read, so the shown name is
		// cleaned, falls back to '§' and is capped at 20 characters.
		MPGameSession.UserNameFormater.ASCIICleanerEnabled = true;
		MPGameSession.UserNameFormater.ASCIIFallback = '§';
		MPGameSession.UserNameFormater.MaxLen = 20;
		
		MPAppEvents.OnUserChanged += this.OnUserChanged;
		MPAppEvents.OnUserLoggedOut += OnUserLoggedOut;
		MPAppEvents.OnUserLoggedIn += OnSignInComplete;
		
		ChangeUserName( MPGameSession.Instance.UserName );
		
		TextManager textManager = (TextManager)FindObjectOfType(typeof(TextManager));
		// The title text is looked up by key from the first TextManager found.
		ChangeTitle(textManager.GetMenusText("Txt_ChangeProfile"));
		
		StartCoroutine( coUpdateName() );
	}
	
	void OnUserChanged()
	{
		UnityEngine.Debug.Log("[Level22UserPicker] OnUserChanged !" );
		ChangeUserName( MPGameSession.Instance.UserName );
	}
	
	void OnUserLoggedOut()
	{
		UnityEngine.Debug.Log("[Level22UserPicker] OnUserLoggedOut !" );
		// On log-out a dash placeholder is shown instead of the session name.
		ChangeUserName( "-" );
	}
	
	void OnSignInComplete()
	{
		UnityEngine.Debug.Log("[Level22UserPicker] OnSignInComplete !" );
		ChangeUserName( MPGameSession.Instance.UserName );
	}
	
	void ChangeUserName(string usrname)
	{
		// Every text mesh under userName gets the same text, and each is committed so the change
		// appears.
		var texts = userName.GetComponentsInChildren<tk2dTextMesh>();
		foreach(var t in texts){
			t.text = usrname;
			t.Commit();
		}
	}
	
	/// <summary>
	/// Sets the picker's title text.
	/// </summary>
	void ChangeTitle(string title)
	{
		var texts = userPicker.GetComponentsInChildren<tk2dTextMesh>();
		foreach(var t in texts){
			t.text = title;
			t.Commit();
		}
	}
	
	void Update()
	{
		// Compares against the name's first text mesh, so the name is rewritten only when the
		// session's differs. Throws if the name has no text mesh.
		if(userName.GetComponentsInChildren<tk2dTextMesh>()[0].text != MPGameSession.Instance.UserName)
		{
			ChangeUserName(MPGameSession.Instance.UserName);
		}
	}
	
	IEnumerator coUpdateName()
	{
		// Unlike Update, this rewrites the name without comparing, for as long as the coroutine
		// runs.
		while(true)
		{
			ChangeUserName(MPGameSession.Instance.UserName);
			yield return new WaitForSeconds(2);
		}
	}
}
