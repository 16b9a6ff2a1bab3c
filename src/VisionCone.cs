using UnityEngine;
using System.Collections;

/// <summary>
/// The field of view of a guard, on the same object as its MovingObject, looking the way the
/// MovingObject faces. The cone spans m_VCAngle1 from m_VCRadius1 to m_VCRadius2: closer than
/// m_VCRadius1 (the book's reach) the guard does not see. The player is seen in the cone unless he
/// is hidden, on another floor or behind an occluder of the grid; a box on the move is only
/// noticed within m_VCBoxRadius. Once seen, the guard is suspicious: it stops, looks at the player
/// and its cone reaches m_VCRadius3 over m_VCAngle2. Seen for m_VCSuspiciousDuration, the game is
/// over; lost for m_VCRestartDuration, the guard goes back to what it was doing.
/// </summary>
[AddComponentMenu("Scripts/Characters/VisionCone")]
public class VisionCone : MonoBehaviour
{
	private enum State
	{
		Normal,
		Suspicious,
		GameOver
	}

	private State m_State = State.Normal;
	private float m_SuspiciousTimer = 0.0f;	// Time the player has been seen while suspicious
	private float m_LostTimer = 0.0f;		// Time since the player was last seen while suspicious
	private float m_GameOverTimer = -1.0f;	// Real time since this guard caught the player, -1 when none
	private bool m_PlayerCaught = false;	// The game is over, whoever caught the player

	private MovingObject m_MovingObject;
	private MovingObject m_Player;
	private KnockOut m_KnockOut;
	private SecurityAgent m_SecurityAgent;
	private CyborgScientist m_Cyborg;
	private TimeManager m_TimeManager;
	private GameManager m_GameManager;
	private IconAlarm m_SuspiciousIcon;
	private IconAlarm m_GameOverIcon;

