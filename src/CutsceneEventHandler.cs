/*
 * Routes one cutscene step, given as a Hashtable, to the component on this GameObject that carries
 * it out. ProcessEvent reads the "event" string and calls the matching private handler. Each
 * handler except EndSequence fetches its component with GetComponent, and logs a warning and
 * returns when the component is absent; otherwise it unboxes its parameters from the table and
 * passes them on. The sequencer event classes in this document build these tables, so the key
 * names and boxed types they write must match the casts here.
 */
using System.Collections;
using UnityEngine;

public class CutsceneEventHandler : MonoBehaviour
{
	public void ProcessEvent(Hashtable data)
	{
		// A missing "event" key yields null, and null or a name with no case below falls through
		// the switch and does nothing; a non-string value throws InvalidCastException.
		string theEvent = (string) data["event"];
		switch(theEvent)
		{
			case "MoveCamera":
				MoveCamera(data);
				break;
			case "LockCamera":
				LockCamera(data);
				break;
			case "UnlockCamera":
				UnlockCamera(data);
				break;
			case "MoveCharacter":
				MoveCharacter(data);
				break;
			case "EndSequence":
				EndSequence(data);
				break;
			case "PlayAnimationBoss1":
				PlayAnimationBoss1(data);
				break;
			case "ShowDialog":
				ShowDialog(data);
				break;
			case "Wait":
				Wait(data);
				break;
			case "OpenSecurityDoor":
				OpenSecurityDoor(data);
				break;
			case "ShowGUI":
				ShowGUI(data);
				break;
			case "MoveBossToServerHit":
				MoveBossToServerHit(data);
				break;
			case "Boss2CheckScreen":
				Boss2CheckScreen(data);
				break;
			case "PlayMusic":
				PlayMusic(data);
				break;
			case "ShowCredits":
				ShowCredits(data);
				break;
		}
	}
	
	/// <summary>
	/// Needs a GameCameraBase on this object. The table must hold "targetPosition" as a boxed
	/// Vector3, and "onFinished" is handed to the camera as the follow-up name.
	/// </summary>
	private void MoveCamera(Hashtable data)
	{
		GameCameraBase cameraBase = GetComponent<GameCameraBase>();
		if(cameraBase == null)
		{
			Debug.LogWarning("No GameCameraBase component on target for event MoveCamera!!");
			return;
		}
		
		// Unboxing throws if the key is missing or holds anything but a Vector3, for example a
		// Vector2.
		Vector3 targetPosition = (Vector3) data["targetPosition"];
		string onFinished = (string) data["onFinished"];
		cameraBase.CutsceneMoveCamera(targetPosition, onFinished);
	}
	
	private void LockCamera(Hashtable data)
	{
		GameCameraBase cameraBase = GetComponent<GameCameraBase>();
		if(cameraBase == null)
		{
			Debug.LogWarning("No GameCameraBase component on target for event LockCamera!!");
			return;
		}
		
		// This is a reference cast, so a missing key or a null target reaches the camera as null.
		Transform target = (Transform) data["target"];
		cameraBase.CutsceneLockCamera(target);
	}
	
	private void UnlockCamera(Hashtable data)
	{
		GameCameraBase cameraBase = GetComponent<GameCameraBase>();
		if(cameraBase == null)
		{
			Debug.LogWarning("No GameCameraBase component on target for event UnlockCamera!!");
			return;
		}
		
		cameraBase.CutsceneUnlockCamera();
	}
	
	private void MoveCharacter(Hashtable data)
	{
		MovingObject player = GetComponent<MovingObject>();
		if(player == null)
		{
			Debug.LogWarning("No MovingObject component on target for event MoveCharacter!!");
			return;
		}
		
		Vector3 targetPosition = (Vector3) data["targetPosition"];
		string onFinished = (string) data["onFinished"];
		player.CutsceneMoveCharacter(targetPosition, onFinished);
	}
	
	/// <summary>
	/// Needs no component. It posts "OnEndCutscene" from this handler, then posts the follow-up
	/// name as a second notification unless that name is empty, so listeners see the end notice
	/// first.
	/// </summary>
	private void EndSequence(Hashtable data)
	{
		NotificationCenter.DefaultCenter.PostNotification(this, "OnEndCutscene");
		
		string onFinished = (string) data["onFinished"];
		if(onFinished != string.Empty)
			NotificationCenter.DefaultCenter.PostNotification(this, onFinished);
	}
	
