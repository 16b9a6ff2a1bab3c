using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Manages everything related to the audio in the game:
/// - Plays the music.
/// - Manages the fade in/fade out when the music changes.
/// - Plays sound effect.
/// - Manages listener position.
/// - Reads save file for current volume values.
/// </summary>
public class AudioManager : MonoBehaviour
{
	/// <summary>
	/// Retains information for a sound source.
	/// </summary>
    private class Source
    {
        public GameObject m_Emitter;
        public AudioSource m_AudioSource;
		public bool m_Paused;
    }
	
	#region Variables
	
	#region Static Variables
	
	/// <summary>
	/// Default volume (0.0 -> 1.0f) for the music and sound effects
	/// </summary>
	public static float DEFAULT_VOLUME = 1.0f;
	
	/// <summary>
	/// Indicates if the music should be played
	/// </summary>
	public static int DEFAULT_MUSIC_ON = 1;
	
	/// <summary>
	/// Indicates if the FX sounds should be played
	/// </summary>
	public static int DEFAULT_FX_ON = 1;
	
	/// <summary>
	/// Number of FX sources (allow several sounds to be played simultaneously)
	/// </summary>
	private static int FX_SOURCES_COUNT = 10;
	
	#endregion //Static Variables
	
	/************************************************************************/
	#region Public Variables
	
	/// <summary>
	/// Sound clips for music, to be linked with their prefab.
	/// </summary>
	public AudioClip[] m_MusicClips = new AudioClip[6];
	
	/// <summary>
	/// Sound clips for FXs, to be linked with their prefab.
	/// </summary>
	public AudioClip[] m_FXClips = new AudioClip[ 88 ];
	
	/// <summary>
	///  Distance at which sounds start to fade away（Default 480）
	/// </summary>
	public float m_3DDistanceMax = 480.0f;
	
	/// <summary>
	/// Distance at which spatialized ambient sounds starts to be heard（Default 128）
	/// </summary>
	public float m_3DDistanceMin = 128.0f;
	
	/// <summary>
	/// Duration in sceonds for music to fade in/out when changing.
	/// </summary>
	public float m_MusicFadeTime = 5.0f;
	
	/// <summary>
	/// Music volume coef while a jingle is played
	/// </summary>
	public float m_MusicCoefDuringJingle = 0.3f;
	
	#endregion //Public Variables
	
	/************************************************************************/
	#region Private Variables
	
	private AudioListener m_Listener;
	
	private GameCameraBase m_GameCamera;
	
	/// <summary>
	/// Two music sources crossfade; m_CurrentMusicSource is the one fading in, the other one fades
	/// out.
	/// </summary>
	private AudioSource[] m_MusicSource = new AudioSource[2];
	
	private int m_CurrentMusicSource = 0;
	
	private Source[] m_FXSources = new Source[FX_SOURCES_COUNT];
	
	private float m_MusicVolume    = AudioManager.DEFAULT_VOLUME * AudioManager.DEFAULT_MUSIC_ON;
	
	private float m_FXVolume       = AudioManager.DEFAULT_VOLUME * AudioManager.DEFAULT_FX_ON;
	
	/// <summary>
	/// -1 means the fade is not running; any other value counts seconds since the fade began.
	/// </summary>
	private float m_FadeOutTimer   = -1;
	private float m_FadeInTimer    = -1;
	
	private List<Source> m_JingleList = new List<Source>();
	private List<Source> m_JingletoDelete = new List<Source>();
	
	/// <summary>
	/// 1 normally; set to m_MusicCoefDuringJingle while any jingle is playing.
	/// </summary>
	private float m_JingleCoef = 1.0f;
	
	#endregion //Private Variables
	
	#endregion //Variables
	
	#region Private/Protected Methods 
	
