/*
 * Holds the persistent game settings: four player profiles, sound settings and keyboard bindings,
 * with binary serialization through ISerializable. Fresh instances get new profiles and key
 * defaults chosen from the system language, while MPSave and MPLoad hand per-profile persistence
 * to each Profile along with its slot index. VersionDeserializationBinder resolves serialized type
 * names against the running assembly.
 */
using System;
using UnityEngine;

[Serializable]
public class SaveData : System.Runtime.Serialization.ISerializable
{
	// Profiles
	private const int PROFILE_COUNT = 4;
	/// <summary>
	/// MPSave, MPLoad, GetProfile and CreateProfile index this array by slot, so a valid index runs
	/// from 0 to PROFILE_COUNT - 1.
	/// </summary>
	private Profile[] m_Profiles = new Profile[PROFILE_COUNT];
	
	// Sound settings
	private float m_Volume = AudioManager.DEFAULT_VOLUME;
	private int m_MusicOn = AudioManager.DEFAULT_MUSIC_ON;
	private int m_FXOn = AudioManager.DEFAULT_FX_ON;

    // Keyboard input
    private KeyCode[] m_Keys = new KeyCode[(int)InputWrapper.KeyType.KEY_COUNT];

    // Constructor
    public SaveData()
    {
        //----------------------------------------------
        // Init profiles
        for (int i = 0; i < PROFILE_COUNT; i++)
        {
            m_Profiles[i] = new Profile();
        }
        //----------------------------------------------
        // Init keys
		if(Application.systemLanguage == SystemLanguage.French)
		{
			// French systems get an AZERTY camera layout, with Z and Q in place of W and A;
			// KeyType slots not assigned in either branch stay at default(KeyCode), which is
			// KeyCode.None.
			m_Keys[(int)InputWrapper.KeyType.KEY_CAMERA_UP] = KeyCode.Z;
			m_Keys[(int)InputWrapper.KeyType.KEY_CAMERA_DOWN] = KeyCode.S;
			m_Keys[(int)InputWrapper.KeyType.KEY_CAMERA_LEFT] = KeyCode.Q;
			m_Keys[(int)InputWrapper.KeyType.KEY_CAMERA_RIGHT] = KeyCode.D;
			
			m_Keys[(int)InputWrapper.KeyType.KEY_INVENTORY_1] = KeyCode.Alpha1;
			m_Keys[(int)InputWrapper.KeyType.KEY_INVENTORY_2] = KeyCode.Alpha2;
			m_Keys[(int)InputWrapper.KeyType.KEY_INVENTORY_3] = KeyCode.Alpha3;
		}
		else 
		{
			m_Keys[(int)InputWrapper.KeyType.KEY_CAMERA_UP] = KeyCode.W;
			m_Keys[(int)InputWrapper.KeyType.KEY_CAMERA_DOWN] = KeyCode.S;
			m_Keys[(int)InputWrapper.KeyType.KEY_CAMERA_LEFT] = KeyCode.A;
			m_Keys[(int)InputWrapper.KeyType.KEY_CAMERA_RIGHT] = KeyCode.D;
			
			m_Keys[(int)InputWrapper.KeyType.KEY_INVENTORY_1] = KeyCode.Alpha1;
			m_Keys[(int)InputWrapper.KeyType.KEY_INVENTORY_2] = KeyCode.Alpha2;
			m_Keys[(int)InputWrapper.KeyType.KEY_INVENTORY_3] = KeyCode.Alpha3;
		}
    }
	
	// Upon deserialization
	public SaveData (System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
	{
		// The keys read here must match the names written in GetObjectData; the arrays come back
		// with whatever length was stored, replacing the ones made by the field initializers.
		m_Profiles = (Profile[])info.GetValue("m_Profiles", typeof(Profile[]));
		
		m_Volume = (float)info.GetValue("m_Volume", typeof(float));
		m_MusicOn = (int)info.GetValue("m_MusicOn", typeof(int));
		m_FXOn = (int)info.GetValue("m_FXOn", typeof(int));
		
		m_Keys = (KeyCode[])info.GetValue("m_Keys", typeof(KeyCode[]));
	}

	// Upon serialization	
	public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
	{
		info.AddValue("m_Profiles", m_Profiles); 
	
		info.AddValue("m_Volume", m_Volume);
		info.AddValue("m_MusicOn", m_MusicOn);
		info.AddValue("m_FXOn", m_FXOn);

        info.AddValue("m_Keys", m_Keys);		
	}
	
	public void MPSave()
	{
		// Iterates PROFILE_COUNT slots, so m_Profiles must hold at least that many entries; null
		// slots, which only deserialized data can contain, are skipped.
		for(int i = 0; i < PROFILE_COUNT; ++i)
		{
			if(m_Profiles[i] != null)
			{
				m_Profiles[i].MPSaveProfile(i);	
			}
		}
	}
	
	public void MPLoad()
	{
		for(int i = 0; i < PROFILE_COUNT; ++i)
		{
			if(m_Profiles[i] != null)
			{
				m_Profiles[i].MPLoadProfile(i);	
			}
		}
	}
	
	// GET
	public Profile GetProfile(int index)
    {
        return m_Profiles[index];
    }

	// CREATE
    public void CreateProfile(int index)
    {
        // Create runs on the Profile already in that slot, so this needs a non-null entry there.
        m_Profiles[index].Create();
    }
	
	// -----------------
    // GET
    // -----------------
	public float GetVolume()
	{
		return m_Volume;
	}
	
    public int GetMusicOn()
    {
        return m_MusicOn;
    }

    public int GetFXOn()
    {
        return m_FXOn;
    }
	
	// -----------------
	// SET
	// -----------------	
    public void SetMusicOn(int musicOn)
    {
        m_MusicOn = musicOn;
    }

    public void SetFXOn(int fxOn)
    {
        m_FXOn = fxOn;
    }
	
	public void SetVolume(float volume)
	{
		m_Volume = volume;
	}
	
	// Input
    public KeyCode GetKey(InputWrapper.KeyType key)
	{
		// The KeyType value is cast to an int and used as an array index, so it must be below
		// KEY_COUNT.
		return m_Keys[(int)key];	
	}
	
	public void SetKey(InputWrapper.KeyType key, KeyCode code)
	{
		m_Keys[(int)key] = code;
	}
}

// POST DESERIALIZER
public sealed class VersionDeserializationBinder : System.Runtime.Serialization.SerializationBinder 
{ 
	/// <summary>
	/// Rewrites the assembly part of the type name to the executing assembly, so data written by a
	/// build with a different assembly full name still binds to the types compiled into this one.
	/// Type.GetType returns null if no type matches, and empty names also give null.
	/// </summary>
	public override Type BindToType( string assemblyName, string typeName )
	{ 
			if ( !string.IsNullOrEmpty( assemblyName ) && !string.IsNullOrEmpty( typeName ) ) 
			{ 
				Type typeToDeserialize = null; 
			
				assemblyName = System.Reflection.Assembly.GetExecutingAssembly().FullName; 
			
				// The following line of code returns the type. 
				typeToDeserialize = Type.GetType(String.Format("{0}, {1}", typeName, assemblyName)); 
			
				return typeToDeserialize; 
			}
			return null; 
	}
}
