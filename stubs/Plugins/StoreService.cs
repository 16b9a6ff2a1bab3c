// Stand-in for the platform store's licence service: the game is not bought (a trial). Only a test's own
// call may set FullGameOwned; nothing in the game, the host or the stand-ins does. A purchase request is
// answered at once with the licence as it stands, so it ends not bought.
using UnityEngine;

public static class StoreService
{
	public static bool FullGameOwned = false;

	// done(true) when the full game is owned after the request, done(false) when it is not bought.
	public static void RequestPurchase(System.Action<bool> done)
	{
		Debug.Log("[StoreService] Purchase requested : " + (FullGameOwned ? "owned" : "not bought"));
		done(FullGameOwned);
	}
}
