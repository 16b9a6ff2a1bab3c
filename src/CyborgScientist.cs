using UnityEngine;

/// <summary>
/// A cyborg scientist (on the same object as its MovingObject and VisionCone): it walks at
/// m_CSCyborgSpeed, ignores darkness, and the laser blade kills it. Dead, it explodes, sees
/// nothing and its shadow goes; any reset brings it back.
/// </summary>
[AddComponentMenu("Scripts/Characters/CyborgScientist")]
public class CyborgScientist : MonoBehaviour
{
	private MovingObject m_MovingObject;
	private bool m_IsKilled = false;

	private void Start()
	{
		m_MovingObject = GetComponent<MovingObject>();

		NotificationCenter.DefaultCenter.AddObserver(this, "OnGameResetToInitialState");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnGameResetToPreviousState");
	}

	public bool IsKilled()
	{
		return m_IsKilled;
	}

	public void Kill()
	{
		m_IsKilled = true;
		m_MovingObject.PlayExplodeAnimation();

		SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_EXPLOSION);
	}

	/// <summary>
	/// MovingObject's resets show the scientist and let it move again, on a reload as on a retry.
	/// </summary>
	private void OnGameResetToInitialState()
	{
		m_IsKilled = false;
	}

	private void OnGameResetToPreviousState()
	{
		m_IsKilled = false;
	}
}
