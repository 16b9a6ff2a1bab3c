using UnityEngine;

public class UnlockTrophyOnStart : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		UnityEngine.Debug.Log("#########UNLOCK");
		// Runs in every Start, so each time this object becomes active; repeated unlocks are left
		// to the manager.
		MPAchievementManager.Unlock( "Level_22" );
	}
}
