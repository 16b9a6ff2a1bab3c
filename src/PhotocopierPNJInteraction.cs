/*
 * Breaks the photocopier on its first activation, showing the broken look, playing a one-shot
 * explosion over it and a short-circuit sound. Start registers it with the DynamicSave, which then
 * calls SaveState at checkpoints and the two resets; m_IsBroken is the only state carried across
 * them. The component disables itself in Start, so its work happens only through Activate, the
 * save calls and the explosion callback.
 */
using UnityEngine;

/// <summary>
/// A photocopier the characters work at. The laser blade short-circuits it: it explodes once and
/// then shows its broken look. The broken state is saved and restored at checkpoints.
/// </summary>
[AddComponentMenu("Scripts/Interaction/PhotocopierPNJInteraction")]
public class PhotocopierPNJInteraction : InteractionBase, IStateObject
{
	private class State
	{
		public bool m_IsBroken;
	}

	/////////////////////////////////////////////////////////////////////////

	public GameObject m_BrokenAnimation;
	public GameObject m_ExplosionAnimation;

	public DynamicSave m_DynamicSave;

	private bool m_IsBroken;

	/// <summary>
	/// Null until the first SaveState; ResetToPreviousState reads it, so it relies on a checkpoint
	/// save having run before.
	/// </summary>
	private State m_PreviousState;

	/////////////////////////////////////////////////////////////////////////

	public override void Start()
	{
		base.Start();

		// Both effect objects start hidden; they show only once the photocopier is broken.
		if (m_BrokenAnimation != null)
			m_BrokenAnimation.SetActive(false);

		if (m_ExplosionAnimation != null)
			m_ExplosionAnimation.SetActive(false);

		if (m_DynamicSave == null)
			m_DynamicSave = (DynamicSave)FindObjectOfType(typeof(DynamicSave));

		SaveInitialState();

		enabled = false;
	}

	public override void Update()
	{
	}

	public override void Activate(bool playerActivation, bool bladeActivation = false)
	{
		// Breaks once; later activations do nothing until a reset clears m_IsBroken.
		if (m_IsBroken)
			return;

		m_IsBroken = true;

		if (m_ExplosionAnimation != null)
		{
			m_ExplosionAnimation.SetActive(true);
			tk2dAnimatedSprite anim = m_ExplosionAnimation.GetComponent<tk2dAnimatedSprite>();
			// Restarts the explosion's current clip from frame 0, so a break after a reset plays
			// it in full again.
			anim.Play(anim.CurrentClip, 0);
			// Once the clip ends, the callback unhooks itself and hides the explosion, leaving
			// only the broken look.
			anim.animationCompleteDelegate = OnExplosionComplete;
		}
		if (m_BrokenAnimation != null)
			m_BrokenAnimation.SetActive(true);

		SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_SHORT_CIRCUIT);
	}

	public override void DeActivate(bool playerActivation)
	{
	}

	public override Vector2 GetActualInteractivePoint()
	{
		// Characters use the photocopier's own position as the interactive point.
		return transform.position;
	}

	private void OnExplosionComplete(tk2dAnimatedSprite sprite, int clipId)
	{
		tk2dAnimatedSprite anim = m_ExplosionAnimation.GetComponent<tk2dAnimatedSprite>();
		anim.animationCompleteDelegate = null;
		m_ExplosionAnimation.SetActive(false);
	}

	/////////////////////////////////////////////////////////////////////////
	#region Save

	public void SaveInitialState()
	{
		m_DynamicSave.AddStateObject(this);
	}

	public void SaveState(Vector3 playerPos, Vector3 cameraPos)
	{
		m_PreviousState = new State();
		m_PreviousState.m_IsBroken = m_IsBroken;
	}

	public void ResetToInitialState()
	{
		m_IsBroken = false;
		if (m_BrokenAnimation != null)
			m_BrokenAnimation.SetActive(false);
		if (m_ExplosionAnimation != null)
			m_ExplosionAnimation.SetActive(false);

		m_IsActive = false;

		OnEnableInteractions();
	}

	public void ResetToPreviousState()
	{
		// Only the broken flag comes back: an explosion in progress is cut short and the broken
		// look follows the saved flag.
		m_IsBroken = m_PreviousState.m_IsBroken;

		if (m_ExplosionAnimation != null)
			m_ExplosionAnimation.SetActive(false);
		if (m_BrokenAnimation != null)
			m_BrokenAnimation.SetActive(m_IsBroken);

		m_IsActive = false;

		OnEnableInteractions();
	}

	#endregion
}
