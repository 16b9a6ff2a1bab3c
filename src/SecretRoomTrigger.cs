/*
 * Plays the secret-room jingle the first time the trigger activates; later activations stop at the
 * guard.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Trigger/SecretRoomTrigger")]
public class SecretRoomTrigger : TriggerBase
{
	// Use this for initialization
	public override  void Start ()
	{
	}
	
	public override void Activate()
	{
		if(m_IsActivated)
		{
			return;
		}
		m_IsActivated = true;
		
		SoundHelper.PlayJingle(this, SoundType.FXSoundType.FX_IG_SECRET_ROOM);
	}
}