	private void PlayAnimationBoss1(Hashtable data)
	{
		Boss1 boss1 = GetComponent<Boss1>();
		if(boss1 == null)
		{
			Debug.LogWarning("No Boss1 component on target for event PlayAnimationBoss1!!");
			return;
		}
		
		string animName = (string) data["animName"];
		string onFinished = (string) data["onFinished"];
		boss1.CutscenePlayAnimation(animName, onFinished);
	}
	
	private void ShowDialog(Hashtable data)
	{
		GameManager gameManager = GetComponent<GameManager>();
		if(gameManager == null)
		{
			Debug.LogWarning("No GameManager component on target for event ShowDialog!!");
			return;
		}
		
		// The value must be a boxed int; a boxed long or float here throws InvalidCastException.
		int dialogID = (int) data["dialogID"];
		string onFinished = (string) data["onFinished"];
		gameManager.CutsceneShowDialog(dialogID, onFinished);
	}
	
	private void ShowGUI(Hashtable data)
	{
		GameManager gameManager = GetComponent<GameManager>();
		if(gameManager == null)
		{
			Debug.LogWarning("No GameManager component on target for event ShowDialog!!");
			return;
		}
		
		// The value is unboxed as int and then converted to GUIType, so the table must hold a
		// boxed int or an enum whose underlying type is int.
		GUIManager.GUIType theGUI = (GUIManager.GUIType) ((int)data["GUI"]);
		gameManager.CutsceneShowGUI(theGUI);
	}
	
	private void Wait(Hashtable data)
	{
		TimeManager timeManager = GetComponent<TimeManager>();
		if(timeManager == null)
		{
			Debug.LogWarning("No TimeManager component on target for event Wait!!");
			return;
		}
		
		// The value must be a boxed float exactly: 2 or 2.0 boxed as int or double throws
		// InvalidCastException.
		float duration = (float) data["duration"];
		string onFinished = (string) data["onFinished"];
		timeManager.CutsceneWait(duration, onFinished);
	}
	
	private void OpenSecurityDoor(Hashtable data)
	{
		SecurityDoorInteraction securityDoorInteraction = GetComponent<SecurityDoorInteraction>();
		if(securityDoorInteraction == null)
		{
			Debug.LogWarning("No SecurityDoorInteraction component on target for event OpenSecurityDoor!!");
			return;
		}
		
		string onFinished = (string) data["onFinished"];
		securityDoorInteraction.CutsceneOpenSecurityDoor(onFinished);
	}
	
	/// <summary>
	/// Asks the Boss2 on this object to move, passing the follow-up name; Boss2CheckScreen below
	/// uses the same component but reads nothing from the table.
	/// </summary>
	private void MoveBossToServerHit(Hashtable data)
	{
		Boss2 boss2 = GetComponent<Boss2>();
		if(boss2 == null)
		{
			Debug.LogWarning("No Boss2 component on target for event MoveBossToServerHit!!");
			return;
		}
		
		string onFinished = (string) data["onFinished"];
		boss2.MoveBossToServerHit(onFinished);
	}
	
	private void Boss2CheckScreen(Hashtable data)
	{
		Boss2 boss2 = GetComponent<Boss2>();
		if(boss2 == null)
		{
			Debug.LogWarning("No Boss2 component on target for event MoveBossToServerHit!!");
			return;
		}
		
		boss2.Boss2CheckScreen();
	}
	
	private void PlayMusic(Hashtable data)
	{
		GameManager gameManager = GetComponent<GameManager>();
		if(gameManager == null)
		{
			Debug.LogWarning("No GameManager component on target for event PlayMusic!!");
			return;
		}
		
		// A boxed int is required, matching what PlayMusic writes.
		int musicID = (int) data["musicID"];
		gameManager.CutscenePlayMusic(musicID);
	}
	
	private void ShowCredits(Hashtable data)
	{
		GameManager gameManager = GetComponent<GameManager>();
		if(gameManager == null)
		{
			Debug.LogWarning("No GameManager component on target for event ShowCredits!!");
			return;
		}
		
		gameManager.CutsceneShowCredits();
	}
}
