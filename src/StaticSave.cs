/*
 * Keeps one persistent StaticSave across scene loads and gives static access to the current
 * SaveData, reloaded whenever MPAppEvents reports save data ready. Profiles and key bindings go
 * through SaveData and MPPlayerPrefs, while sound settings read and write PlayerPrefs directly.
 * The profile and key getters build a default SaveData when none is loaded, so they work before
 * the first Load.
 */
using UnityEngine;

public class StaticSave : MonoBehaviour
{
    public const string SAVE_DATA_ID = "L22_save_data";
	private static StaticSave _instance;
    public static SaveData s_SaveData;
    private static int s_CurrentProfile;
    private static string s_CurrentFilePath = "SaveData.ngo";

    private void Awake()
    {
        // A second StaticSave, from its scene loaded again, is dropped: the first one keeps Load.
        if (_instance != null)
        {
            Destroy(this);
            return;
        }
        _instance = gameObject.GetComponent<StaticSave>();
        DontDestroyOnLoad(gameObject);

        s_CurrentFilePath = "SaveData.ngo";
        MPAppEvents.OnSaveDataReady += Load;
    }

    void Start()
    {
    }

    public static void Save()
    {
        Save(s_CurrentFilePath);
    }

    public static void Save(string filePath)
    {
        Debug.Log("  [StaticSave] : Save");
	
		// Each profile writes its own slot first, then MPPlayerPrefs is flushed. With no data loaded
		// (before Load or after ClearUserData) no slot is written.
		if (s_SaveData != null)
			s_SaveData.MPSave();

		MPPlayerPrefs.Save();
    }

    public static void Load()
    {
        Load(s_CurrentFilePath);
    }

    public static void Load(string filePath)
    {        
		Debug.Log("  [StaticSave] : reloading");
		// Each reload starts from a fresh SaveData with default keys and new profiles; MPLoad then
		// fills each profile from its slot, and the notification tells listeners the data is
		// ready.
		s_SaveData = new SaveData();
		s_SaveData.MPLoad();
		
		NotificationCenter.DefaultCenter.PostNotification(new Component(), "OnStaticSaveLoaded");
    }

	// PROFILE
    public static Profile GetCurrentProfile()
    {
        if (s_SaveData == null)
        {
            // This default is not loaded from storage and a later Load replaces it;
            // s_CurrentProfile starts at 0 and must stay within the profile slots.
            s_SaveData = new SaveData();
        }

        return s_SaveData.GetProfile(s_CurrentProfile);
    }
    public static void SetCurrentProfile(int profile)
    {
        s_CurrentProfile = profile;
    }
	
	// SOUND
    public static int GetMusicOn()
    {
        return PlayerPrefs.GetInt("MusicOn", AudioManager.DEFAULT_MUSIC_ON);
    }

    public static int GetFXOn()
    {
        return PlayerPrefs.GetInt("FXOn", AudioManager.DEFAULT_FX_ON);
    }
	
    public static void SetMusicOn(int musicOn)
    {
        PlayerPrefs.SetInt("MusicOn", musicOn);
    }

    public static void SetFXOn(int fxOn)
    {
       PlayerPrefs.SetInt("FXOn", fxOn);
    }

    public static float GetMusicVolume()
    {
        // MusicOn and FXOn act as multipliers: with Volume 0.8 and MusicOn 1 the result is 0.8,
        // while MusicOn 0 mutes it to 0.
        return GetVolume() * GetMusicOn();
    }
    public static float GetFXVolume()
    {
        return GetVolume() * GetFXOn();
    }
	
	public static float GetVolume()
	{
		 // Sound settings come from PlayerPrefs with AudioManager defaults, not from SaveData's
		 // own volume fields.
		 return PlayerPrefs.GetFloat("Volume", AudioManager.DEFAULT_VOLUME);
	}
	
    public static void SetVolume(float volume)
    {
       PlayerPrefs.SetFloat("Volume", volume);
    }
	
	// INPUT
    public static KeyCode GetKey(InputWrapper.KeyType key)
    {
        if (s_SaveData == null)
        {
            s_SaveData = new SaveData();
        }
        return s_SaveData.GetKey(key);
    }
	
	public static void SetKey(InputWrapper.KeyType key, KeyCode code)
    {
        if (s_SaveData == null)
        {
            s_SaveData = new SaveData();
        }
        s_SaveData.SetKey(key, code);
    }

    public static void ClearUserData()
    {
		Debug.Log("  [StaticSave] : ClearUserData");
        // After this, GetCurrentProfile, GetKey and SetKey rebuild a default SaveData on their
        // next call.
        s_SaveData = null;
    }
}
