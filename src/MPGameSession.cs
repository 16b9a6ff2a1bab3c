/*
 * Keeps one persistent session object that tracks which user is active and raises login, logout,
 * user change and new-session events. Instance creates the object on demand; Awake makes the first
 * copy the instance and starts polling, and removes the component from any later copy. A coroutine
 * calls UpdateUserId once a second, which compares the polled user id with the last one only while
 * both _polling and _userEngagned are set. StopPolling and RestartPolling switch polling, and
 * RequestSignIn engages the user again after a logout. The underscore-prefixed methods at the end
 * supply the platform answers for user id, name and sign-in state.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MPGameSession : MonoBehaviour
{
	/// <summary>
	/// Replaced by a fresh Guid each time a user logs in or changes; stays Guid.Empty until the
	/// first login.
	/// </summary>
	private Guid _guid = Guid.Empty;
	
	public const int UNKNOWN_USER = -1;
	
	private int _user_id = UNKNOWN_USER;
	private const float UPDATE_DELAY = 1;
	
	/// <summary>
	/// Static so that only the first MPGameSession to wake sets itself up; nothing resets it, so
	/// every later copy drops its component.
	/// </summary>
	private static bool _inited = false;
	private static bool _userEngagned = false;
	
	/// <summary>
	/// Shared by all copies; RestartPolling sets it, StopPolling clears it, and UpdateUserId does
	/// nothing while it is false.
	/// </summary>
	private static bool _polling = false;
	
	public static void Initialize()
	{
		Debug.Log("[MPGameSession] Initialize...");
		// Reading Instance creates the persistent object if none exists yet.
		_instance = Instance;
	}
	
	private static MPGameSession _instance=null;
	
	public static MPGameSession Instance
	{
		get
		{
			if(_instance==null)
			{
				Debug.Log("[MPGameSession] Initialize Instance");
				GameObject go = new GameObject();
				DontDestroyOnLoad(go);
				go.name = "MPGameSession";
				// AddComponent runs Awake at once, which also sets _instance and starts the
				// polling coroutine.
				_instance = go.AddComponent<MPGameSession>();
			}
			return _instance;
		}	
	}
	
	
	
	public Guid SessionId {get { return _guid; }}	
	public int UserId { get { return _user_id; } }
	
	public string UserUniqId 
	{
		get 
		{
			// With no known user both this and UserName return an empty string without asking the
			// platform.
			if(_user_id != UNKNOWN_USER)
			{
				return _getUID(_user_id);
			}
			else
			{
				return string.Empty;
			}
		}
	}
	
	public string UserName 
	{
		get 
		{
			if(_user_id!=UNKNOWN_USER)
			{
				// The platform name goes through UserNameFormater.Clean, so it is cut to MaxLen
				// characters plus "...".
				return UserNameFormater.Clean(_getUserName(_user_id));
			}
			else
			{
				return string.Empty;
			}
		}
	}
	
	void Awake()
	{
		Debug.Log("[MPGameSession] Awake...");
		
		//Avoid Duplicated MPGameSession
		if(_inited==false)
		{
			_inited = true;
			_userEngagned = false;
			_instance = this;
			DontDestroyOnLoad(this.gameObject);
			_init();
			StartCoroutine(coUserMonitor()); //Start polling
		}
		else
		{
			// Destroy(this) removes only this component; the duplicate's game object stays in the
			// scene.
			Destroy(this);
		}
	}
	
	public bool IsPolling() 
	{
		return _polling;
	}
	
	public void StopPolling()
	{
		Debug.Log("[MPGameSession] Stop Polling...");
		_polling = false;		
	}
	
	public void RestartPolling()
	{
		Debug.Log("[MPGameSession] Start Polling...");
		_polling = true;		
		UpdateUserId();
	}
	
	IEnumerator coUserMonitor() 
	{
		Debug.Log("[MPGameSession] coUserMonitor poller started !");
		
		// Polls once before the first one-second wait, so a user is picked up on the frame the
		// coroutine starts.
		RestartPolling();
		
		while(true)
		{
			yield return new WaitForSeconds(UPDATE_DELAY);
			UpdateUserId();
		}
	}
	
	void UpdateUserId()
	{
		// Nothing happens while polling is stopped or no user is engaged. Once the user is lost,
		// _userEngagned stays false until a sign-in is requested.
		if(_polling && _userEngagned)
		{
			int oldUserId = _user_id;
			_user_id = _getActiveUserId();
			
			// Trace: old id UNKNOWN_USER (-1) and a poll of 1 make a new session id and raise
			// FireUserLoggedIn(1); a later poll of 2 raises FireUserChanged(1, 2); a poll of -1
			// raises the logout event and disengages.
			if(_user_id != oldUserId)
			{
				if(_user_id == UNKNOWN_USER)
				{
					Debug.Log("[MPGameSession] User identity lost...");
					_userEngagned = false;
					MPAppEvents.FireUserLoggedOut();
				}
				else
				{
					if(oldUserId == UNKNOWN_USER)
					{
						// The new session id is made before the login event, so its handlers
						// already read the new SessionId.
						GenerateNewSessionId();
						Debug.Log("[MPGameSession] User loged in "+_user_id+".");
						MPAppEvents.FireUserLoggedIn(_user_id);
					}
					else
					{
						Debug.Log("[MPGameSession] User changed ( "+oldUserId+" >> "+_user_id+"...");
						GenerateNewSessionId();						 
						MPAppEvents.FireUserChanged(oldUserId, _user_id);
					}
				}
			}
		}
	}
	
	private void GenerateNewSessionId()
	{
		_guid = Guid.NewGuid();
		Debug.Log("[MPGameSession] New Game Session ID");
		MPAppEvents.FireNewGameSession();
	}	
	
	public bool IsUserSignedIn()
	{
		// Only a known user can be signed in; the answer then comes from _isSignedIn.
		if(_user_id != UNKNOWN_USER)
			return _isSignedIn(_user_id);
		else
			return false;
	}
	
	public void RequestSignIn()
	{
		// The user who signs in is picked up by the next poll.
		_userEngagned = true;
		// The engaged flag is set even when a sign-in is already under way, so polling resumes
		// either way.
		if(!IsSomeoneSigningIn())
		{
			Debug.Log("[MPGameSession] Request Sign in...");
			_signIn();	
		}
		else
		{
			Debug.Log("[MPGameSession] Already Signing-in...");
		}
	}
	
	public bool IsSomeoneSigningIn()
	{
		return _isSigningIn();		
	}

	public bool HasNewUserEngaged()
	{
		return _newUserEngaged();
	}
	
	/// <summary>
	/// Stops polls from picking up user changes until RequestSignIn; the current _user_id is kept.
	/// </summary>
	public void DesengageUser()
	{
		_userEngagned = false;
	}
	
	//----------------------------------------------------------------
	// Sub Class
	//------------------------------	
	public class UserNameFormater
	{
		public static bool ASCIICleanerEnabled = false;
		public static char ASCIIFallback = '?';
		public static int MaxLen = 60;
		
		/// <summary>
		/// Truncates to MaxLen chars plus "...". For example, 70 chars become the first 60 followed
		/// by "...". With ASCIICleanerEnabled set, characters above 127 become ASCIIFallback, one for
		/// the two halves of a surrogate pair.
		/// </summary>
		public static string Clean(string str)
		{
			string cleaned = string.Empty;
			
			// Builds the result one character at a time by string concatenation; a null str throws
			// here.
			for(int i=0;i<str.Length;++i)
			{
				// This check runs only when a character exists at index MaxLen, so a string of
				// exactly MaxLen characters gets no "...".
				if(i==MaxLen)
				{
					cleaned+="...";
					break;
				}
				else
				{				
					if(ASCIICleanerEnabled && str[i] > 127)
					{
						if(!char.IsLowSurrogate(str[i]))
							cleaned+=ASCIIFallback;
					}
					else
					{
						cleaned+=str[i];
					}
				}
			}
			
			return cleaned;
		}
	}
	
	
	//----------------------------------------------------------------
	// Platform Specific
	//------------------------------
	void _init()
	{
		// Marks the user as engaged so the first poll in coUserMonitor can detect the active user.
		_userEngagned = true;
	}
	
	
	void _signIn()
	{
	}
	
	string _getUID(int userId)
	{
		return string.Empty;
	}
	
	string _getUserName(int userId)
	{
		return "TestÜserÑamé";
	}
	
	bool _isSigningIn()
	{
		return false;
	}
	
	bool _isSignedIn(int userId)
	{
		return true;
	}
	
	int _getActiveUserId()
	{
		// Reports user 1, so the first poll turns UNKNOWN_USER into a login of user 1.
		return 1;
	}
	
	/// !!!!!!! May return true even if same user !!!!!!!
	bool _newUserEngaged()
	{
		return true;
	}
	
}
