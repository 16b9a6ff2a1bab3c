/*
 * Holds static game-wide settings: a title and a save data size category.
 */
using UnityEngine;


public class MPGameData : MonoBehaviour
{
	public static string GameTitle = "Level22";
	public static MPPlayerPrefs.DataSizeType saveDataSize = MPPlayerPrefs.DataSizeType.DATA_SIZE_MEDIUM;  
}
