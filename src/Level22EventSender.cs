using UnityEngine;
#if !UNITY_WEBPLAYER
#endif

public class Level22EventSender : MPGameEventsSender
{
	public static void SendFindStatue(int StatueID, int TotalCollected)
	{
		UnityEngine.Debug.Log("[" + "MPGameEventsSender" + "] Statue Found event");
		checkGuid();
	}
	
	public static void SendGameFinished()
	{
		UnityEngine.Debug.Log("[" + "MPGameEventsSender" + "] Game Finished event");
		checkGuid();
	}
	
	public static void SendItemFound()
	{
		UnityEngine.Debug.Log("[" + "MPGameEventsSender" + "] Item Found");
		checkGuid();
	}
	
	public static void SendPuzzleFound(int World, int WorldPiecesFound, int TotalPiecesFound)
	{
		UnityEngine.Debug.Log("[" + "MPGameEventsSender" + "] Puzzle Found event");
		checkGuid();
	}
	
	
	public static void SendPressStart()
	{
		UnityEngine.Debug.Log("[" + "MPGameEventsSender" + "] Press Start event");
		checkGuid();
	}
}
