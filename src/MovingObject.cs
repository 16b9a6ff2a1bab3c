/*
 * Drives one grid-based 2D character: the object named "Perso", steered directly by input, or any
 * other character walking a GridPath. Public calls such as Move, the MoveTo methods, Stop,
 * SetSuspicious, HitByProjectile and the Play…Animation methods set flags, paths and clips. Update
 * then advances the walk, runs the chosen arrival action and times the projectile reaction. Facing
 * is kept in m_CurrentAngle as a multiple of 45, and headings above 180 reuse the mirrored clip
 * with a negative x scale. Many actions re-enable movement and post NotificationCenter messages
 * only from a tk2d animation-complete callback, and DynamicSave restores the character from the
 * initial or the last saved State.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[AddComponentMenu("Scripts/Characters/MovingObject")]
public class MovingObject : MonoBehaviour, IStateObject
{
	// Floor
	public Floor m_CurrentFloor = null;
	/// <summary>
	/// The height is re-applied through this item after every position change, and SaveInitialState
	/// and SaveState read its ground height, so these calls expect the component to exist.
	/// </summary>
	public Item m_Item = null;

	// Common
	public TimeManager m_TimeManager = null;
	public Grid m_Grid = null;
	public VisionCone m_VisionCone = null;
	public DynamicSave m_DynamicSave = null;
	public IconLoader m_IconLoader = null;
	public ZCorrectorManager m_ZCorrectorManager = null;
	/// <summary>
	/// This cup object is visible while the character is not drinking. SetAnimation and
	/// ActivateCoffeCup switch it on and off.
	/// </summary>
	public GameObject m_CoffeCup = null;
	/// <summary>
	/// Its screen is switched on while the current clip name contains "Typing" and off on other
	/// clip changes.
	/// </summary>
	public ComputerPNJInteraction m_Computer = null;

	// Pathfinding object
	private bool m_Moving = false;
	/// <summary>
	/// Set by stops, suspicion, hits, surprise and eating. While it is true, Update reads no player
	/// input and does not advance the path; clearing it resumes any path that was kept.
	/// </summary>
	private bool m_Stopped = false;
	/// <summary>
	/// Cleared by DisableMovingAbility and during actions. While it is false, neither the input
	/// branch nor the path branch of Update runs, so only conveyor drift still moves the character.
	/// </summary>
	private bool m_CanMove = true;
	/// <summary>
	/// Each input-driven frame stores the grid's player position minus the applied step here.
	/// UpdateAngleNoPath passes it through GridToWorld, so it is held in grid coordinates.
	/// </summary>
	public Vector2 lastPathPoint = Vector2.zero;

	private GridPath m_Path = null;
	/// <summary>
	/// This is the index in m_Path of the point being walked to. Move resets it to 1, so point 0 is
	/// treated as the start and never walked to.
	/// </summary>
	private int m_Step = 1;

	/// <summary>
	/// Holds the position before the latest path-following step, and GetDirection subtracts it from
	/// the current position.
	/// </summary>
	private Vector3 m_PreviousPosition = Vector3.zero;

	/// <summary>
	/// Holds the last target MoveNoPath accepted; UpdateAngleNoPath turns the sprite toward it.
	/// </summary>
	private Vector2 noPathFindTarget = Vector2.zero;


	// Animations
	private tk2dAnimatedSprite m_Animation;
	/// <summary>
	/// Holds the name part of the clip before the underscore, e.g. "Walk" for "Walk_000". The angle
	/// part is kept separately in m_CurrentAngle.
	/// </summary>
	private string m_CurrentAnim = null;
	/// <summary>
	/// Holds the heading in degrees, a multiple of 45. Values above 180 are drawn with the clip for
	/// 360 minus the value and a negative x scale, e.g. 270 shows the _090 clip flipped.
	/// </summary>
	private float m_CurrentAngle = 0;

	/// <summary>
	/// Together with the next two fields, this snapshots clip name, scale and angle when a reaction
	/// starts (Stop, SetSuspicious, HitByProjectile, HitByBook, SetSurprised), and the pose is put
	/// back when the reaction ends.
	/// </summary>
	private string m_AnimBeforeStop = null;
	private Vector3 m_ScaleBeforeStop = Vector3.zero;
	private float m_AngleBeforeStop = 0;

	/// <summary>
	/// Set by Crawl. Input then goes through HandleCrawlingMovement one grid cell at a time, and
	/// the Crawl_ and Stand-03_ clips are used.
	/// </summary>
	private bool m_IsCrawling = false;
	/// <summary>
	/// Toggled by the Inv_Box item. While it is set, the character walks with Walk-Carton_000,
	/// idles with Stand-04_000, moves m_MOBoxSpeedCoef times faster on paths, and counts as hidden
	/// only while standing still.
	/// </summary>
	private bool m_IsHiddenInBox = false;

	/// <summary>
	/// Describes how the character is hidden. This class itself sets None, Newspaper and Box; other
	/// modes arrive only through Hide or SetHiddenMode.
	/// </summary>
	public enum HiddenMode
	{
		None,
		Newspaper,
		Cupboard,
		Box,
		LoadingZone
	};

	private HiddenMode m_HiddenMode = HiddenMode.None;
	/// <summary>
	/// Each flag names an action to run when the current path ends. Its MoveTo method sets it, and
	/// Update clears it on arrival, checking the flags in this order so at most one runs.
	/// </summary>
	private bool m_GoingToDonut = false;
	private bool m_GoingToToilet = false;
	private bool m_GoingToBox = false;
	private bool m_GoingToUnloadZone = false;
	private bool m_GoingToElectricalPanel = false;

	/// <summary>
	/// While this is set, EndSuspicious keeps the character stopped and shows the question icon
	/// again instead of releasing it.
	/// </summary>
	private bool m_IsSurprised = false;
	private BaseIcon m_SurprisedIcon = null;

	// Cutscene
	private bool m_Cutscene = false;
	private Vector3 m_CutsceneTarget = Vector3.zero;
	/// <summary>
	/// Update sends this name as the "event" entry of OnCutsceneEvent when the cutscene walk ends.
	/// </summary>
	private string m_CutsceneEvent = string.Empty;

	/// <summary>
	/// While set, Update ignores player input; OnGameOver clears it.
	/// </summary>
	private bool m_DisableBecauseCameraIsMoving = false;

	/// <summary>
	/// A value of -1 means no reaction is pending. A hit sets it to 0, and Update counts it up to
	/// m_MOProjectileHitTime. It then turns the character toward m_ProjectileAngle and starts
	/// m_VerificationTimer, which after m_MOProjectileCheckTime restores the saved pose.
	/// </summary>
	private float m_ProjectileAngle = 0;
	private float m_ProjectileHitTimer = -1.0f;
	private float m_VerificationTimer = -1.0f;

	/// <summary>
	/// When present, path speed uses m_CSCyborgSpeed instead of the player or non-player speed.
	/// </summary>
	private CyborgScientist m_CyborgComponent = null;

	// Donut infos
	private string m_DonutType = null;

	/// <summary>
	/// Caches the object name. "Perso" marks the player, which alone reads input, may use
	/// MoveNoPath and observes the player notifications.
	/// </summary>
	private string mName = string.Empty;

	// Movement applied by a conveyor belt
	private Vector3 m_ConveyorBeltMovement = Vector3.zero;

	// Coffee icon
	private BaseIcon m_CoffeeIcon = null;

	/// <summary>
	/// While set, the end of the shoot animation leaves movement disabled.
	/// </summary>
	private bool m_OnConveyorBelt = false;

	
	// Initial State
	private State m_InitialState = null;
	
	// Previous State
	private State m_PreviousState = null;

	// Component type map
	private static Dictionary<string, int> gg;

	/// <summary>
	/// The sprite is fetched in Awake so SetAnimation already works for calls made from other
	/// objects' Start methods.
	/// </summary>
	private void Awake()
	{
		m_Animation = GetComponent<tk2dAnimatedSprite>();
	}

	// Use this for initialization
	void Start()
	{
		// The Floor is looked for on the grandparent, then on the great-grandparent, so the object
		// must sit two or three levels below its floor.
		if (m_CurrentFloor == null)
		{
			m_CurrentFloor = transform.parent.parent.GetComponent<Floor>();
		}

		if (m_CurrentFloor == null)
		{
			m_CurrentFloor = transform.parent.parent.parent.GetComponent<Floor>();
		}

		if (m_Grid == null)
		{
			// Takes the first Grid under the floor; ChangeFloor repeats the same lookup.
			m_Grid = m_CurrentFloor.GetComponentInChildren(typeof(Grid)) as Grid;
		}

		if (m_TimeManager == null)
		{
			m_TimeManager = FindObjectOfType(typeof(TimeManager)) as TimeManager;
		}

		if (m_ZCorrectorManager == null)
		{
			m_ZCorrectorManager = FindObjectOfType(typeof(ZCorrectorManager)) as ZCorrectorManager;
		}

		// Add the player immediatly
		mName = name;
		// Only the player is registered with the grid here and in ChangeFloor.
		if (mName == "Perso")
		{
			m_Grid.AddPlayer(this);
		}

		if (m_Item == null)
		{
			m_Item = GetComponent<Item>();
		}

		if (m_Item != null)
		{
			// Applies the item's height once at start, as Update does after each move.
			m_Item.ChangeHeight( m_Item.GetHeight() );
		}


		if (m_Animation != null)
		{
			// Clip names follow Name_Angle, e.g. "Stand_180" gives the name "Stand" and angle 180.
			// The angle part must parse as an integer.
			string[] split = m_Animation.anim.clips[m_Animation.clipId].name.Split('_');
			m_CurrentAnim = split[0];
			m_CurrentAngle = int.Parse( split[1] );
			// A mirrored sprite (x scale exactly -1) faces right, so an angle of 90 becomes 270.
			if (transform.localScale.x == -1)
			{
				m_CurrentAngle = 360 - m_CurrentAngle;
			}
		}

		if (m_VisionCone == null)
		{
			m_VisionCone = GetComponent<VisionCone>();
		}

		// The player and the other characters listen to different notifications. Objects whose
		// name contains "Cursor" register for none.
		if (mName == "Perso")
		{
			NotificationCenter.DefaultCenter.AddObserver(this, "OnDialogActivated");
			NotificationCenter.DefaultCenter.AddObserver(this, "OnInventoryItemClicked");
			NotificationCenter.DefaultCenter.AddObserver(this, "OnGameOver");
			
			NotificationCenter.DefaultCenter.AddObserver(this, "OnInteractionTriggered");
			NotificationCenter.DefaultCenter.AddObserver(this, "OnStartCutscene");
			NotificationCenter.DefaultCenter.AddObserver(this, "OnCameraStartMove");
			NotificationCenter.DefaultCenter.AddObserver(this, "OnCameraStopMove");
			NotificationCenter.DefaultCenter.AddObserver(this, "OnEndCutscene");
		}
		else if ( !mName.Contains("Cursor") )
		{
			NotificationCenter.DefaultCenter.AddObserver(this, "OnBrokenComputerUsed");
			NotificationCenter.DefaultCenter.AddObserver(this, "OnGoToCoffeeMachine");
			NotificationCenter.DefaultCenter.AddObserver(this, "OnArriveAtCoffeeMachine");
			NotificationCenter.DefaultCenter.AddObserver(this, "OnActivateDarkness");
			NotificationCenter.DefaultCenter.AddObserver(this, "OnDeActivateDarkness");
		}

		if (m_DynamicSave == null)
		{
			m_DynamicSave = FindObjectOfType(typeof(DynamicSave)) as DynamicSave;
		}

		if (m_IconLoader == null)
		{
			m_IconLoader = FindObjectOfType(typeof(IconLoader)) as IconLoader;
		}

		// Both icons are created once at an offset of (0, 100) from this object and are later only
		// toggled with Activate and DeActivate.
		m_SurprisedIcon = m_IconLoader.InstantiateIcon("Pop_Question").GetComponent<BaseIcon>();
		m_SurprisedIcon.Initialize(gameObject, new Vector2(0, 100));

		m_CoffeeIcon = m_IconLoader.InstantiateIcon("Pop_Coffee").GetComponent<BaseIcon>();
		m_CoffeeIcon.Initialize(gameObject, new Vector2(0, 100));

		// Must come after m_DynamicSave is found, because SaveInitialState registers with it and
		// also reads m_Item.
		SaveInitialState();

		m_CyborgComponent = GetComponent<CyborgScientist>();
	}

	/// <summary>
	/// Rotates counterclockwise by the given degrees, e.g. (1, 0) by 90 gives (0, 1); negative
	/// degrees turn clockwise.
	/// </summary>
	Vector2 Rotate(Vector2 v, float degrees) {
		float rad = degrees * Mathf.Deg2Rad;

		float cosinus = Mathf.Cos( rad );
		float sinus = Mathf.Sin( rad );

		float tx = v.x;
		float ty = v.y;
		
		return new Vector2(cosinus*tx - sinus*ty, sinus*tx + cosinus*ty);
	}

	// Update is called once per frame
	void Update() {

		// The input vector is scaled by half the tile partition width to give a target point ahead
		// of the player. The real step is then limited by speed inside MoveNoPath.
		float cellSizePerso= m_Grid.m_TileMap.partitionSizeX/(2.0f);
		Vector2 move = new Vector2(0, 0);

		// Input is read only for the player, and only while no cutscene, pause, stop or camera
		// move blocks it.
		if (mName == "Perso" && !m_Cutscene && !m_Stopped && 
			!m_Grid.m_GameManager.IsInCutscene() && !m_Grid.m_GameManager.IsPaused() && !m_DisableBecauseCameraIsMoving)
		{

			move.y = MPInputManager.GetInputValue("CharUp") - MPInputManager.GetInputValue("CharDown");
			move.x = MPInputManager.GetInputValue("CharRight") - MPInputManager.GetInputValue("CharLeft");

			// Crawling turns input into a one-cell grid path through HandleCrawlingMovement, so
			// the direct-move vector is dropped here.
			if (m_IsCrawling) {
				HandleCrawlingMovement(move);
				move = Vector2.zero;
			}

			move *= cellSizePerso;

			// Any input cancels a clicked path, so direct control takes over at once.
			if (move != Vector2.zero )
				m_Path = null;
		}

		// Direct control runs only while there is no path. With a path, the path-following branch
		// below also moves the player.
		if (mName == "Perso" && m_CanMove && m_Path == null)
		{
			if (move != Vector2.zero)
			{
				float angleIncrement = 15;
				float playerAngle = 0.0f;

				Vector2 newMove = move; // Self assign to start

				bool movement_fail = true; // Remember you're starting back at zero!

				float angleMax = 90;

				// Tries the input direction first, then turns it 15, 30, 45, 60 and 75 degrees to
				// each side until MoveNoPath accepts one, so the player slides along walls. At 0
				// degrees both tries are identical. If every try fails, newMove is left at -75
				// degrees and the position is unchanged.
				while ( movement_fail && playerAngle < angleMax ){
					newMove = Rotate(move, playerAngle);
					Vector2 next = (Vector2) transform.position + newMove;
					movement_fail = ! MoveNoPath(next);

					if (movement_fail) {
						newMove = Rotate(move, -playerAngle);
						next = (Vector2) transform.position + newMove;
						movement_fail = ! MoveNoPath(next);
					}
					playerAngle = playerAngle + angleIncrement;
				}

				// Stored for UpdateAngleNoPath, which reads it only when m_Step is not 1.
				lastPathPoint = (Vector2) m_Grid.m_PlayerPosition - newMove;
				UpdateAngleNoPath();
				m_Grid.PlayerArrived();
			}
			else
			{
				// With no input and no path, the idle clip for the current mode is shown. In the
				// box this is also where hiding starts counting again.
				m_Moving = false;
				
				if (!m_IsCrawling)
				{
					if (m_IsHiddenInBox)
					{
						SetAnimation("Stand-04_000");
						m_HiddenMode = HiddenMode.Box;
					}
					else
					{
						SetAnimation("Stand-01_000");
					}
					transform.localScale = Vector3.one;
					m_CurrentAngle = 0;
				}
				else
				{
					// The crawl idle keeps the heading; headings above 180 use the mirrored clip
					// number, e.g. 270 plays Stand-03_090.
					float angle = m_CurrentAngle;
					if (angle > 180.0f)
					{
						angle = 360.0f - angle;
					}
					SetAnimation("Stand-03_" + angle.ToString("000"));
				}
			}

			if (m_Item != null)
			{
				m_Item.ChangeHeight( m_Item.GetHeight() );
			}

			// Depth sorting is recomputed after any position change.
			ComputeZCorrection();
		}
		else if (m_Moving && !m_Stopped && m_CanMove && m_Path != null)
		{
			// Move to target
			m_PreviousPosition = transform.position;
			// Each frame walks toward the path point at index m_Step.
			Vector2 target = m_Path.GetNextPoint(m_Step);

			Vector2 toTarget = target - new Vector2(transform.position.x, transform.position.y);

			Vector2 normalizeMovePerso = Vector2.zero;

			float distancePerso = toTarget.magnitude;
			// Speed depends on the kind of character: the non-player value, replaced by the player
			// value for "Perso", then by the cyborg value if a CyborgScientist is attached.
			float speed = GameParameters.Params.m_MOPNJSpeed;
			if (mName == "Perso")
			{
				speed = GameParameters.Params.m_MOGarySpeed;
			}

			if(m_CyborgComponent != null)
			{
				speed = GameParameters.Params.m_CSCyborgSpeed;
			}
			
			float speedCoef = 1.0f; // Default speed coef

			if (m_IsHiddenInBox)
			{
				speedCoef = GameParameters.Params.m_MOBoxSpeedCoef; // In case of the box, the character moves a little bit faster
			}

			// This is the distance allowed this frame, e.g. speed 100 × coefficient 1 × 0.02 s
			// gives 2 units.
			float speedDeltaTime = speed * speedCoef * m_TimeManager.GetSmoothDeltaTime();
			
			// If the point is farther than one frame of travel, the character moves the full frame
			// distance. Otherwise it lands exactly on the point and advances to the next one, and
			// leftover travel is not carried into the next segment.
			if (distancePerso > speedDeltaTime)
			{
				normalizeMovePerso = toTarget.normalized * speedDeltaTime;
			}
			else
			{
				if(distancePerso != 0) {
					normalizeMovePerso = toTarget.normalized * distancePerso;
				}
				// Example: 1.5 units left with 2 allowed moves 1.5 and increments the step. A path
				// of size 3 ends once points 1 and 2 have been reached, when m_Step reaches 3.
				m_Step++;
			}
			
			// The conveyor push is added once and then cleared, so a belt has to call
			// SetConveyorBeltMovement every frame to keep pushing.
			transform.position += new Vector3(normalizeMovePerso.x, normalizeMovePerso.y, 0.0f) + m_ConveyorBeltMovement;
			m_ConveyorBeltMovement = Vector3.zero;

			// If Arrived
			if (m_Step >= m_Path.Size())
			{
				m_Moving = false;

				// The arrival pose depends on who arrived: the player's current mode, "Boss2_End"
				// facing 180, or anyone else facing 0.
				if (mName == "Perso")
				{
					if (!m_IsCrawling)
					{
						if (m_IsHiddenInBox)
						{
							SetAnimation("Stand-04_000");
							m_HiddenMode = HiddenMode.Box;
						}
						else
						{
							SetAnimation("Stand-01_000");
						}
						transform.localScale = Vector3.one;
						m_CurrentAngle = 0;
					}
					else
					{
						float angle = m_CurrentAngle;
						if (angle > 180.0f)
						{
							angle = 360.0f - angle;
						}

						SetAnimation("Stand-03_" + angle.ToString("000"));
					}
				}
				else if (mName == "Boss2_End")
				{
					SetAnimation("Stand_180");
					transform.localScale = Vector3.one;
					m_CurrentAngle = 180.0f;
				}
				else
				{
					SetAnimation("Stand_000");
					transform.localScale = Vector3.one;
					m_CurrentAngle = 0;
				}

				// With no arrival action set, the walk either ends a cutscene, posting its event,
				// or sends ObjectArrived to this object's own scripts.
				if (!m_GoingToDonut && !m_GoingToToilet && !m_GoingToBox && !m_GoingToUnloadZone && !m_GoingToElectricalPanel)
				{
					if (m_Cutscene)
					{
						m_Cutscene = false;

						Hashtable data = new Hashtable();
						data.Add("event", m_CutsceneEvent);
						NotificationCenter.DefaultCenter.PostNotification(this, "OnCutsceneEvent", data);
					}
					else
					{
						SendMessage("ObjectArrived", SendMessageOptions.DontRequireReceiver);
					}
				}
				else if (m_GoingToDonut)
				{
					// Eating keeps the character stopped until OnFinishEatDonut runs at the end of
					// the clip.
					m_GoingToDonut = false;
					m_Stopped = true;
					SendMessage("StartEatDonut", SendMessageOptions.DontRequireReceiver);
					m_Animation.animationCompleteDelegate = OnFinishEatDonut;
				}
				else if (m_GoingToToilet)
				{
					m_GoingToToilet = false;
					SendMessage("ArrivedInToilet", SendMessageOptions.DontRequireReceiver);

					SetAnimation("Sit-000-looking_000");
				}
				else if (m_GoingToBox)
				{
					// Loading hides the renderer of the object named "Perso" and turns off
					// interactions and the inventory. OnFinishLoadBox posts OnBoxLoaded when the
					// Load_000 clip ends.
					m_GoingToBox = false;
					m_Stopped = true;

					SetAnimation("Load_000");

					
					GameObject player = GameObject.Find("Perso");
					player.GetComponent<Renderer>().enabled = false;
					
					NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInteractions");
					
					Hashtable data = new Hashtable();
					NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInventory", data);

					m_Animation.animationCompleteDelegate = OnFinishLoadBox;
					SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_LOAD_BOX);
				}
				else if (m_GoingToUnloadZone)
				{
					m_GoingToUnloadZone = false;
					m_Stopped = true;

					SetAnimation("Drop_000");
					m_Animation.animationCompleteDelegate = OnFinishUnLoadBox;
					
					SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_UNLOAD_BOX);
				}
				else if (m_GoingToElectricalPanel)
				{
					m_GoingToElectricalPanel = false;
					SendMessage("ArrivedAtPanel", SendMessageOptions.DontRequireReceiver);
					
					SetAnimation("Action_180");
					m_CurrentAngle = 180.0f;
				}
				
				// The player notifies the grid on every arrival, whichever action ran.
				if (mName == "Perso")
				{
					m_Grid.PlayerArrived();
				}
			}

			if (m_Item != null)
			{
				m_Item.ChangeHeight( m_Item.GetHeight() );
			}

			// Re-aims the sprite, because m_Step may have advanced to a new segment this frame.
			UpdateAngle();
			ComputeZCorrection();
		}
		else if (m_ConveyorBeltMovement != Vector3.zero)
		{
			// Immobile character
			transform.position += m_ConveyorBeltMovement;
			m_ConveyorBeltMovement = Vector3.zero;

			if (m_Item != null)
			{
				m_Item.ChangeHeight( m_Item.GetHeight() );
			}

			ComputeZCorrection();
		}

		// The projectile reaction has two phases: first the hit pause, then the verification
		// pause. Both count with GetDeltaTime, not the smoothed delta used for walking.
		if (m_ProjectileHitTimer >= 0.0f)
		{
			m_ProjectileHitTimer += m_TimeManager.GetDeltaTime();
			if (m_ProjectileHitTimer > GameParameters.Params.m_MOProjectileHitTime)
			{
				m_ProjectileHitTimer = -1;
				// After the pause the character turns toward the projectile's angle, and the check
				// phase begins.
				Orient(m_ProjectileAngle);
				m_VerificationTimer = 0;
			}
		}
		else if (m_VerificationTimer >= 0.0f)
		{
			m_VerificationTimer += m_TimeManager.GetDeltaTime();
			if (m_VerificationTimer > GameParameters.Params.m_MOProjectileCheckTime)
			{
				// When the check ends, the pre-hit pose is restored, the character may move again
				// and the question icon is hidden.
				m_VerificationTimer = -1;
				m_Stopped = false;

				SetAnimation(m_AnimBeforeStop);
				m_CurrentAngle = m_AngleBeforeStop;
				transform.localScale = m_ScaleBeforeStop;

				m_SurprisedIcon.DeActivate();
			}
		}

		// The grid is given the player's object every frame, not only on frames where it moves.
		if (mName == "Perso")
		{
			m_Grid.MovePlayerPosition(gameObject);
		}
	}

	#region movement
	/// <summary>
	/// Limits a wanted displacement to one frame of player travel. For example, a 16-unit offset
	/// with 2 units allowed gives a 2-unit step in the same direction, a shorter offset is kept
	/// whole, and a zero offset gives zero. It always uses m_MOGarySpeed.
	/// </summary>
	private Vector2 normalizeMoveWithSpeed(Vector2 move)
	{
		Vector2 normalizeMovePerso = new Vector2();
		float distancePerso = move.magnitude;

		float speed = GameParameters.Params.m_MOGarySpeed;
		float speedCoef = 1.0f; // Default speed coef

		if (m_IsHiddenInBox)
			speedCoef = GameParameters.Params.m_MOBoxSpeedCoef; // In case of the box, the character moves a little bit faster

		float speedDeltaTime = speed * speedCoef * m_TimeManager.GetSmoothDeltaTime();

		if (distancePerso > speedDeltaTime)
			normalizeMovePerso = move.normalized * speedDeltaTime;
		else if (distancePerso != 0)
			normalizeMovePerso = move.normalized * distancePerso;

		return normalizeMovePerso;
	}

	/// <summary>
	/// Turns stick input into a one-cell grid move. Input of length 0.2 or less is ignored and only
	/// the dominant axis is kept. A path is computed from the nearest free cross to the one a full
	/// partition away. Nothing happens if no path is found or the target point lies inside a
	/// collider.
	/// </summary>
	private void HandleCrawlingMovement(Vector2 rawInput)
	{
		float moveLength = rawInput.magnitude;

		// Don't do anything
		if (moveLength <= 0.2f)
			return;

		// Zeros in move if not the maximum coordinate
		rawInput.x = (Mathf.Abs(rawInput.x) > Mathf.Abs(rawInput.y)) ? rawInput.x : 0;
		// This runs after x may already have been zeroed, so equal magnitudes keep y: (0.5, 0.5)
		// becomes (0, 0.5), while (0.8, 0.3) becomes (0.8, 0).
		rawInput.y = (Mathf.Abs(rawInput.y) > Mathf.Abs(rawInput.x)) ? rawInput.y : 0;

		// One full partition width per move, twice the half width used for direct walking.
		float step = m_Grid.m_TileMap.partitionSizeX;
		Vector2 startCell;
		m_Grid.SelectNearestFreeCross(transform.position, out startCell);

		Vector3 next = transform.position;
		next.x += rawInput.x*step;
		next.y += rawInput.y*step;

		Vector2 targetCell;
		m_Grid.SelectNearestFreeCross(next, out targetCell);

		GridPath path = m_Grid.ComputePathFinding(startCell, targetCell);
		
		// If we can move bind the target, else return the initial startcell
		if (	path != null && 
				path.Size() != 0 && 
				!m_Grid.m_ColliderGrid.PointInsideCollider( next))
		{
			// The target cell is appended so the walk ends exactly on it.
			path.Add(targetCell);

			if (!m_IsCrawling) {
				path.Optimize(m_Grid);
			}

			Move(path);
		}
	}

	/// <summary>
	/// Moves the player one frame toward a world point without pathfinding. The target is refused
	/// if it lies inside a collider, has no free cross near it, or falls outside the main camera's
	/// viewport (0 to 1 on each axis). On refusal nothing moves, but the clip and m_Moving are
	/// still set. Returns whether the step was taken.
	/// </summary>
	public bool MoveNoPath(Vector2 target) {
		if (mName != "Perso")
		{
			Debug.LogError("Error: use Move() only for player !");
			return false;
		}
		bool can_move_to_target = false;
		// Direct movement and path movement exclude each other, so any path is dropped.
		m_Path = null;

		Vector2 toTarget = target - new Vector2(transform.position.x, transform.position.y);

		Vector2 normalizeMovePerso = normalizeMoveWithSpeed(toTarget);
	
		Vector3 normalizeMove = new Vector3(normalizeMovePerso.x, normalizeMovePerso.y, 0.0f);
		Vector3 normalizeTarget = new Vector3(target.x, target.y, transform.position.z);

		Vector3 viewport = Camera.main.WorldToViewportPoint(normalizeTarget);
		Vector2 start;

		if (m_Grid.m_ColliderGrid.PointInsideCollider(normalizeTarget) 
			||  !m_Grid.SelectNearestFreeCross(normalizeTarget, out start) || viewport.x < 0.0f || viewport.x > 1.0f 
			|| viewport.y < 0.0f || viewport.y > 1.0f) {
				can_move_to_target = false;
		} else {
			can_move_to_target = true;
			transform.position += normalizeMove + m_ConveyorBeltMovement;
			noPathFindTarget = target;
		}

		// Cleared even on refusal, so the retries in Update's rotation loop never add the belt
		// push twice.
		m_ConveyorBeltMovement = Vector3.zero;

		if (m_IsCrawling)
		{
			float angle = m_CurrentAngle;
			if (angle > 180.0f)
			{
				angle = 360.0f - angle;
			}
			SetAnimation("Crawl_"+angle.ToString("000"));

			// The start sound plays only on the frame movement begins, not on every retry or
			// frame.
			if (!m_Moving)
			{
				SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_START_MOVING_PIPE);
			}
		}
		else if (m_IsHiddenInBox)
		{
			SetAnimation("Walk-Carton_000");
			m_CurrentAngle = 0;
			// Walking in the box does not count as hidden; Update's idle branch sets Box again
			// once the player stops.
			m_HiddenMode = HiddenMode.None;

			if (!m_Moving)
			{
				SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_START_MOVING_BOX);
			}
		}
		else
		{
			SetAnimation("Run_000");
			
			if (!m_Moving)
			{
				SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_START_MOVING);
			}
		}

		
		m_Moving = true;
		return can_move_to_target;
	}
	
	/// <summary>
	/// Starts following a GridPath from point 1. alreadyMoving lets a path swap in mid-walk skip
	/// the start sound. The player gets the walk clip for its mode, while others get Walk_000, or,
	/// with a BoxCarrier, Push_180 when loaded and Push-Empty_000 when empty. UpdateAngle then
	/// turns the clip toward the first segment.
	/// </summary>
	public void Move(GridPath path)
	{
		bool alreadyMoving = m_Moving;
		m_Moving = true;
		
		m_Path = path;
		m_Step = 1;
		
		if (mName == "Perso")
		{
			if (m_IsCrawling)
			{
				float angle = m_CurrentAngle;
				if (angle > 180.0f)
				{
					angle = 360.0f - angle;
				}
				SetAnimation("Crawl_"+angle.ToString("000"));
				
				
				if (!alreadyMoving)
				{
					SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_START_MOVING_PIPE);
				}
			}
			else if (m_IsHiddenInBox)
			{
				SetAnimation("Walk-Carton_000");
				m_CurrentAngle = 0;
				m_HiddenMode = HiddenMode.None;
				
				if (!alreadyMoving)
				{
					SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_START_MOVING_BOX);
				}
			}
			else
			{
				SetAnimation("Run_000");
				
				if (!alreadyMoving)
				{
					SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_START_MOVING);
				}
			}
		}
		else
		{
			BoxCarrier boxCarrier = GetComponent<BoxCarrier>();
			if (boxCarrier == null)
			{
				SetAnimation("Walk_000");
				m_CurrentAngle = 0;
			}
			else if (boxCarrier.IsCarryingSomething())
			{
				SetAnimation("Push_180");
				m_CurrentAngle = 180.0f;
			}
			else
			{
				SetAnimation("Push-Empty_000");
				m_CurrentAngle = 0;
			}
		}
		
		UpdateAngle();
	}
	#endregion

	/// <summary>
	/// Cancels any walk and blocks movement until EnableMovingAbility is called; conveyor drift in
	/// Update still applies.
	/// </summary>
	public void DisableMovingAbility()
	{
		m_Moving = false;
		m_Path = null;
		m_CanMove = false;
	}
	
	public void EnableMovingAbility()
	{
		m_CanMove = true;
	}
	
	#region getters/setters
	/// <summary>
	/// Returns the displacement of the last path-following frame; direct player movement does not
	/// update it.
	/// </summary>
	public Vector2 GetDirection()
	{
		return transform.position - m_PreviousPosition;
	}

	public bool IsMoving()
	{
		return m_Moving;
	}

	public bool IsStopped()
	{
		return m_Stopped;
	}

	public bool CanMove()
	{
		return m_CanMove;
	}

	public bool IsSurprised()
	{
		return m_IsSurprised;
	}

	public Grid GetGrid()
	{
		return m_Grid;
	}

	public float GetAngle()
	{
		return m_CurrentAngle;
	}

	public bool IsCrawling()
	{
		return m_IsCrawling;
	}

	public bool IsHiddenInBox()
	{
		return m_IsHiddenInBox;
	}

	/// <summary>
	/// The value is used for one frame only: Update adds it and resets it to zero.
	/// </summary>
	public void SetConveyorBeltMovement(Vector3 movement)
	{
		m_ConveyorBeltMovement = movement;
	}
	#endregion

	/// <summary>
	/// Halts the character and snapshots clip, angle and scale for a later restore. The idle clip
	/// is shown only if it was walking and not crawling. m_Moving and m_Path are kept, so clearing
	/// m_Stopped resumes the walk.
	/// </summary>
	public void Stop()
	{
		m_Stopped = true;

		m_AngleBeforeStop = m_CurrentAngle;
		m_AnimBeforeStop = m_Animation.CurrentClip.name;
		
		m_ScaleBeforeStop = transform.localScale;

		// Set animation to idle
		if (m_Moving && !m_IsCrawling)
		{
			if (m_IsHiddenInBox)
			{
				SetAnimation("Stand-04_000");
				m_HiddenMode = HiddenMode.Box;
			}
			else
			{
				SetAnimation("Stand-01_000");
			}
			transform.localScale = Vector3.one;
		}
	}

	public void SetStopped(bool stopped)
	{
		m_Stopped = stopped;
	}
	
	/// <summary>
	/// Freezes a character that has noticed something. It keeps its facing and switches to a
	/// standing or seated-looking clip. The coffee cup is shown and the computer screen is turned
	/// off, then OnStartSupicious is sent to its own scripts.
	/// </summary>
	public void SetSuspicious()
	{
		m_Stopped = true;
		m_GoingToBox = false;
		
		if (m_IsSurprised)
		{
			m_SurprisedIcon.DeActivate();
		}
		
		// With no projectile reaction pending, the current pose is saved. During a reaction the
		// pose saved at the hit is kept and both timers are dropped, so suspicion replaces the
		// reaction.
		if (m_ProjectileHitTimer == -1.0f && m_VerificationTimer == -1.0f)
		{
			m_AngleBeforeStop = m_CurrentAngle;
			m_AnimBeforeStop = m_Animation.CurrentClip.name;
			m_ScaleBeforeStop = transform.localScale;
		}
		else // Anim and stop not changed, rehit by projectile
		{
			m_SurprisedIcon.DeActivate();
			m_ProjectileHitTimer = -1.0f;
			m_VerificationTimer = -1.0f;
		}
		
		// Clip numbers run from 0 to 180, so a heading of 225 uses the _135 clip.
		float angle = m_CurrentAngle;
		if (angle > 180.0f)
		{
			angle = 360.0f - angle;
		}
		
		// A walking character switches to a standing clip, and an idle seated one looks up. Any
		// other idle clip is kept.
		if (m_Moving)
		{
			BoxCarrier boxCarrier = GetComponent<BoxCarrier>();
			if (boxCarrier == null)
			{
				SetAnimation("Stand_" + angle.ToString("000"));
			}
			else if (boxCarrier.IsCarryingSomething())
			{
				SetAnimation("Stand_" + angle.ToString("000"));
			}
			else
			{
				SetAnimation("Stand-Empty_" + angle.ToString("000"));
			}
		}
		else if (IsSeated())
		{
			SetAnimation("Sit-" + angle.ToString("000") +"-looking_" + angle.ToString("000"));
		}
		
		if (m_CoffeCup != null && !m_CoffeCup.activeInHierarchy)
		{
			ActivateCoffeCup(true);
		}
		
		if (m_Computer != null)
		{
			m_Computer.ActivateScreen(false);
		}
		
		
		this.SendMessage("OnStartSupicious", SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Restores the pose saved by SetSuspicious. A surprised character stays stopped and gets its
	/// question icon back. Otherwise it is released, and its path, if any, resumes.
	/// </summary>
	public void EndSuspicious()
	{
		if (!m_IsSurprised)
		{
			m_Stopped = false;
		}
		else
		{
			m_SurprisedIcon.Activate();
		}
		
		SetAnimation(m_AnimBeforeStop);
		m_CurrentAngle = m_AngleBeforeStop;
		transform.localScale = m_ScaleBeforeStop;
		
		// SetAnimation skips its screen update when the clip name is unchanged, so the screen that
		// SetSuspicious turned off is switched back on here.
		if (m_Computer != null && m_CurrentAnim.Contains("Typing"))
		{
			m_Computer.ActivateScreen(true);
		}
		
		this.SendMessage("OnEndSuspicious", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Stops the character to look at a donut, choosing its clip like SetSuspicious but saving no
	/// pose. Any surprise and any pending projectile reaction are cancelled.
	/// </summary>
	public void SetFocusOnDonut()
	{
		m_Stopped = true;
		
		float angle = m_CurrentAngle;
		if (angle > 180.0f)
		{
			angle = 360.0f - angle;
		}
		
		if (m_Moving)
		{
			SetAnimation("Stand_" + angle.ToString("000"));
		}
		else if (IsSeated())
		{
			SetAnimation("Sit-" + angle.ToString("000") +"-looking_" + angle.ToString("000"));
		}

		if (m_CoffeCup != null && !m_CoffeCup.activeInHierarchy)
		{
			ActivateCoffeCup(true);
		}

		if (m_SurprisedIcon.gameObject.activeInHierarchy)
		{
			m_IsSurprised = false;
			
			m_ProjectileHitTimer = -1.0f;
			m_VerificationTimer = -1.0f;
			m_SurprisedIcon.DeActivate();
		}
	}
	
	/// <summary>
	/// Stops the character facing the box, with an empty-handed standing clip only if it was
	/// walking.
	/// </summary>
	public void SetFocusOnBox()
	{
		m_Stopped = true;
		
		float angle = m_CurrentAngle;
		if (angle > 180.0f)
		{
			angle = 360.0f - angle;
		}
		
		if (m_Moving)
		{
			SetAnimation("Stand-Empty_" + angle.ToString("000"));
		}
	}
	
	/// <summary>
	/// Turns the character to face an angle using directional clips. While its vision cone is
	/// suspicious or in game over, a seated character keeps its seat angle and turns only its head
	/// (Sit-&lt;seat&gt;-looking_&lt;look&gt;), and a standing one uses Stand_. Otherwise the
	/// current clip name is kept and only its angle changes. Nothing changes if the heading is the
	/// same or the clip does not exist.
	/// </summary>
	public void Orient(float angle)
	{
		int angleTranslated = TranslateAngle(angle);
		
		int animAngle = GetAnimAngle(angleTranslated);
		
		Vector3 scale = transform.localScale;
		
		string newAnim;
		// If visioncone, don't lose the smooth orientation change animation
		if (m_VisionCone != null)
		{
			if (m_VisionCone.IsSuspicious() || m_VisionCone.IsGameOver())
			{
				if(IsSeated())
				{
					// Limits a head turn that crosses behind the seat. For example, seat 45 and
					// target 270 give 225, wrapped to -135, so the look clip drops from 090 to 045
					// and the heading becomes 315.
					int difference = angleTranslated - (int)m_AngleBeforeStop;
					if (difference > 180)
					{
						difference -= 360;
						if (difference < -45)
						{
							animAngle -= 45;
							angleTranslated = (angleTranslated + 45)%360;
						}
					}
					else if (difference < -180)
					{
						difference += 360;
						if (difference > 45)
						{
							animAngle -= 45;
							angleTranslated = (angleTranslated - 45)%360;
						}
					}
					
					// Mirroring also follows the seat side: a look straight down or up (0 or 180)
					// keeps the flip of a seat angle above 180.
					if (angleTranslated > 180 || (angleTranslated == 0 && m_AngleBeforeStop > 180.0f) || (angleTranslated == 180 && m_AngleBeforeStop > 180.0f ))
					{
						scale.x = -Mathf.Abs(scale.x);
					}
					else
					{
						scale.x = Mathf.Abs(scale.x);
					}
					
					newAnim = "Sit-" + GetAnimAngle(m_AngleBeforeStop).ToString("000") +"-looking_" + animAngle.ToString("000");
				}
				else
				{
					if (angleTranslated > 180)
					{
						scale.x = -Mathf.Abs(scale.x);
					}
					else
					{
						scale.x = Mathf.Abs(scale.x);
					}
					newAnim = "Stand_" + animAngle.ToString("000");
				}
				
			}
			else // If not in signle, just fix angles
			{
				if (angleTranslated > 180)
				{
					scale.x = -Mathf.Abs(scale.x);
				}
				else
				{
					scale.x = Mathf.Abs(scale.x);
				}
				
				newAnim = m_CurrentAnim + "_" + animAngle.ToString("000");
			}
		}
		else // If not in signle, just fix angles
		{
			if (angleTranslated > 180)
			{
				scale.x = -Mathf.Abs(scale.x);
			}
			else
			{
				scale.x = Mathf.Abs(scale.x);
			}
			
			newAnim = m_CurrentAnim + "_" + animAngle.ToString("000");
		}
		
		// Compared against the full heading, so a turn from 90 to 270 still changes the flip even
		// though both use the _090 clip.
		if (angleTranslated != m_CurrentAngle)
		{
			if (m_Animation.GetClipIdByName(newAnim) != -1)
			{
				transform.localScale = scale;
				SetAnimation(newAnim);
				m_CurrentAngle = angleTranslated;
			}
		}
	}
	
	/// <summary>
	/// Enters crawling at the given start angle. Any path is dropped so the next input drives
	/// movement.
	/// </summary>
	public void Crawl(int startAngle)
	{
		m_IsCrawling = true;

		SetAnimation("Crawl_"+startAngle.ToString("000"));

		m_CurrentAngle = startAngle;
		
		m_Path = null;
	}
	
	/// <summary>
	/// Leaves crawling, back to the standing idle clip facing 0 with no path.
	/// </summary>
	public void EndCrawl()
	{
		m_IsCrawling = false;
		SetAnimation("Stand-01_000");
		transform.localScale = Vector3.one;

		m_CurrentAngle = 0;

		m_Path = null;
	}
	
	/// <summary>
	/// Starts the projectile reaction that Update times. The character stops, saves its pose unless
	/// a reaction is already pending, and leaves its nav point. It then stands, plays the pop
	/// animation, records the projectile angle and shows the question icon.
	/// </summary>
	public void HitByProjectile(float angle)
	{
		m_Stopped = true;
		
		
		if (m_ProjectileHitTimer == -1.0f && m_VerificationTimer == -1.0f)
		{
			m_AngleBeforeStop = m_CurrentAngle;
			m_AnimBeforeStop = m_Animation.CurrentClip.name;
			m_ScaleBeforeStop = transform.localScale;
		}
		
		NavPath navpath = GetComponent<NavPath>();
		if (navpath != null)
		{
			navpath.LeaveNavPoint(navpath.GetCurrentStep());
		}
		
		
		float standAngle = m_CurrentAngle;
		if (standAngle > 180.0f)
		{
			standAngle = 360.0f - standAngle;
		}
		
		SetAnimation("Stand_" + standAngle.ToString("000"));
		
		m_ProjectileAngle = angle;

		// The pop comes from a legacy Animation component; the PopFlip clip is used when the
		// sprite is mirrored.
		if (GetComponent<Animation>())
		{
			if (transform.localScale.x >= 0)
				GetComponent<Animation>().Play("Character_Pop");
			else
				GetComponent<Animation>().Play("Character_PopFlip");
		}
		else
		{
			Debug.LogWarning("No Pop animation on this PNJ : "+mName);
		}
		
		// Setting 0 starts the hit pause in Update. A second hit during it restarts the count
		// without saving the pose again.
		m_ProjectileHitTimer = 0;
		
		m_SurprisedIcon.Activate();
		
		SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_PNJ_SURPRISED);
	}
	
	/// <summary>
	/// Knocks the character out. Any projectile reaction is cancelled, the pose is saved, the
	/// character leaves its nav point and plays Hit_000. OnAnimHitFinished then holds Hit-Stand_000
	/// and sends OnPNJKO, and RecoverFromHitByBook later puts the saved pose back.
	/// </summary>
	public void HitByBook()
	{
		m_Stopped = true;
		
		// Reset both counters
		if (m_ProjectileHitTimer >= 0.0f)
		{
			m_ProjectileHitTimer = -1.0f;
			
			m_SurprisedIcon.DeActivate();
		}
		
		// During the check phase the displayed pose is the projectile facing, so the pre-hit pose
		// is restored first and saved again below.
		if (m_VerificationTimer >= 0.0f)
		{
			m_VerificationTimer = -1.0f;
			SetAnimation(m_AnimBeforeStop);
			m_CurrentAngle = m_AngleBeforeStop;
			transform.localScale = m_ScaleBeforeStop;

			m_SurprisedIcon.DeActivate();
		}
		
		
		// Store angle and anim to play when awake
		if (!m_VisionCone.IsSuspicious())
		{
			// Reached only when the vision cone is not suspicious; while it is suspicious, the
			// pose SetSuspicious saved is kept.
			m_AngleBeforeStop = m_CurrentAngle;
			m_AnimBeforeStop = m_Animation.CurrentClip.name;
			m_ScaleBeforeStop = transform.localScale;
		}
		
		NavPath navpath = GetComponent<NavPath>();
		if (navpath != null)
		{
			navpath.LeaveNavPoint(navpath.GetCurrentStep());
		}
		
		SetAnimation("Hit_000");
		m_Animation.animationCompleteDelegate = OnAnimHitFinished;
	}
	
	private void OnAnimHitFinished(tk2dAnimatedSprite sprite, int clipId)
	{
		SetAnimation("Hit-Stand_000");
		
		// RequireReceiver makes Unity log an error when no script on this object handles OnPNJKO.
		SendMessage("OnPNJKO", SendMessageOptions.RequireReceiver);

		m_Animation.animationCompleteDelegate = null;
	}
	
	public void RecoverFromHitByBook()
	{
		m_Stopped = false;
		m_CurrentAngle = m_AngleBeforeStop;
		SetAnimation(m_AnimBeforeStop);
		transform.localScale = m_ScaleBeforeStop;
	}

	/// <summary>
	/// Movement stays disabled after the Push_000 clip ends; only EndHitTrolley re-enables it.
	/// </summary>
	public void HitTrolley()
	{
		DisableMovingAbility();
		SetAnimation("Push_000");
		
		m_Animation.animationCompleteDelegate = OnAnimHitTrolleyFinished;
	}

	public void EndHitTrolley()
	{
		EnableMovingAbility();
	}

	private void OnAnimHitTrolleyFinished(tk2dAnimatedSprite sprite, int clipId)
	{
		SetAnimation("Stand-01_000");
		
		NotificationCenter.DefaultCenter.PostNotification(this, "OnHitTrolleyFinished");
		
		m_Animation.animationCompleteDelegate = null;
	}
	
	/// <summary>
	/// Plays an Action_ clip toward an angle and locks movement, interactions and the inventory
	/// until the clip ends; itemsToSave goes into the OnDisableInventory data. For example, a
	/// heading that translates to 270 plays Action_090 with x scale -1, while clips 0 and 180 are
	/// never flipped.
	/// </summary>
	public void PlayGenericAction(float angle, List<string> itemsToSave = null)
	{
		int animAngle = GetAnimAngle(angle);
		SetAnimation("Action_"+animAngle.ToString("000"));
		m_Animation.animationCompleteDelegate = OnEndGenericAction;
		
		Vector3 scale = transform.localScale;
		if (animAngle != 0 && animAngle != 180 && angle > 180.0f)
		{
			scale.x = -1;
		}
		else
		{
			scale.x = 1;   
		}
		transform.localScale = scale;
		
		DisableMovingAbility();
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInteractions");

		Hashtable data = new Hashtable();
		if (itemsToSave != null)
		{
			data.Add("itemsToSave", itemsToSave);
		}
		
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInventory", data);
	}

	/// <summary>
	/// Undoes the lock from PlayGenericAction and resets the pose; OnEndGenericAction is then
	/// posted to listeners.
	/// </summary>
	private void OnEndGenericAction(tk2dAnimatedSprite sprite, int clipId)
	{
		SetAnimation("Stand-01_000");

		Vector3 scale = transform.localScale;
		scale.x = 1;
		transform.localScale = scale;

		EnableMovingAbility();
		NotificationCenter.DefaultCenter.PostNotification(this, "OnEnableInteractions");
		NotificationCenter.DefaultCenter.PostNotification(this, "OnEnableInventory");

		NotificationCenter.DefaultCenter.PostNotification(this, "OnEndGenericAction");
	}

	/// <summary>
	/// Locks like PlayGenericAction but uses the Shoot_ clip, and also posts OnPlayerStopped.
	/// </summary>
	public void PlayShootAnimation(float angle, List<string> itemsToSave = null)
	{
		int animAngle = GetAnimAngle(angle);
		SetAnimation("Shoot_"+animAngle.ToString("000"));
		m_Animation.animationCompleteDelegate = OnEndShootAnimation;

		Vector3 scale = transform.localScale;
		if (animAngle != 0 && animAngle != 180 && angle > 180.0f)
		{
			scale.x = -1;
		}
		else
		{
			scale.x = 1;   
		}
		transform.localScale = scale;

		DisableMovingAbility();
		NotificationCenter.DefaultCenter.PostNotification(this, "OnPlayerStopped");
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInteractions");

		Hashtable data = new Hashtable();
		if (itemsToSave != null)
		{
			data.Add("itemsToSave", itemsToSave);
		}
		
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInventory", data);
	}
	
	private void OnEndShootAnimation(tk2dAnimatedSprite sprite, int clipId)
	{
		SetAnimation("Stand-01_000");
		
		Vector3 scale = transform.localScale;
		scale.x = 1;
		transform.localScale = scale;

		// On a conveyor belt, movement is left disabled.
		if (!m_OnConveyorBelt)
		{
			EnableMovingAbility();
		}

		NotificationCenter.DefaultCenter.PostNotification(this, "OnEnableInteractions");
		NotificationCenter.DefaultCenter.PostNotification(this, "OnEnableInventory");

		NotificationCenter.DefaultCenter.PostNotification(this, "OnEndGenericAction");
	}

	/// <summary>
	/// Locks like the other actions but uses the Hit_ clip toward the given angle;
	/// OnEndHitAnimation unlocks.
	/// </summary>
	public void PlayHitAnimation(int angle)
	{
		int animAngle = GetAnimAngle(angle);
		SetAnimation("Hit_"+animAngle.ToString("000"));
		m_Animation.animationCompleteDelegate = OnEndHitAnimation;
		
		Vector3 scale = transform.localScale;
		if (animAngle != 0 && animAngle != 180 && angle > 180)
		{
			scale.x = -1;
		}
		else
		{
			scale.x = 1;   
		}
		transform.localScale = scale;
		
		DisableMovingAbility();
		
		NotificationCenter.DefaultCenter.PostNotification(this, "OnPlayerStopped");
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInteractions");

		Hashtable data = new Hashtable();
		
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInventory", data);
	}
	
	/// <summary>
	/// Re-enables movement, interactions and the inventory after a hit or blade clip.
	/// </summary>
	private void OnEndHitAnimation(tk2dAnimatedSprite sprite, int clipId)
	{
		SetAnimation("Stand-01_000");
		EnableMovingAbility();
		NotificationCenter.DefaultCenter.PostNotification(this, "OnEnableInteractions");
		NotificationCenter.DefaultCenter.PostNotification(this, "OnEnableInventory");
	}

	/// <summary>
	/// Attack_000 always faces 0 unflipped, and OnEndHitAnimation does the unlock when it ends.
	/// </summary>
	public void PlayBladeAnimation()
	{
		SetAnimation("Attack_000");
		m_Animation.animationCompleteDelegate = OnEndHitAnimation;
		
		Vector3 scale = transform.localScale;
		scale.x = 1.0f;
		transform.localScale = scale;
		
		DisableMovingAbility();
		
		NotificationCenter.DefaultCenter.PostNotification(this, "OnPlayerStopped");
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInteractions");

		Hashtable data = new Hashtable();
		
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInventory", data);
		
		SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_LASER_BLADE);
	}
	
	private void OnEndBladeAnimation(tk2dAnimatedSprite sprite, int clipId)
	{
		SetAnimation("Stand-01_000");
		EnableMovingAbility();
		NotificationCenter.DefaultCenter.PostNotification(this, "OnEnableInteractions");
		NotificationCenter.DefaultCenter.PostNotification(this, "OnEnableInventory");
	}
	
	/// <summary>
	/// Plays the explosion clip, leaves the nav point and drops any surprise. Movement stays
	/// disabled, and OnEndExplodeAnimation hides the renderer; only a state reset shows the
	/// character again.
	/// </summary>
	public void PlayExplodeAnimation()
	{
		SetAnimation("Explose_000");
		m_Animation.animationCompleteDelegate = OnEndExplodeAnimation;
		
		Vector3 scale = transform.localScale;
		scale.x = 1.0f;
		transform.localScale = scale;
		
		NavPath navpath = GetComponent<NavPath>();
		if (navpath != null)
		{
			navpath.LeaveNavPoint(navpath.GetCurrentStep());
		}
		
		DisableMovingAbility();
		if (m_SurprisedIcon.gameObject.activeInHierarchy)
		{
			m_IsSurprised = false;
			
			m_ProjectileHitTimer = -1.0f;
			m_VerificationTimer = -1.0f;
			m_SurprisedIcon.DeActivate();
		}
	}
	
	private void OnEndExplodeAnimation(tk2dAnimatedSprite sprite, int clipId)
	{
		GetComponent<Renderer>().enabled = false;
	}

	/// <summary>
	/// Plays a clip named Name_Angle (angle 0 to 180) if its name part or angle differs from the
	/// current one. For the player, a clip with the same name part is never replayed at a new angle
	/// here; angle changes go through UpdateAngle and UpdateAngleNoPath. m_CurrentAngle is left to
	/// the caller to set.
	/// </summary>
	public void SetAnimation(string fullAnimName)
	{
		string[] split = fullAnimName.Split('_');
		string anim = split[0];
		int angle = int.Parse( split[1] );

		float currentAnimAngle = m_CurrentAngle;
		if (currentAnimAngle > 180.0f)
		{
			currentAnimAngle = 360.0f - currentAnimAngle;
		}

		if (anim != m_CurrentAnim || angle != currentAnimAngle)
		{
			if (mName == "Perso" && (anim == m_CurrentAnim))
				return;

			m_CurrentAnim = anim;

			int clipId = m_Animation.GetClipIdByName(fullAnimName);
			if (clipId != -1)
			{
				m_Animation.Play(clipId, 0);
			}
			else
			{
				Debug.LogWarning("Anim : "+fullAnimName+" does not exist !!!");
			}
			
			// The screen is on only while a typing clip plays. A Drinking clip hides a visible
			// cup; otherwise a hidden cup is shown again.
			if (m_Computer != null && m_CurrentAnim.Contains("Typing"))
			{
				m_Computer.ActivateScreen(true);
			}
			else if (m_Computer != null)
			{
				m_Computer.ActivateScreen(false);
			}
			
			if (m_CoffeCup != null && m_CoffeCup.activeInHierarchy && m_CurrentAnim.Contains("Drinking"))
			{
				ActivateCoffeCup(false);
			}
			else if (m_CoffeCup != null && !m_CoffeCup.activeInHierarchy )
			{
				ActivateCoffeCup(true);
			}
		}
	}

	#region Floor
	/// <summary>
	/// Moves the character to another floor's grid. The old grid's player slot is cleared first,
	/// then only the player is added to the new grid. GetComponentInChildren skips inactive
	/// objects, so the new floor must be active.
	/// </summary>
	public void ChangeFloor(Floor newFloor)
	{
		// Remove
		m_Grid.AddPlayer(null);

		m_CurrentFloor = newFloor;
		m_Grid = m_CurrentFloor.GetComponentInChildren(typeof(Grid)) as Grid;

		if (mName == "Perso")
		{
			// Add
			m_Grid.AddPlayer(this);
		}
	}
	#endregion

	#region hide
	/// <summary>
	/// Stores the hidden mode as given.
	/// </summary>
	public void Hide(HiddenMode mode)
	{
		m_HiddenMode = mode;
	}
	
	public HiddenMode GetHiddenMode()
	{
		return m_HiddenMode;
	}
	
	public void SetHiddenMode(HiddenMode mode)
	{
		m_HiddenMode = mode;
	}

	/// <summary>
	/// Stops the character with a question icon and keeps its facing. Seated looking or typing
	/// clips become Sit-&lt;a&gt;-looking_&lt;a&gt;, with the angle read from the current clip
	/// name; others become Stand_. Unlike SetSuspicious, the pose is always saved again.
	/// </summary>
	public void SetSurprised()
	{
		m_Stopped = true;
		
		m_AnimBeforeStop = m_Animation.CurrentClip.name;
		m_AngleBeforeStop = m_CurrentAngle;
		m_ScaleBeforeStop = transform.localScale;
		
		float angle = m_CurrentAngle;
		if (angle > 180.0f)
		{
			angle = 360.0f - angle;
		}
		
		if (m_CurrentAnim.Contains("looking"))
		{
			// The seat angle is the second dash-separated part, e.g. "Sit-090-looking_045" gives
			// 090.
			string[] split = m_Animation.CurrentClip.name.Split('-');
			angle = int.Parse( split[1] );
			SetAnimation("Sit-" + angle.ToString("000") +"-looking_" + angle.ToString("000"));
		}
		else if (m_CurrentAnim.Contains("Typing"))
		{
			// Typing clips end in _<angle>, so the part after the underscore is the angle.
			string[] split =  m_Animation.CurrentClip.name.Split('_');
			angle = int.Parse(split[1]);
			SetAnimation("Sit-" + angle.ToString("000") +"-looking_" + angle.ToString("000"));
		}
		else
		{
			SetAnimation("Stand_" + angle.ToString("000"));
		}

		m_IsSurprised = true;
		m_SurprisedIcon.Activate();

		SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_PNJ_SURPRISED);
	}
	#endregion

	#region push
	/// <summary>
	/// Plays Push_000 facing left or right with movement disabled.
	/// </summary>
	public void Push(bool leftSide)
	{
		DisableMovingAbility();
		SetAnimation("Push_000");
		
		m_Animation.animationCompleteDelegate = OnPushFinished;
		
		m_CurrentAngle = 0;
		
		Vector3 scale = transform.localScale;
		if (leftSide)
		{
			scale.x = -1;
		}
		else
		{
			scale.x = 1;
		}
		transform.localScale = scale;
	}
	
	/// <summary>
	/// Movement is not re-enabled here.
	/// </summary>
	private void OnPushFinished(tk2dAnimatedSprite sprite, int clipId)
	{
		NotificationCenter.DefaultCenter.PostNotification(this, "OnPushFinished");
		
		SetAnimation("Stand-01_000");
		transform.localScale = Vector3.one;
	}
	#endregion

	public void ComputeZCorrection()
	{
		m_ZCorrectorManager.ComputeZCorrection(this);
	}
	
	/// <summary>
	/// Faces the segment from the previous path point, or the current position at the first step,
	/// to m_Step's point. Angles are measured from straight down: down 0, left 90, up 180, and
	/// right 270 via 360 minus 90, with the sprite flipped whenever x grows.
	/// </summary>
	private void UpdateAngle()
	{
		int newAngle = 0;
		
		if (m_Moving)
		{
			Vector2 currentPos;
			if (m_Step == 1)
			{
				currentPos = transform.position;
			}
			else
			{
				currentPos = m_Path.GetNextPoint(m_Step - 1);
			}
			
			Vector2 dir = m_Path.GetNextPoint(m_Step) - currentPos;
			
			float angle = Vector2.Angle(-Vector2.up, dir.normalized);
			if (dir.x > 0)
			{
				angle = 360 - angle;
			}
			
			newAngle = TranslateAngle(angle);
			
			if (newAngle != m_CurrentAngle)
			{
				int animAngle = newAngle;
				if (animAngle > 180)
				{
					animAngle = 360 - animAngle;
				}
				
				// Played directly rather than through SetAnimation, so the player's same-name
				// guard there does not block the turn.
				int id = m_Animation.GetClipIdByName(m_CurrentAnim + "_" + animAngle.ToString("000"));
				if (id != -1)
				{
					m_Animation.Play(id, 0);
				}
				m_CurrentAngle = newAngle;
				
				
				Vector3 scale = transform.localScale;
				if (dir.x > 0)
				{
					scale.x = -Mathf.Abs(scale.x);
				}
				else
				{
					scale.x = Mathf.Abs(scale.x);
				}
				transform.localScale = scale;
			}
		}
	}

	/// <summary>
	/// Applies the same rule as UpdateAngle to direct player movement, aiming at noPathFindTarget;
	/// a missing clip only logs a warning.
	/// </summary>
	private void UpdateAngleNoPath()
	{
		int newAngle = 0;
		if (m_Moving)
		{
			Vector2 currentPos;
			if (m_Step == 1)
			{
				currentPos = transform.position;
			}
			else
			{
				currentPos = m_Grid.GridToWorld(lastPathPoint);
			}

			Vector2 dir = noPathFindTarget - currentPos;
			
			float angle = Vector2.Angle(-Vector2.up, dir.normalized);
			if (dir.x > 0)
			{
				angle = 360 - angle;
			}
			
			newAngle = TranslateAngle(angle);
			
			if (newAngle != m_CurrentAngle)
			{
				int animAngle = newAngle;
				if (animAngle > 180)
				{
					animAngle = 360 - animAngle;
				}
				
				int id = m_Animation.GetClipIdByName(m_CurrentAnim + "_" + animAngle.ToString("000"));

				if (id != -1)
				{
					m_Animation.Play(id, 0);
				}
				else
				{
					Debug.LogWarning("Anim : "+ m_CurrentAnim + "_" + animAngle.ToString("000") +" does not exist !!!");
				}

				m_CurrentAngle = newAngle;
				
				
				Vector3 scale = transform.localScale;
				if (dir.x > 0)
				{
					scale.x = -Mathf.Abs(scale.x);
				}
				else
				{
					scale.x = Mathf.Abs(scale.x);
				}
				transform.localScale = scale;
			}
		}
	}

	/// <summary>
	/// Snaps an angle to a multiple of 45 by counting the leading entries of m_MOAngles that are
	/// not greater than it, so the list is expected in ascending order. For example, with eight
	/// thresholds, passing three gives 135 and passing all eight wraps to 0.
	/// </summary>
	private int TranslateAngle(float realAngle)
	{
		int newAngle = 0;
		
		for (int i = 0 ; i < GameParameters.Params.m_MOAngles.Length ; ++i)
		{
			if (GameParameters.Params.m_MOAngles[i] > realAngle)
			{
				break;
			}
			else
			{
				++newAngle;
			}
		}
		newAngle = (newAngle % GameParameters.Params.m_MOAngles.Length) * 45;
		
		return newAngle;
	}
	
	/// <summary>
	/// Gives the clip number for an angle: headings above 180 fold back, e.g. 315 gives 45.
	/// </summary>
	private int GetAnimAngle(float angle)
	{
		int translateAngle = TranslateAngle(angle);
		
		if (translateAngle <= 180)
		{
			return translateAngle;
		}
		return 360 - translateAngle; 
	}
	
	/// <summary>
	/// Judged only by substrings of the current clip name.
	/// </summary>
	public bool IsSeated()
	{
		return m_CurrentAnim.Contains("Drinking") || m_CurrentAnim.Contains("Typing") || m_CurrentAnim.Contains("Typing-02") || m_CurrentAnim.Contains("Sit");
	}

	/// <summary>
	/// A hidden cup means it is being drunk from, so it is marked in use. Hiding an infected cup
	/// clears the infection and arms OnDrinkInCoffeeCup for the next animation frame event.
	/// </summary>
	private void ActivateCoffeCup(bool activation)
	{
		m_CoffeCup.SetActive(activation);
		
		CoffeeCupInteraction cup = m_CoffeCup.GetComponent<CoffeeCupInteraction>();
		if (cup != null)
		{
			cup.SetInUse(!activation);
			
			if (!activation && cup.IsInfected())
			{
				cup.SetInfected(false);

				m_Animation.animationEventDelegate = OnDrinkInCoffeeCup;

			}
		}
	}

	#region on events
	/// <summary>
	/// Drops to the idle clip for the current mode facing 0 and ends m_Moving; m_Path is not
	/// cleared.
	/// </summary>
	private void OnDialogActivated(NotificationCenter.Notification notif)
	{
		if (m_IsCrawling)
		{
			SetAnimation("Stand-03_000");
		}
		else if (m_IsHiddenInBox)
		{
			SetAnimation("Stand-04_000"); // No bro, that's not a typo
		}
		else
		{
			SetAnimation("Stand-01_000");
		}
		m_CurrentAngle = 0;
		m_Moving = false;
	}

	/// <summary>
	/// Handles the player's inventory use: the newspaper and the box toggle hiding, and donuts are
	/// put on the floor.
	/// </summary>
	private void OnInventoryItemClicked(NotificationCenter.Notification notif)
	{
		if (mName != "Perso")
			return;

		string itemName = (string)notif.data["itemName"];
		Hashtable data = new Hashtable();
		
		// Newspaper
		if (itemName == "Inv_Newspaper")
		{
			// Raising the newspaper hides the player and locks movement, interactions and the
			// inventory, passing Inv_Newspaper as the item to save. Lowering it plays
			// Journal-Out_000, and NewspapereOut unlocks at the end.
			if (m_HiddenMode == HiddenMode.None)
			{
				Stop();
				m_CanMove = false;
				
				SetAnimation("Stand-02_000");
				transform.localScale = Vector3.one;
				m_CurrentAngle = 0;

				GetComponent<Animation>().Play("Character_Pop");
				
				m_HiddenMode = HiddenMode.Newspaper;
				m_Path = null;
				
				NotificationCenter.DefaultCenter.PostNotification(this, "OnPlayerStopped");
				NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInteractions");
				
				List<string> itemsToSave = new List<string>();
				itemsToSave.Add("Inv_Newspaper");
				
				data.Add("itemsToSave", itemsToSave);
				NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInventory", data);

				SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_NEWSPAPER_ON);
			}
			else
			{
				SetAnimation("Journal-Out_000");
				m_Animation.animationCompleteDelegate = NewspapereOut;
				m_HiddenMode = HiddenMode.None;

				SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_NEWSPAPER_OFF);
			}
		}
		else if (itemName == "Inv_Donut" || itemName == "Inv_RadioactiveDonut" || itemName == "Inv_LaxativeDonut")
		{
			data.Add("itemName", itemName);
			NotificationCenter.DefaultCenter.PostNotification(this, "OnPlayerStopped");
			NotificationCenter.DefaultCenter.PostNotification(this, "OnRemoveItemFromInventory", data);

			PutDonutDown(itemName);
		}
		else if (itemName == "Inv_Box")
		{
			// Entering the box: Stop saves the pose, then m_Stopped is cleared so the player can
			// walk inside it.
			if (!m_IsHiddenInBox)
			{
				Stop();
				SetAnimation("Stand-04_000");
				transform.localScale = Vector3.one;
				m_CurrentAngle = 0;
				
				GetComponent<Animation>().Play("Character_Pop");
				
				m_HiddenMode = HiddenMode.Box;
				
				m_Path = null;
				m_IsHiddenInBox = true;
				
				m_Stopped = false;
				
				NotificationCenter.DefaultCenter.PostNotification(this, "OnPlayerStopped");
				NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInteractions");
				
				List<string> itemsToSave = new List<string>();
				itemsToSave.Add("Inv_Box");
				
				data.Add("itemsToSave", itemsToSave);
				NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInventory", data);

				SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_BOX_IN);
			}
			else
			{
				Stop();
				SetAnimation("Stand-01_000");
				transform.localScale = Vector3.one;
				m_CurrentAngle = 0;
				
				GetComponent<Animation>().Play("Character_Pop");
				
				m_HiddenMode = HiddenMode.None;
				
				m_Path = null;
				m_IsHiddenInBox = false;
				
				m_Stopped = false;
				
				NotificationCenter.DefaultCenter.PostNotification(this, "OnPlayerStopped");
				NotificationCenter.DefaultCenter.PostNotification(this, "OnEnableInteractions");
				NotificationCenter.DefaultCenter.PostNotification(this, "OnEnableInventory");

				SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_BOX_OUT);
			}
		}
	}
	
	/// <summary>
	/// Called when Journal-Out ends; it frees the player and re-enables interactions and the
	/// inventory.
	/// </summary>
	public void NewspapereOut(tk2dAnimatedSprite sprite, int clipId)
	{
		SetAnimation("Stand-01_000");
		transform.localScale = Vector3.one;
		
		m_Moving = false;
		m_Stopped = false;
		m_CanMove = true;
		
		NotificationCenter.DefaultCenter.PostNotification(this, "OnEnableInteractions");
		NotificationCenter.DefaultCenter.PostNotification(this, "OnEnableInventory");
	}
	
	/// <summary>
	/// Locks the player while the Pose_000 clip plays. OnDonutOnFloor then posts OnAddDonut with
	/// the donut type stored here.
	/// </summary>
	private void PutDonutDown(string donutType)
	{
		m_Moving = false;
		m_CanMove = false;
		
		m_Path = null;
		
		m_DonutType = donutType;
		
		SetAnimation("Pose_000");
		transform.localScale = Vector3.one;
		
		m_Animation.animationCompleteDelegate = OnDonutOnFloor;
		
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInteractions");
		
		Hashtable data = new Hashtable();
		
		List<string> itemsToSave = new List<string>();
		itemsToSave.Add(donutType);
		
		data.Add("itemsToSave", itemsToSave);
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInventory", data);

		SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_PUT_DONUT);
	}
	
	private void OnDonutOnFloor(tk2dAnimatedSprite sprite, int clipId)
	{
		m_CanMove = true;
		
		SetAnimation("Stand-01_000");
		transform.localScale = Vector3.one;

		Vector3 position = transform.position;
		// The donut is placed 5 units below the character's position.
		position.y = position.y - 5.0f;

		Hashtable data = new Hashtable();

		data.Add("position", position);
		data.Add("donutType", m_DonutType);

		NotificationCenter.DefaultCenter.PostNotification(this, "OnAddDonut", data);
		
		NotificationCenter.DefaultCenter.PostNotification(this, "OnEnableInteractions");
		NotificationCenter.DefaultCenter.PostNotification(this, "OnEnableInventory");
	}
	
	/// <summary>
	/// The flag is set after Move so that arrival in Update runs the donut action; the other MoveTo
	/// methods work the same way.
	/// </summary>
	public void MoveToDonut(GridPath path)
	{
		m_Stopped = false;
		Move(path);
		m_GoingToDonut = true;
	}
	
	public void MoveToToilet(GridPath path)
	{
		m_Stopped = false;
		Move(path);
		m_GoingToToilet = true;
	}
	
	public void MoveToBox(GridPath path)
	{
		m_Stopped = false;
		Move(path);
		m_GoingToBox = true;
	}
	
	public void MoveToUnloadZone(GridPath path)
	{
		m_Stopped = false;
		Move(path);
		m_GoingToUnloadZone = true;
	}

	public void MoveToElectricalPanel(GridPath path)
	{
		m_Stopped = false;
		Move(path);
		m_GoingToElectricalPanel = true;
	}
	
	public void SetOnConveyorBelt(bool onConveyorBelt)
	{
		m_OnConveyorBelt = onConveyorBelt;
	}
	
	private void OnFinishEatDonut(tk2dAnimatedSprite sprite, int clipId)
	{
		m_Stopped = false;
		m_Animation.animationCompleteDelegate = null;
		
		SendMessage("OnDonutEated", SendMessageOptions.RequireReceiver);
	}
	
	private void OnFinishLoadBox(tk2dAnimatedSprite sprite, int clipId)
	{
		m_Animation.animationCompleteDelegate = null;
		
		NotificationCenter.DefaultCenter.PostNotification(this, "OnBoxLoaded");
	}
	
	private void OnFinishUnLoadBox(tk2dAnimatedSprite sprite, int clipId)
	{
		m_Animation.animationCompleteDelegate = null;
		

		NotificationCenter.DefaultCenter.PostNotification(this, "OnBoxUnLoaded");
	}
	
	/// <summary>
	/// Leaves any hiding by posting the same inventory click the player would make, which this
	/// object receives as an observer.
	/// </summary>
	public void OnGameOver()
	{
		m_DisableBecauseCameraIsMoving = false;
		
		if (m_IsHiddenInBox)
		{
			Hashtable data = new Hashtable();
			data.Add("itemName", "Inv_Box");
			NotificationCenter.DefaultCenter.PostNotification(this, "OnInventoryItemClicked", data);
		}
		else if (m_HiddenMode == HiddenMode.Newspaper)
		{
			Hashtable data = new Hashtable();
			data.Add("itemName", "Inv_Newspaper");
			NotificationCenter.DefaultCenter.PostNotification(this, "OnInventoryItemClicked", data);
		}
	}
	
	private void OnCameraStartMove()
	{
	}
	
	private void OnEndCutscene()
	{
	}
	
	
	/// <summary>
	/// Ends any walk or input movement when an interaction starts and posts OnPlayerStopped.
	/// </summary>
	private void OnInteractionTriggered()
	{
		m_Moving = false;
		if (!m_IsCrawling)
		{
			SetAnimation("Stand-01_000");
			m_CurrentAngle = 0;
		}
		else
		{
			SetAnimation("Stand-03_000");
			m_CurrentAngle = 0;
		}
		
		m_Path = null;
		
		NotificationCenter.DefaultCenter.PostNotification(this, "OnPlayerStopped");
	}

	/// <summary>
	/// Runs on the first animation frame event after arming, then disarms itself.
	/// </summary>
	private void OnDrinkInCoffeeCup(tk2dAnimatedSprite sprite, tk2dSpriteAnimationClip clip, tk2dSpriteAnimationFrame frame, int frameNum)
	{
		NotificationCenter.DefaultCenter.PostNotification(this, "OnInfectedByLaxative");

		m_Animation.animationEventDelegate = null;
	}

	private void OnStartCutscene()
	{
		m_Moving = false;
		SetAnimation("Stand-01_000");
		m_CurrentAngle = 0;

		m_Path = null;
		
		NotificationCenter.DefaultCenter.PostNotification(this, "OnPlayerStopped");
	}
	
	/// <summary>
	/// Only a character typing at the broken computer itself is surprised.
	/// </summary>
	private void OnBrokenComputerUsed(NotificationCenter.Notification notif)
	{
		ComputerPNJInteraction issueComputer= (ComputerPNJInteraction) notif.data["computer"];

		if(m_CurrentAnim != null)
		{
			if(m_CurrentAnim.Contains("Typing") && issueComputer == m_Computer)
			{
				SetSurprised();
			}
		}
	}
	
	private void OnGoToCoffeeMachine(NotificationCenter.Notification notif)
	{
		// These coffee notifications reach every character, and each reacts only to those it sent.
		if (notif.sender.gameObject == gameObject)
		{		
			m_CoffeeIcon.Activate();
			
			SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_PNJ_SURPRISED);
		}
	}
	
	private void OnArriveAtCoffeeMachine(NotificationCenter.Notification notif)
	{
		if (notif.sender.gameObject == gameObject)
		{
			m_CoffeeIcon.DeActivate();
		}
	}
	
	/// <summary>
	/// Security and maintenance agents, cyborgs and the listed named objects ignore darkness;
	/// everyone else is surprised.
	/// </summary>
	private void OnActivateDarkness()
	{
		SecurityAgent sec = GetComponent<SecurityAgent>();
		MaintenanceAgent maint = GetComponent<MaintenanceAgent>();
		CyborgScientist cyb = GetComponent<CyborgScientist>();
		
		if (sec != null || maint != null || cyb != null || mName.Contains("Cursor") || mName.Contains ("Empty") || mName.Contains("1_Load") 
			|| mName.Contains("2_Load") || mName.Contains("3_Load"))
			return;
		SetSurprised();
	}
	
	/// <summary>
	/// Undoes SetSurprised for the same set of characters, restoring the saved pose and the typing
	/// screen.
	/// </summary>
	private void OnDeActivateDarkness()
	{
		SecurityAgent sec = GetComponent<SecurityAgent>();
		MaintenanceAgent maint = GetComponent<MaintenanceAgent>();
		CyborgScientist cyb = GetComponent<CyborgScientist>();
		
		if (sec != null || maint != null || cyb != null || mName.Contains("Cursor") || mName.Contains ("Empty") || mName.Contains("1_Load") 
			|| mName.Contains("2_Load") || mName.Contains("3_Load"))
			return;
		m_Stopped = false;
		
		m_IsSurprised = false;
		m_SurprisedIcon.DeActivate();
		
		m_CurrentAngle = m_AngleBeforeStop;
		SetAnimation(m_AnimBeforeStop);
		transform.localScale = m_ScaleBeforeStop;
		
		if (m_Computer != null && m_CurrentAnim.Contains("Typing"))
		{
			m_Computer.ActivateScreen(true);
		}
	}
	#endregion

	#region cutscene
	/// <summary>
	/// Walks to a world point for a cutscene. On arrival, Update posts OnCutsceneEvent with
	/// onFinished as the event. The point, divided by 32 on each axis, is appended after the grid
	/// path so the walk ends on it.
	/// </summary>
	public void CutsceneMoveCharacter(Vector3 position, string onFinished)
	{
		m_Cutscene = true;
		m_CutsceneTarget = position;
		m_CutsceneEvent = onFinished;
		
		Vector2 start = m_Grid.WorldToGrid(transform.position);
		Vector2 target = m_Grid.WorldToGrid(m_CutsceneTarget);
		
		GridPath path = m_Grid.ComputePathFinding(start, target);
		path.Add(new Vector2(m_CutsceneTarget.x/32, m_CutsceneTarget.y/32));

		path.Optimize(m_Grid);
		
		Move(path);
	}
	#endregion

	#region DynamicSave
	/// <summary>
	/// Registers with DynamicSave and records the start position, scale, floor, clip and height.
	/// Both resets read scale and clip from this record.
	/// </summary>
	public void SaveInitialState()
	{
		m_DynamicSave.AddStateObject(this);
		
		m_InitialState = new State();
		
		m_InitialState.m_Position = transform.position;
		m_InitialState.m_Scale = transform.localScale;
		
		m_InitialState.m_Floor = m_CurrentFloor;
		
		if (m_Animation != null)
		{
			m_InitialState.m_ClipId = m_Animation.clipId;
		}
		
		m_InitialState.m_Height = m_Item.m_GroundHeight;
	}

	/// <summary>
	/// Saves a checkpoint of position, floor and height only; for the player the given position is
	/// used instead of the transform.
	/// </summary>
	public void SaveState(Vector3 playerPos, Vector3 cameraPos)
	{
		if (m_PreviousState == null)
		{
			m_PreviousState = new State();
		}
		
		if (mName == "Perso")
		{
			m_PreviousState.m_Position = playerPos;
		}
		else
		{
			m_PreviousState.m_Position = transform.position;
		}
		
		m_PreviousState.m_Floor = m_CurrentFloor;
		
		m_PreviousState.m_Height = m_Item.m_GroundHeight;
	}
	
	/// <summary>
	/// Returns the character to its recorded start and clears every movement, hiding, action and
	/// reaction flag. Characters with a NavPath keep their current position.
	/// </summary>
	public void ResetToInitialState()
	{
		NavPath path = GetComponent<NavPath>();
		if (path == null)
		{
			transform.position = m_InitialState.m_Position;
		}

		transform.localScale = m_InitialState.m_Scale;
		
		if (mName == "Perso")
		{
			if (m_CurrentFloor != m_InitialState.m_Floor)
			{
				// The target floor is activated before ChangeFloor and the old one deactivated
				// afterwards, so the grid lookup finds an active floor.
				Floor oldFloor = m_CurrentFloor;
				// The floor may have been hidden since (the pipes, once gone down); its grid is
				// found only once it is shown.
				m_InitialState.m_Floor.gameObject.SetActive(true);
				ChangeFloor(m_InitialState.m_Floor);
				oldFloor.gameObject.SetActive(false);
			}
			// The player is reparented under the floor's PlayerLayer child.
			Transform playerLayer = m_CurrentFloor.transform.Find("PlayerLayer");
			transform.parent = playerLayer;
		}
		
		// Activate the coffee cup
		if (m_CoffeCup != null)
		{
			ActivateCoffeCup(true);
		}

		if (m_Animation != null)
		{
			m_Animation.clipId = m_InitialState.m_ClipId;
			
			// The angle is derived again from the restored clip, as in Start.
			string[] split = m_Animation.anim.clips[m_Animation.clipId].name.Split('_');
			m_CurrentAnim = split[0];
			m_CurrentAngle = int.Parse( split[1] );
			if (transform.localScale.x == -1)
			{
				m_CurrentAngle = 360 - m_CurrentAngle;
			}
			m_Animation.Play();
			if (m_Animation.Paused)
			{
				m_Animation.Resume();
			}
		}
		
		m_Item.ChangeHeight(m_InitialState.m_Height);
		
		m_Moving = false;
		m_Stopped = false;
		m_CanMove = true;
		
		m_Path = null;
		m_Step = 1;

		GetComponent<Renderer>().enabled = true;

		m_HiddenMode = HiddenMode.None;
		m_IsHiddenInBox = false;
		m_IsCrawling = false;

		m_GoingToDonut = false;
		m_GoingToToilet = false;
		m_GoingToBox = false;
		m_GoingToUnloadZone = false;
		m_GoingToElectricalPanel = false;

		m_IsSurprised = false;
		m_SurprisedIcon.DeActivate();
		m_CoffeeIcon.DeActivate();
		
		m_Cutscene = false;

		m_ProjectileHitTimer = -1.0f;
		m_VerificationTimer = -1.0f;

		m_OnConveyorBelt = false;
	}
	
	/// <summary>
	/// Returns to the last checkpoint, which SaveState has to have recorded. The player takes the
	/// checkpoint position. Others without a NavPath go back to the start, those with one go to the
	/// checkpoint, and dizzy ones stay where they are and keep walking. Scale and clip always come
	/// from the initial state.
	/// </summary>
	public void ResetToPreviousState()
	{
		KnockOut ko = GetComponent<KnockOut>();
		SecurityAgent agent = GetComponent<SecurityAgent>();
		
		if (mName == "Perso")
		{
			transform.position = m_PreviousState.m_Position;
		}
		else
		{
			NavPath path = GetComponent<NavPath>();
			if (path == null && (ko == null || !ko.IsDizzy()) && (agent == null || !agent.IsDizzy()))
			{
				transform.position = m_InitialState.m_Position;
			}
			else if ((ko == null || !ko.IsDizzy()) && (agent == null || !agent.IsDizzy()))
			{
				transform.position = m_PreviousState.m_Position;
			}
		}

		transform.localScale = m_InitialState.m_Scale;
		
		if (mName == "Perso")
		{
			if (m_CurrentFloor != m_PreviousState.m_Floor)
			{
				Floor oldFloor = m_CurrentFloor;
				// The floor may have been hidden since (the pipes, once gone down); its grid is
				// found only once it is shown.
				m_PreviousState.m_Floor.gameObject.SetActive(true);
				ChangeFloor(m_PreviousState.m_Floor);
				oldFloor.gameObject.SetActive(false);
			}
			Transform playerLayer = m_CurrentFloor.transform.Find("PlayerLayer");
			transform.parent = playerLayer;
		}
		
		// Activate the coffee cup
		if (m_CoffeCup != null)
		{
			ActivateCoffeCup(true);
		}

		if (m_Animation != null)
		{
			m_Animation.clipId = m_InitialState.m_ClipId;
			
			string[] split = m_Animation.anim.clips[m_Animation.clipId].name.Split('_');
			m_CurrentAnim = split[0];
			m_CurrentAngle = int.Parse( split[1] );
			if (transform.localScale.x == -1)
			{
				m_CurrentAngle = 360 - m_CurrentAngle;
			}
			m_Animation.Play();
			if (m_Animation.Paused)
			{
				m_Animation.Resume();
			}
		}
		
		if (m_PreviousState != null)
		{
			m_Item.ChangeHeight(m_PreviousState.m_Height);
		}
		
		// A dizzy character keeps its walk; all others stop and drop their path.
		if ((ko == null || !ko.IsDizzy()) && (agent == null || !agent.IsDizzy()))
		{
			m_Moving = false;
			m_Path = null;
		}
		m_Stopped = false;
		m_CanMove = true;
		
		m_Step = 1;

		GetComponent<Renderer>().enabled = true;

		m_HiddenMode = HiddenMode.None;
		m_IsHiddenInBox = false;
		m_IsCrawling = false;

		m_GoingToDonut = false;
		m_GoingToToilet = false;
		m_GoingToBox = false;
		m_GoingToUnloadZone = false;
		m_GoingToElectricalPanel = false;

		m_IsSurprised = false;
		m_SurprisedIcon.DeActivate();
		m_CoffeeIcon.DeActivate();
		
		m_Cutscene = false;

		m_ProjectileHitTimer = -1.0f;
		m_VerificationTimer = -1.0f;

		m_OnConveyorBelt = false;
	}
	#endregion

	#region internal class
	/// <summary>
	/// Plain snapshot used for both the initial state and the checkpoint.
	/// </summary>
	private class State
	{
		// Position
		public Vector3 m_Position;

		// Scale
		public Vector3 m_Scale;
		
		// Current Floor
		public Floor m_Floor;
		
		// Clip
		public int m_ClipId;
		
		// Height
		public float m_Height;
	}
	#endregion
}
