// Stand-in for the platform store's licence and purchase service: the full game is not owned (a trial) and a
// purchase request is answered at once as not made. Only a test's own call may set AnswerBought (the store
// then answers a purchase as bought, and the full game is owned from then on) or FullGameOwned; nothing in
// the game, the host or the stand-ins does.
using UnityEngine;

public static class StoreService
{
	public static bool FullGameOwned = false;
	public static bool AnswerBought = false;

	// done(true) when the full game is owned after the request, done(false) when the purchase was not made.
	public static void RequestPurchase(System.Action<bool> done)
	{
		if (AnswerBought)
			FullGameOwned = true;
		Debug.Log("[StoreService] Purchase requested : " + (FullGameOwned ? "bought" : "not made"));
		done(FullGameOwned);
	}
}
