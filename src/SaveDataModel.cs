/*
 * Plain property container mirroring SaveData's settings, with profiles held as strings.
 */
using UnityEngine;

public class SaveDataModel
{
    public string[] Profiles { get; set; }
	public float Volume { get; set; }
    public int MusicOn { get; set; }
    public int FXOn { get; set; }
	public KeyCode[] Keys { get; set; }
}
