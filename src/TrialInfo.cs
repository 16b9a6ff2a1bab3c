using UnityEngine;

/// <summary>
/// Licence of the game: a trial until the store says the full game is owned. The store is asked
/// on every IsTrial, so a purchase ends the trial at once. The one instance, reached through
/// Trial, lives through every scene load.
/// </summary>
public class TrialInfo : MonoBehaviour
{
	public static TrialInfo Trial = null;

	private void Awake()
	{
		Trial = this;
		DontDestroyOnLoad(gameObject);
	}

	public bool IsTrial()
	{
		return !StoreService.FullGameOwned;
	}
}