	public void Awake()
	{
		// Persists the object across loads (the object lives across scene loads)
		DontDestroyOnLoad(this.gameObject);
		
		// Instanciates two sources for music (to allow the fade in/fade out to be enjoyed)
		for (int i = 0; i < 2; i++)
		{
			GameObject lSrcObj = new GameObject("Music Source " + i);
			// Looping sources live outside this object, so they survive loads on their own.
			m_MusicSource[i] = lSrcObj.AddComponent<AudioSource>();
			m_MusicSource[i].loop = true;
			DontDestroyOnLoad(m_MusicSource[i].gameObject);
		}
		
		// Instanciates multiple sources for sound effects
		for (int i = 0; i < FX_SOURCES_COUNT; i++)
        {
            // Every slot is filled here, and later loops rely on that by calling m_FXSources[i]
            // without a null check.
            m_FXSources[i] = new Source ();
            GameObject lSrcObj = new GameObject ("FX Source " + i);
            m_FXSources[i].m_AudioSource = lSrcObj.AddComponent<AudioSource> ();
            DontDestroyOnLoad (m_FXSources[i].m_AudioSource.gameObject);
        }
		
		// Gets main camera's listener
		m_Listener = GetComponent<AudioListener>();
		
		// Must run only once: Hashtable.Add throws if the keys are already there.
		SoundHelper.Init();
		
		// Wait for the StaticSave to be loaded before changing the music
		NotificationCenter.DefaultCenter.AddObserver(this, "OnStaticSaveLoaded");
		// Also read right away in case the save has already loaded before this registers.
		OnStaticSaveLoaded();
	}
	

	
	public void OnLevelWasLoaded( int level ) 
	{
		// Jingles do not carry over a scene change; the ducking is lifted.
		m_JingleList.Clear();
		m_JingletoDelete.Clear();
		m_JingleCoef = 1.0f;
		ChangeVolumeDuringJingle();
		
		// Manage music in the menus
        if (Application.loadedLevelName == "Menus")
		{
            ChangeMusic(0);
		}
		// Manage music in the levels
        else if (Application.loadedLevelName.Contains ("Ex"))
        {
			// First the world must be determined to change the music
			int lWorld;
			// Scene 21 uses world 1 music; a multiple of 5 uses track 5; otherwise level /
			// LEVELS_PER_WORLD + 1, e.g. level 7 with 5 per world gives 2.
			if(level == 21)
				lWorld = 1;
			else if (level % 5 == 0)
				lWorld = 5;
			else
				lWorld = (level / Profile.LEVELS_PER_WORLD) + 1;
			
			// Change the music only if it's different than the current one
			if( m_MusicSource[m_CurrentMusicSource].clip != m_MusicClips[ lWorld ] )
            	ChangeMusic(lWorld);
        }
		
		// Listen for groups of sounds
        NotificationCenter.DefaultCenter.AddObserver(this, "OnPlayFXSound");
        // These are added on every load; whether repeats stack depends on NotificationCenter.
        NotificationCenter.DefaultCenter.AddObserver(this, "OnStopFXSound");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnPlayJingle");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnStopJingle");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnPlayMusic");
        
