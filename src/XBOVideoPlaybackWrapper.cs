/*
 * Plays no video: on start it goes straight to the end handler, which activates the target and, if
 * a method name is set, sends that name to the target as a message; none of the playback fields
 * are read.
 */
using UnityEngine;

public class XBOVideoPlaybackWrapper :MonoBehaviour
{
	#region Public Variables
	
	public string m_movieFileName;
	public float  m_prePlaybackDelayTime;
	public float  m_postPlaybackFadeTime = 1.0f;
	public float  m_postPlaybackHoldTime;
	public int    m_movieWidth;
	public int    m_movieHeight;
	public GameObject target;
	
	public string functionEvent = string.Empty;
	
	#endregion //Public Variables
	
	#region Variables
	
	private bool  m_issuePluginEvent    = false;
	
	private bool  m_isPlaying           = false;
	private bool  m_isPaused            = false;
	private bool  m_playbackJustFinished= false;
	private bool  m_initialized         = false;
	
	#endregion //Variables
	
	#region Private/Protected Methods 
	
	void Start ()
	{
		OnVideoEnd();
	}
	
	void OnVideoEnd()
	{
		Debug.Log("Video end...");
		
		if(target != null)
		{
			target.SetActive(true);
			// A null or empty name skips the message, but the target is still activated.
			if(functionEvent != null && functionEvent !=string.Empty)
			{
				target.SendMessage(functionEvent);
			}
		}
	}
	
	#endregion // Private/Protected Methods
}
