using UnityEngine;

/// <summary>
/// Parameter manager for your game.
/// </summary>
public class	GameParameters : MonoBehaviour
{
	private static GameParameters s_Instance;

	//---------- Patrol objects ---------

	public float	m_MOGarySpeed = 200.0f;		// Speed of the Rated-R.
	public float	m_MOPNJSpeed = 150.0f;

	/// <summary>
	/// Multiplier applied to a base speed; 0.7 gives 140 when applied to a speed of 200.
	/// </summary>
	public float	m_MOBoxSpeedCoef = 0.7f;
	/// <summary>
	/// Eight angles, in degrees.
	/// </summary>
	public float[]	m_MOAngles = new float[] { 40.0f, 75.0f, 106.0f, 140.0f, 220.0f, 254.0f, 285.0f, 320.0f };
	public float	m_MOProjectileHitTime = 1.5f;	// Delay between the moment the player press the action button and the moment the Rated-R launch the projectile.
	public float	m_MOProjectileCheckTime = 3.5f;	// Delay between the moment the player press the action button and the moment the Rated-R check if he's still here.
	public float	m_MOProjectileDistance = 300.0f;// Projectile range of the Rated-R.

	//---------- Visual cone ---------
	
	public float	m_VCOffset = -1.0f;
	public float	m_VCRadius1 = 32.0f;
	public float	m_VCRadius2 = 200.0f;
	public float	m_VCRadius3 = 300.0f;	
	public float	m_VCBoxRadius = 64.0f;

	public float	m_VCAngle1 = 80.0f;
	public float	m_VCAngle2 = 80.0f;
	public float	m_VCSuspiciousDuration = 1.5f;
	public float	m_VCRestartDuration = 1.0f;

	// Game over
	
	public float	m_VCDelayBeforeGameOver = 2.0f; // Duration between the player mouse is in the NoHandMode and the game over menu is displayed.

	//
	// Spacesuit
	//
	public float m_SARadioactivePreStunTime = 1.0f;
	public float m_SARadioactiveStunTime = 3.0f;
	public float m_SARadioactivePostStunTime = 1.0f;
	
	//
	// Kid Orange
	//
	public float m_KORadius = 32.0f;
	public float m_KODizzyTime = 30.0f;

	//
	// Locked Screen
	//
	public float m_LSTimeInToilet = 5.0f;

	//
	// Marriage
	//
	public float m_MATimeAtPanel = 1.0f;


	// Complex style cyborgs
	public float m_CSBladeRadius = 58.0f;
	public float m_CSCyborgSpeed = 130.0f;

	//
	// Getter/Setter
	//
	public static GameParameters	Params
	{
		get
		{
			return s_Instance;
		}
	}

	/// <summary>
	/// Last instance to wake replaces s_Instance; Params is null before any Awake runs.
	/// </summary>
	public void		Awake()
	{
		// Persists across scene loads, so the values keep applying in later levels.
		DontDestroyOnLoad(gameObject);
		s_Instance = this;
	}
}
