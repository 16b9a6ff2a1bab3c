/*
 * Posts OnEndProjectileHit on the default notification center whenever OnEvent is called.
 */
using UnityEngine;

public class EndHitProjectile : MonoBehaviour
{
	public void OnEvent()
	{
		NotificationCenter.DefaultCenter.PostNotification(this, "OnEndProjectileHit");
	}
}
