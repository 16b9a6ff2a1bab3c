using UnityEngine;

/// <summary>
/// Save data storage of the platform layer. On PC the saves are the engine's PlayerPrefs, kept in
/// one file, so they are ready as soon as Init is called; Save writes them to disk.
/// </summary>
public static class MPPlayerPrefs
{
	/// <summary>
	/// Size class of the title's save data (MPGameData.saveDataSize).
	/// </summary>
	public enum DataSizeType
	{
		DATA_SIZE_MEDIUM
	}

	/// <summary>
	/// Makes the saves ready, then raises MPAppEvents.OnSaveDataReady so they get loaded.
	/// </summary>
	public static void Init()
	{
		Debug.Log("[MPPlayerPrefs] Init " + MPGameData.GameTitle + " (" + MPGameData.saveDataSize + ")");
		MPAppEvents.FireSaveDataReady();
	}

	public static void Save()
	{
		Debug.Log("[MPPlayerPrefs] Save");
		PlayerPrefs.Save();
	}

	public static string GetString(string key, string defaultValue)
	{
		return PlayerPrefs.GetString(key, defaultValue);
	}

	public static void SetString(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
	}

	/// <summary>
	/// A bool is kept as the int 1 or 0.
	/// </summary>
	public static bool GetBool(string key, bool defaultValue)
	{
		return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
	}

	public static void SetBool(string key, bool value)
	{
		PlayerPrefs.SetInt(key, value ? 1 : 0);
	}
}