		// Listen to some signals
		NotificationCenter.DefaultCenter.AddObserver(this, "OnDisplayScreen");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnHideScreen");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnChangeMusicVolume");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnChangeFXVolume");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnLevelFinished");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnLoadScene");
		
		// Find game camera to position the listener on it
		m_GameCamera = (GameCameraBase)FindObjectOfType(typeof(GameCameraPC));
	}

	public void Update()
	{
		// Manage music fading out
		if (m_FadeOutTimer != -1)
		{
			// Take the old source to fade it out
			int lPrevMusicSource = (m_CurrentMusicSource + 1) % 2;
			
			// Reduce music volume
			m_FadeOutTimer += Time.deltaTime;
			
			// Stop the music at the end of the fade out
			if (m_FadeOutTimer >= m_MusicFadeTime)
			{
				m_MusicSource[lPrevMusicSource].Stop();
				m_FadeOutTimer = -1;
				// The fade-in only starts once the fade-out ends, so a change takes 2 ×
				// m_MusicFadeTime (10 s by default).
				m_FadeInTimer = 0.0f;
			}
			else
			{
				// Linear fade: at 2.5 s of 5 s with volume 0.8, this gives 0.4; a track that was
				// lower (still fading in) is never raised.
				m_MusicSource[lPrevMusicSource].volume = Mathf.Min(m_MusicSource[lPrevMusicSource].volume, m_MusicVolume - (m_FadeOutTimer * m_MusicVolume / m_MusicFadeTime));
			}
		}
		
		// Manage music fading in
		if (m_FadeInTimer != -1)
		{
			// Increase music volume
			m_FadeInTimer += Time.deltaTime;
			
			// Reach the right volume at the end of the fade in
			if (m_FadeInTimer >= m_MusicFadeTime)
			{
				m_MusicSource[m_CurrentMusicSource].volume = m_MusicVolume;
				m_FadeInTimer = -1;
			}
			else
			{
				// Rises from 0 to m_MusicVolume; at 1 s of 5 s with volume 1, this gives 0.2.
				m_MusicSource[m_CurrentMusicSource].volume = m_FadeInTimer * m_MusicVolume / m_MusicFadeTime;
			}
		}
		
		// Manage jingle sounds coefficients
		CheckJingleEnd();
	}
	
	public void LateUpdate()
	{
		// Play the sounds on the left and right sides of the screen
		if(m_GameCamera != null)
        {
	        Vector3 lGamePos = m_GameCamera.transform.position;
	        lGamePos.z = 0;
	        
	        Vector3 lScaledResolution = m_GameCamera.GetScaledResolution();
	        // Moves the listener from the camera position to the centre of the visible area, with
	        // z set to 0.
	        lGamePos.x += lScaledResolution.x/2;
	        lGamePos.y += lScaledResolution.y/2;
	        
	        m_Listener.transform.position = lGamePos;
        }
	}
	
	public void LoadFirstSounds()
	{
	}
	
	/// <summary>
	/// Swaps the music by fading out the former and fading in the current track.
	/// </summary>
	/// <param name="index">Index of the track to change to</param>
	private void ChangeMusic(int index)
	{
		// Starts the fade-out of the source that was current before the swap below; a running
		// fade-in stops, the new track's starts once the fade-out ends.
		m_FadeOutTimer = 0;
		m_FadeInTimer = -1;
		
		// Search the other source
		m_CurrentMusicSource = (m_CurrentMusicSource + 1) % 2;
		
		m_MusicSource[m_CurrentMusicSource].clip = m_MusicClips[index];
		// Starts silent; Update raises the volume once the fade-out has finished.
		m_MusicSource[m_CurrentMusicSource].volume = 0;
		m_MusicSource[m_CurrentMusicSource].Play();
	}
	
	// Called when the StaticSave is finished loading
	private void OnStaticSaveLoaded()
	{
		// Load current music/FX volumes
		m_MusicVolume = StaticSave.GetMusicVolume();
		// Only updates the stored values; sources that are already playing keep their old volume
		// until the next set.
		m_FXVolume    = StaticSave.GetFXVolume();
	}
	
	/// <summary>
	/// Plays an effect sound (according to its sound type set in notif.data)
	/// </summary>
	/// <param name="notif"> The notification with the extra data</param>
	private void OnPlayFXSound(NotificationCenter.Notification notif)
	{
		Source lSrc = GetFreeSource();
		if (lSrc == null)
		{
            Debug.LogWarning ("No free FX source found");
            return;
		}
		
		// Gets played sound type and checks if a sound is linked with it
		SoundType.FXSoundType lSoundType = (SoundType.FXSoundType)(int)notif.data["soundType"];
        // The enum value indexes m_FXClips directly, so it must be below the array length (88).
        if (m_FXClips[(int)lSoundType] == null)
        {
            Debug.LogWarning("No clip linked for sound : " + lSoundType);
            return;
        }
		
		// SoundHelper always sets this key; a notification without it would throw on the cast.
		bool byPassJingle = (bool)notif.data["byPassJingle"];

        lSrc.m_Emitter = notif.sender.gameObject;
		
		Vector3 pos = lSrc.m_Emitter.transform.position;
		// Flattened to z 0 to match the listener plane used in LateUpdate.
		pos.z = 0.0f;
		
        lSrc.m_AudioSource.transform.position = pos;
		
        bool loop = (bool)notif.data["loop"];
		
        lSrc.m_AudioSource.clip = m_FXClips[(int)lSoundType];
        lSrc.m_AudioSource.maxDistance = m_3DDistanceMax;
        lSrc.m_AudioSource.minDistance = m_3DDistanceMin;
        lSrc.m_AudioSource.loop = loop;
		
		if(byPassJingle)
		{
        	lSrc.m_AudioSource.volume = m_FXVolume;
		}
		else
		{
			// Without the bypass, effects are lowered by the same factor as the music while a
			// jingle plays.
			lSrc.m_AudioSource.volume = m_FXVolume*m_JingleCoef;
		}
        lSrc.m_AudioSource.dopplerLevel = 0.0f;
        lSrc.m_AudioSource.spread = 110;
        lSrc.m_AudioSource.rolloffMode = AudioRolloffMode.Linear;
		
        lSrc.m_AudioSource.Play();
        lSrc.m_Paused = false;
	}

    private void OnStopFXSound(NotificationCenter.Notification notif)
    {
        for (int i = 0; i < FX_SOURCES_COUNT; i++)
        {
            Source lSrc = m_FXSources[i];
            // Stops every source started by that GameObject, so it can stop more than one sound.
            if (lSrc != null && lSrc.m_Emitter == notif.sender.gameObject)
            {
                lSrc.m_Emitter = null;
                lSrc.m_AudioSource.Stop();
 				lSrc.m_Paused = false;
            }
        }
    }
	
	private void OnPlayJingle(NotificationCenter.Notification notif)
	{
		Source lSrc = GetFreeSource();
		if (lSrc == null)
		{
            Debug.LogWarning ("No free FX source found");
            return;
		}
		
		// Gets played sound type and checks if a sound is linked with it
		SoundType.FXSoundType lSoundType = (SoundType.FXSoundType)(int)notif.data["soundType"];
        if (m_FXClips[(int)lSoundType] == null)
        {
            Debug.LogWarning("No clip linked for sound : " + lSoundType);
            return;
        }

		// The jingle itself plays at full FX volume; ChangeVolumeDuringJingle then lowers the
		// music and any effects already playing, jingles aside.
		m_JingleCoef = m_MusicCoefDuringJingle;
		ChangeVolumeDuringJingle();
		
        lSrc.m_Emitter = notif.sender.gameObject;
		
		lSrc.m_AudioSource.clip = m_FXClips[(int)lSoundType];
        lSrc.m_AudioSource.loop = false;
        lSrc.m_AudioSource.volume = m_FXVolume;
		
        lSrc.m_AudioSource.Play();
        lSrc.m_Paused = false;
		
		// Tracked so the ducking is lifted only when the last jingle has ended.
		m_JingleList.Add(lSrc);
	}
	
    private void OnStopJingle(NotificationCenter.Notification notif)
    {
        for (int i = 0; i < FX_SOURCES_COUNT; i++)
        {
            Source lSrc = m_FXSources[i];
            if (lSrc != null && lSrc.m_Emitter == notif.sender.gameObject)
            {
                lSrc.m_Emitter = null;
                lSrc.m_AudioSource.Stop();
 				lSrc.m_Paused = false;
            }
        }
    }
	
	/// <summary>
	/// Plays a background music (according to its music ID set in notif.data)
	/// </summary>
	/// <param name="notif"> The notification with the extra data</param>
	private void OnPlayMusic(NotificationCenter.Notification notif)
	{
		// Takes any index into m_MusicClips, including one that is already playing.
		int lMusicID = (int)notif.data["musicID"];
		
		// Change the music
		ChangeMusic(lMusicID);
	}
	
	private void CheckJingleEnd()
	{	
		// Restore the volumes once every jingle is finished
		m_JingletoDelete.Clear();
		bool lChange = false;
		
		// Removal is done in a second pass so the list is not changed while it is being
		// enumerated.
		foreach(Source src in m_JingleList)
		{
			// Paused jingles count as still active, so the ducking stays on during pause.
			if(!src.m_AudioSource.isPlaying && !src.m_Paused)
			{
				m_JingletoDelete.Add(src);
			}
		}
		
		foreach(Source src in m_JingletoDelete)
		{
			m_JingleList.Remove(src);
			lChange = true;
		}
		
		
		if(lChange)
		{
			if(m_JingleList.Count == 0)
			{
				m_JingleCoef = 1.0f;
				ChangeVolumeDuringJingle();
			}
		}
	}
	
	private void ChangeVolumeDuringJingle()
	{
		// A track still fading is left to the fade, so a silent one is not raised.
		if (m_FadeOutTimer == -1 && m_FadeInTimer == -1)
			m_MusicSource[m_CurrentMusicSource].volume = m_MusicVolume*m_JingleCoef;
		
		for (int i = 0; i < FX_SOURCES_COUNT; i++)
		{
			Source lSrc = m_FXSources[i];
			if (lSrc != null)
			{
				// Jingles keep their full volume.
				if(lSrc.m_AudioSource.isPlaying && !m_JingleList.Contains(lSrc))
					lSrc.m_AudioSource.volume = m_FXVolume*m_JingleCoef;
			}
		}
	}
	
	/// <summary>
	/// Returns a free sound source (not playing) or null if no source is free
	/// </summary>
	/// <returns> A free sound source or null if not found</returns>
	private Source GetFreeSource()
	{
		for (int i = 0; i < FX_SOURCES_COUNT; i++)
        {
            // Sources are taken by scan order; a source paused with the game is kept for its resume.
            if (!m_FXSources[i].m_AudioSource.isPlaying && !m_FXSources[i].m_Paused)
                return m_FXSources[i];
        }
		
		return null;
	}
	
	private void OnDisplayScreen(NotificationCenter.Notification notif)
	{
		// Get screen displayed type
        GUIManager.GUIType lGUIType = (GUIManager.GUIType)(int)notif.data["screenID"];
		// If it's the pause, pause all sounds in progress (will resume at the end of pause)
        if (lGUIType == GUIManager.GUIType.PauseGUI)
		{
	        for (int j = 0; j < FX_SOURCES_COUNT; j++)
	        {
	            if (m_FXSources[j].m_AudioSource.isPlaying)
				{
	                m_FXSources[j].m_AudioSource.Pause();
					// Marked so OnHideScreen resumes only what the pause screen stopped.
					m_FXSources[j].m_Paused = true;
				}
	        }
		}
	}
	
	private void OnHideScreen(NotificationCenter.Notification notif)
	{
		// Get screen displayed type
        GUIManager.GUIType lGUIType = (GUIManager.GUIType)(int)notif.data["screenID"];
		// If it's the pause, resume paused sounds
        if (lGUIType == GUIManager.GUIType.PauseGUI)
		{
	        for (int j = 0; j < FX_SOURCES_COUNT; j++)
	        {
	            if(m_FXSources[j].m_Paused)
				{
	                // Play() resumes a paused AudioSource instead of starting it over.
	                m_FXSources[j].m_AudioSource.Play();
					m_FXSources[j].m_Paused = false;
				}
	        }
		}
	}
	
	private void OnLevelFinished()
	{
		for (int j = 0; j < FX_SOURCES_COUNT; j++)
        {
            if (m_FXSources[j].m_AudioSource.isPlaying)
			{
                m_FXSources[j].m_AudioSource.Stop();
				m_FXSources[j].m_Paused=false;
			}
        }
	}
	
	private void OnLoadScene()
	{
		for (int j = 0; j < FX_SOURCES_COUNT; j++)
        {
            if (m_FXSources[j].m_AudioSource.isPlaying)
			{
                m_FXSources[j].m_AudioSource.Stop();
				m_FXSources[j].m_Paused=false;
			}
        }
	}
	
	/// <summary>
	/// Called when the music volume has been changed.
	/// 
	/// Changes the music volume.
	/// </summary>
	/// <param name="notif"> Notification containing new volume value</param>
	private void OnChangeMusicVolume(NotificationCenter.Notification notif)
	{
        m_MusicVolume = (float)notif.data["volume"];
        // Overrides any fade or jingle ducking until the next change.
        m_MusicSource[m_CurrentMusicSource].volume = m_MusicVolume;
	}
	
	/// <summary>
	/// Called when the FX volume has been changed.
	/// 
	/// Changes the FX volume of all FX sources.
	/// </summary>
	/// <param name="notif"> Notification containing new volume value</param>
	private void OnChangeFXVolume(NotificationCenter.Notification notif)
	{
        m_FXVolume = (float)notif.data["volume"];
        for(int i = 0; i < FX_SOURCES_COUNT; i++)
        {
            // Also applies to idle sources and does not include the jingle coefficient.
            m_FXSources[i].m_AudioSource.volume = m_FXVolume;
        }
	}
	
	#endregion //Private/Protected Methods
}
