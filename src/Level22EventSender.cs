using UnityEngine;
using System.Collections;
#if !UNITY_WEBPLAYER
#endif

public class Level22EventSender : MPGameEventsSender
{
	public static void SendFindStatue(int StatueID, int TotalCollected)
	{
		UnityEngine.Debug.Log("[" + "MPGameEventsSender" + "] Statue Found event");
		checkGuid();
		Hashtable fields = new Hashtable();
		fields.Add("StatueID", StatueID);
		fields.Add("TotalCollected", TotalCollected);
		SendEvent("FindStatue", fields);
	}
	
	public static void SendGameFinished()
	{
		UnityEngine.Debug.Log("[" + "MPGameEventsSender" + "] Game Finished event");
		checkGuid();
		SendEvent("GameFinished", new Hashtable());
	}
	
	public static void SendItemFound()
	{
		UnityEngine.Debug.Log("[" + "MPGameEventsSender" + "] Item Found");
		checkGuid();
		SendEvent("ItemFound", new Hashtable());
	}
	
	public static void SendPuzzleFound(int World, int WorldPiecesFound, int TotalPiecesFound)
	{
		UnityEngine.Debug.Log("[" + "MPGameEventsSender" + "] Puzzle Found event");
		checkGuid();
		Hashtable fields = new Hashtable();
		fields.Add("World", World);
		fields.Add("WorldPiecesFound", WorldPiecesFound);
		fields.Add("TotalPiecesFound", TotalPiecesFound);
		SendEvent("PuzzleFound", fields);
	}
	
	
	public static void SendPressStart()
	{
		UnityEngine.Debug.Log("[" + "MPGameEventsSender" + "] Press Start event");
		checkGuid();
		SendEvent("PressStart", new Hashtable());
	}
}
