using UnityEngine;
using System.Collections;

public class SoundHelper
{	
	public SoundHelper()
    {
    }

    /// <summary>
    /// One table is shared by every call; receivers must read it synchronously, before the next
    /// call overwrites it.
    /// </summary>
    private static Hashtable s_Data = new Hashtable();

    public static void Init()
    {
        // Inits the table
        s_Data.Add("soundType", SoundType.FXSoundType.FX_COUNT);
        s_Data.Add("loop", false);
        s_Data.Add("byPassJingle", false);
    }
	
	/// <summary>
	/// Plays a sound
	/// </summary>
	/// <param name="comp">The component object both for send and receive notification</param>
	/// <param name="sound">The type of the sound to play. See SoundType.cs</param>
	/// <param name="loop">Set to true, if the sound should loop</param>
	public static void PlayFXSound(Component comp, SoundType.FXSoundType sound, bool loop = false)
    {
        s_Data["soundType"] = sound;
        s_Data["loop"] = loop;
		// Reset each time, so the bypass from the other method does not carry over.
		s_Data["byPassJingle"] = false;
		
        NotificationCenter.DefaultCenter.PostNotification(comp, "OnPlayFXSound", s_Data);
    }
	
	/// <summary>
	/// Plays a sound
	/// </summary>
	/// <param name="comp">The component object both for send and receive notification</param>
	/// <param name="sound">The type of the sound to play. See SoundType.cs</param>
	/// <param name="loop">Set to true, if the sound should loop</param>
	public static void PlayFXSoundByPassJingle(Component comp, SoundType.FXSoundType sound, bool loop = false)
    {
        s_Data["soundType"] = sound;
        s_Data["loop"] = loop;
		s_Data["byPassJingle"] = true;
		
        NotificationCenter.DefaultCenter.PostNotification(comp, "OnPlayFXSound", s_Data);
    }
	
	/// <summary>
	/// Stops a sound (only if it's played by the object invoking the method)
	/// </summary>
	/// <param name="comp">The component of the object both for send and receive notification</param>
	public static void StopFXSound(Component comp)
    {
        NotificationCenter.DefaultCenter.PostNotification(comp, "OnStopFXSound");
    }
	
	/// <summary>
	/// Plays a Jingle
	/// </summary>
	/// <param name="comp">The component object both for send and receive notification</param>
	/// <param name="sound">The type of the sound to play. See SoundType.cs</param>
	public static void PlayJingle(Component comp, SoundType.FXSoundType sound)
    {
        // loop and byPassJingle keep whatever values the last call left; jingle handling does not
        // read them.
        s_Data["soundType"] = sound;
		
        NotificationCenter.DefaultCenter.PostNotification(comp, "OnPlayJingle", s_Data);
    }
	
	/// <summary>
	/// Stops a Jingle (only if it's played by the object invoking the method)
	/// </summary>
	/// <param name="comp">The component of the object both for send and receive notification</param>
	public static void StopJingle(Component comp)
    {
        // Matched by the sender's GameObject, so it also stops plain FX from the same object.
        NotificationCenter.DefaultCenter.PostNotification(comp, "OnStopJingle");
    }
}