	private void Start()
	{
		m_MovingObject = GetComponent<MovingObject>();
		m_KnockOut = GetComponent<KnockOut>();
		m_SecurityAgent = GetComponent<SecurityAgent>();
		m_Cyborg = GetComponent<CyborgScientist>();

		m_Player = GameObject.Find("Perso").GetComponent<MovingObject>();
		m_TimeManager = FindObjectOfType(typeof(TimeManager)) as TimeManager;
		m_GameManager = FindObjectOfType(typeof(GameManager)) as GameManager;

		IconLoader iconLoader = FindObjectOfType(typeof(IconLoader)) as IconLoader;
		m_SuspiciousIcon = iconLoader.InstantiateIcon("Pop_Callout").GetComponent<IconAlarm>();
		m_SuspiciousIcon.Initialize(gameObject, new Vector2(0, 100));
		m_GameOverIcon = iconLoader.InstantiateIcon("Pop_GameOver").GetComponent<IconAlarm>();
		m_GameOverIcon.Initialize(gameObject, new Vector2(0, 100));

		NotificationCenter.DefaultCenter.AddObserver(this, "OnGameOver");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnGameResetToInitialState");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnGameResetToPreviousState");
	}

	private void Update()
	{
		// The game over screen comes after a delay counted in real time, because the game is
		// paused by then.
		if (m_GameOverTimer >= 0.0f)
		{
			m_GameOverTimer += Time.deltaTime;
			if (m_GameOverTimer >= GameParameters.Params.m_VCDelayBeforeGameOver)
			{
				m_GameOverTimer = -1.0f;
				if (!m_GameManager.IsGameOverDisplayed())
				{
					Hashtable data = new Hashtable();
					data.Add("screenID", GUIManager.GUIType.GameOverGUI);
					NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", data);
				}
			}
			return;
		}

		if (m_PlayerCaught || m_GameManager.IsPaused() || m_GameManager.IsInCutscene())
		{
			return;
		}

		// A knocked out, stunned or killed guard sees nothing. Its suspicion is dropped without
		// EndSuspicious, so the pose saved before it stays with the hit that took it out.
		if (IsBlind())
		{
			if (m_State == State.Suspicious)
			{
				m_State = State.Normal;
				m_SuspiciousIcon.DeActivate();
			}
			return;
		}

		bool seen = CanSeePlayer();
		float deltaTime = m_TimeManager.GetDeltaTime();

		if (m_State == State.Normal)
		{
			if (seen)
			{
				m_State = State.Suspicious;
				m_SuspiciousTimer = 0.0f;
				m_LostTimer = 0.0f;

				m_MovingObject.SetSuspicious();
				m_MovingObject.Orient(GetAngleToPlayer());
				m_SuspiciousIcon.Activate();

				SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_PNJ_SURPRISED);
			}
		}
		else if (m_State == State.Suspicious)
		{
			if (seen)
			{
				// The guard keeps its eyes on the player; in god mode it never gets further.
				m_LostTimer = 0.0f;
				m_SuspiciousTimer += deltaTime;
				m_MovingObject.Orient(GetAngleToPlayer());

				if (m_SuspiciousTimer >= GameParameters.Params.m_VCSuspiciousDuration && !m_GameManager.m_GodMode)
				{
					GameOver();
				}
			}
			else
			{
				m_LostTimer += deltaTime;
				if (m_LostTimer >= GameParameters.Params.m_VCRestartDuration)
				{
					m_State = State.Normal;
					m_SuspiciousIcon.DeActivate();
					m_MovingObject.EndSuspicious();
				}
			}
		}
	}

	public bool IsSuspicious()
	{
		return m_State == State.Suspicious;
	}

	public bool IsGameOver()
	{
		return m_State == State.GameOver;
	}

	private bool IsBlind()
	{
		return (m_KnockOut != null && m_KnockOut.IsDizzy())
			|| (m_SecurityAgent != null && m_SecurityAgent.IsDizzy())
			|| (m_Cyborg != null && m_Cyborg.IsKilled());
	}

	private bool CanSeePlayer()
	{
		if (m_Player.m_CurrentFloor != m_MovingObject.m_CurrentFloor)
		{
			return false;
		}

		// Cupboard, newspaper, a box standing still and the loading zone all hide the player.
		if (m_Player.GetHiddenMode() != MovingObject.HiddenMode.None)
		{
			return false;
		}

		// Distances and angles are taken on the ground plane.
		Vector3 position = transform.position;
		position.z = 0.0f;
		Vector3 playerPosition = m_Player.transform.position;
		playerPosition.z = 0.0f;

		Vector2 diff = playerPosition - position;
		float distance = diff.magnitude;

		float radius = GameParameters.Params.m_VCRadius2;
		float angle = GameParameters.Params.m_VCAngle1;
		if (m_State == State.Suspicious)
		{
			radius = GameParameters.Params.m_VCRadius3;
			angle = GameParameters.Params.m_VCAngle2;
		}

		if (distance <= GameParameters.Params.m_VCRadius1 || distance > radius)
		{
			return false;
		}

		if (m_Player.IsHiddenInBox() && distance > GameParameters.Params.m_VCBoxRadius)
		{
			return false;
		}

		// Facings are measured from straight down and turn clockwise, as MovingObject's: 90 looks
		// to the left and 270 to the right.
		float facing = m_MovingObject.GetAngle() * Mathf.Deg2Rad;
		Vector2 direction = new Vector2(-Mathf.Sin(facing), -Mathf.Cos(facing));
		if (Vector2.Angle(direction, diff) > angle / 2.0f)
		{
			return false;
		}

		return !m_MovingObject.GetGrid().CheckOcclusion(position, playerPosition);
	}

	/// <summary>
	/// The direction of the player in MovingObject's angles, e.g. 270 when he is to the right.
	/// </summary>
	private float GetAngleToPlayer()
	{
		Vector2 diff = m_Player.transform.position - transform.position;
		float angle = Vector2.Angle(-Vector2.up, diff.normalized);
		if (diff.x > 0)
		{
			angle = 360 - angle;
		}
		return angle;
	}

	private void GameOver()
	{
		m_State = State.GameOver;
		m_PlayerCaught = true;
		m_GameOverTimer = 0.0f;

		m_SuspiciousIcon.DeActivate();
		m_GameOverIcon.Activate();

		m_Player.Stop();
		m_Player.DisableMovingAbility();
		NotificationCenter.DefaultCenter.PostNotification(this, "OnPlayerStopped");

		SoundHelper.PlayJingle(this, SoundType.FXSoundType.FX_IG_PNJ_GAMEOVER);

		// The camera goes to the guard that caught the player.
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInteractions");
		Hashtable data = new Hashtable();
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInventory", data);
		data.Add("PNJ", gameObject);
		NotificationCenter.DefaultCenter.PostNotification(this, "OnGameOver", data);
		NotificationCenter.DefaultCenter.PostNotification(this, "OnPauseGame");
	}

	/// <summary>
	/// Any game over, this guard's or another's, ends the watch until the game is reset.
	/// </summary>
	private void OnGameOver()
	{
		m_PlayerCaught = true;
		m_SuspiciousIcon.DeActivate();
	}

	private void OnGameResetToInitialState()
	{
		ResetCone();
	}

	private void OnGameResetToPreviousState()
	{
		ResetCone();
	}

	/// <summary>
	/// The guard's pose is put back by its MovingObject's own reset.
	/// </summary>
	private void ResetCone()
	{
		m_State = State.Normal;
		m_SuspiciousTimer = 0.0f;
		m_LostTimer = 0.0f;
		m_GameOverTimer = -1.0f;
		m_PlayerCaught = false;

		m_SuspiciousIcon.DeActivate();
		m_GameOverIcon.DeActivate();
	}
}
