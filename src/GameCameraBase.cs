/*
 * Moves a 2D tk2d camera whose transform position is the bottom-left corner of its view, so most
 * code turns a centre point into a position by subtracting half of m_ScaledResolution. Subclasses
 * compute a movement each call to ProcessInput, then pass it through Shake, ProcessZoneCollision,
 * the position update, RoundPosition, UpdateBackground and CheckInsideZone, in that order.
 * Notification handlers change shared state: a counted lock on a target, zone collision on or off,
 * shake timers, and a cutscene destination that Update steps toward. Start must resolve its
 * references before SaveInitialState and Register use them, and the reset methods restore a
 * snapshot and clear lock, cutscene and shake state.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/Camera/GameCameraBase")]
public abstract class GameCameraBase : MonoBehaviour, IInputListener, IStateObject {
	/// <summary>
	/// Zone tracked against the view centre; while it is null the movement steps skip zone
	/// collision and zone switching.
	/// </summary>
	public CameraZone m_CurrentZone;
	/// <summary>
	/// Units per second for the cutscene glide in Update; subclasses choose between it and
	/// m_SpeedLocked as a movement multiplier.
	/// </summary>
	public float m_Speed = 700f;
	public float m_SpeedLocked = 100f;
	
	protected Transform m_LockedTarget;
	protected bool m_IsLocked = false;
    protected bool m_ProcessZoneCollision = true;
	/// <summary>
	/// View size in world units, each axis rounded to a whole number; recomputed on every zoom
	/// change and used to convert between the view centre and the bottom-left corner.
	/// </summary>
	protected Vector2 m_ScaledResolution;
	public CameraZoneGroup m_ZoneGroup;

	public DynamicSave m_DynamicSave;
	public TimeManager m_TimeManager;
    public InputScheduler m_InputScheduler;
	public GameManager m_GameManager;
	public GameObject m_Player;
	public Parallax m_Background;

	public float m_ShakeForce = 3f;
    /// <summary>
    /// Length in seconds of the current shake, set per event by OnBombExploded and OnBookHit.
    /// </summary>
    private float m_ShakeTime = 0.5f;
    private int m_ShakeFrame = 0;
	/// <summary>
	/// Seconds elapsed in the current shake, or -1 while no shake is running.
	/// </summary>
	private float m_ShakeTimer = -1f;
	private Vector2 m_ShakeVector = Vector2.zero;
	
	protected bool m_Cutscene = false;
	private Vector3 m_CutsceneTarget;
	private string m_CutsceneEvent;

    private State m_InitialState;
    private State m_PreviousState;

    /// <summary>
    /// Lock calls not yet matched by Unlock; the camera stays locked while this is above zero.
    /// </summary>
    private int m_LockCount = 0;


	public virtual void Awake()
	{		
		tk2dCamera camera = GetComponent<tk2dCamera>();

		if(Screen.height < 600)
			camera.zoomScale = 1;
		else if(Screen.height <= 1024) // HD Ready
			camera.zoomScale = 2;
		else if(Screen.height <= 1536) //FULL HD
			camera.zoomScale = 3;
		else camera.zoomScale = 4;
		
		camera.zoomScale = 1.521826f;
		// The matrix is refreshed before ScaledResolution is read, so the size matches the zoom
		// just set.
		camera.UpdateCameraMatrix();
		m_ScaledResolution = camera.ScaledResolution;
		m_ScaledResolution.x = Mathf.RoundToInt(m_ScaledResolution.x);
		m_ScaledResolution.y = Mathf.RoundToInt(m_ScaledResolution.y);

		// Treats the starting position as the view centre and shifts it to the bottom-left corner,
		// which every later calculation assumes.
		Vector3 pos = transform.position;
		pos.x -= m_ScaledResolution.x / 2;
		pos.y -= m_ScaledResolution.y / 2;
		transform.position = pos;

		// Runs after the corner shift so the parallax origin is the same corner position that
		// later UpdateBackground calls report.
		InitializeBackground();

        m_LockCount = 0;
	}
	
	public virtual void Start()
	{
		// Without an assigned zone group, takes the one under the floor that the object named
		// "Perso" stands on; that object must exist and have a MovingObject component.
		if(m_ZoneGroup == null)
		{
			GameObject perso = GameObject.Find("Perso");
			Floor perso_floor = perso.GetComponent<MovingObject>().m_CurrentFloor;
			
			m_ZoneGroup = perso_floor.GetComponentInChildren<CameraZoneGroup>();
			
			Debug.Log(" START ! "); 
		}

        // Subscribes to the notification names handled by the methods of the same names below.
        NotificationCenter.DefaultCenter.AddObserver(this, "OnCameraLock");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnCameraUnlock");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnPlayerInPipe");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnPlayerOutPipe");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnGameOver");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnBombExploded");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnBookHit");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnDarknessActivated");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnDarknessDeActivated");
		
		// Missing references are looked up in the scene; SaveInitialState and Register below
		// dereference m_DynamicSave and m_InputScheduler, so these lookups must come first.
		if(m_TimeManager == null)
		{
			m_TimeManager = (TimeManager)FindObjectOfType(typeof(TimeManager));
		}

        if (m_InputScheduler == null)
        {
            m_InputScheduler = (InputScheduler)FindObjectOfType(typeof(InputScheduler));
        }

        if (m_Player == null)
        {
            m_Player = GameObject.Find("Perso");
        }

		if(m_DynamicSave == null)
		{
			m_DynamicSave = (DynamicSave)FindObjectOfType(typeof(DynamicSave));
		}

		if(m_GameManager == null)
		{
			m_GameManager = (GameManager)FindObjectOfType(typeof(GameManager));
		}

        SaveInitialState();

        Register();
	}
	
	private void checkCameraInZone()
	{
        Debug.Log("Is in zone ? : " + m_CurrentZone);

		Vector2 movement = Vector2.zero;
			
		if(m_CurrentZone != null)
        {
            movement = ProcessZoneCollision(movement);
        }
		
		transform.position += new Vector3(movement.x, movement.y, 0);
		RoundPosition(movement);

		UpdateBackground();
		
		if(m_CurrentZone != null)
        {
            CheckInsideZone();
        }
	}

    public virtual void Update()
    {
        // Debug zoom: each press adds 0.2 to zoomScale until the result would reach 3, then wraps
        // to 1; from 2.92 the next press gives 1 because 3.12 is not below 3.
        if ((MPInputManager.IsUsed("CamUnlock", 1) && MPInputManager.IsStarting("Validate", 1)) || MPInputWrapper.GetKeyDown(KeyCode.M))
        {
            tk2dCamera camera = GetComponent<tk2dCamera>();
            float zoom = camera.zoomScale;
            // Moves the position from the corner to the view centre using the old size, so the
            // zoom pivots on the centre.
            transform.position += (Vector3)(m_ScaledResolution / 2);
            zoom = (zoom + 0.2f < 3f) ? zoom + 0.2f : 1f;
            camera.zoomScale = zoom;
            camera.UpdateCameraMatrix();

            m_ScaledResolution = camera.ScaledResolution;
            m_ScaledResolution.x = Mathf.RoundToInt(m_ScaledResolution.x);
            m_ScaledResolution.y = Mathf.RoundToInt(m_ScaledResolution.y);

            Vector3 pos = transform.position;
            // The previous half-size was added back before the zoom, so subtracting half of the
            // new one keeps the view centre where it was.
            pos.x -= m_ScaledResolution.x / 2;
            pos.y -= m_ScaledResolution.y / 2;
            transform.position = pos;

            Debug.LogError("ZOOM SCALE =" + camera.zoomScale);
        }

        // Glides toward the cutscene destination only while no lock is active.
        if (m_Cutscene && !m_IsLocked)
        {
            Vector3 diff = m_CutsceneTarget - transform.position;
            float distSqr = diff.sqrMagnitude;

            // Step length for this frame; at 700 units per second and 0.016 s it is 11.2 units.
            float dist = m_Speed * m_TimeManager.GetSmoothDeltaTime();

            Vector3 finalPos;
			// Squared lengths are compared to avoid a square root; a full step is taken while the
			// destination is farther than one step.
			if(distSqr > dist * dist)
			{
                finalPos = diff.normalized * dist;
                transform.position += finalPos;
			}
			else
			{
                // The last step lands exactly on the destination, ends the glide and posts
                // OnCutsceneEvent with the name given to CutsceneMoveCamera.
                finalPos = diff;
				transform.position += finalPos;
				m_Cutscene = false;

                Hashtable hash = new Hashtable();
				hash.Add("event", m_CutsceneEvent);

				NotificationCenter.DefaultCenter.PostNotification(this, "OnCutsceneEvent", hash);
			}

            // finalPos gives RoundPosition the direction of this frame's move.
            RoundPosition(finalPos);
			UpdateBackground();
        }
    }
	
	public int GetPriority()
	{
		return 1;
	}
	
	public void Register()
	{
		m_InputScheduler.RegisterListener(this);
	}
	
	/// <summary>
	/// Each call replaces the target with the newest one and adds to the count, so nested locks
	/// follow the latest target until the count returns to zero.
	/// </summary>
	public void Lock(Transform target)
	{
		m_LockedTarget = target;
		m_IsLocked = true;

        ++m_LockCount;

        Debug.Log("Lock caméra : " + m_LockCount);
	}
	
	public virtual bool ProcessInput()
	{
		return true;
	}

	public void Unlock()
	{
        // An Unlock without a matching Lock leaves the count at zero.
        if (m_LockCount > 0)
            --m_LockCount;
        // Target and flag are cleared only when the last outstanding lock is released; two Locks
        // then one Unlock leave the camera locked with a count of 1.
        if (m_LockCount == 0)
        {
            m_LockedTarget = null;
            m_IsLocked = false;
        }

        Debug.Log("UnLock caméra : " + m_LockCount);
	}

    public Vector2 GetScaledResolution()
    {
        return m_ScaledResolution;
    }

	/// <summary>
	/// Snaps x and y to whole units, then adds one unit on each axis where the movement was
	/// negative; x = 10.4 ends at 11 when moving left and at 10 when moving right. z is unchanged.
	/// </summary>
	protected void RoundPosition(Vector3 movement)
	{		
		Vector3 position = transform.position;
		position.x = Mathf.Round(position.x);
		position.y = Mathf.Round(position.y);

		if(movement.x < 0)
			++position.x;

		if(movement.y < 0)
			++position.y;

		transform.position = position;
	}

    /// <summary>
    /// Slides the view rectangle against the zone group: the four corners (bottom-left, top-left,
    /// top-right, bottom-right) are tested from where they are to where the movement would take
    /// them, and each non-zero response is added to the movement. The corners keep their start
    /// positions; only the movement changes between tries, and at most five corrections are
    /// applied.
    /// </summary>
    protected Vector2 ProcessZoneCollision(Vector2 movement)
    {
        // Turned off while the player travels through a pipe; a zero movement has nothing to
        // resolve.
        if (!m_ProcessZoneCollision)
        {
            return movement;
        }

        if (movement.sqrMagnitude == 0)
        {
            return movement;
        }

        Vector2 constraint = Vector2.zero;
        bool didMove = false;
        int rebound = 0;

        Vector2 p1 = (Vector2)transform.position;
        Vector2 p2 = (Vector2)transform.position + new Vector2(0, m_ScaledResolution.y);
        Vector2 p3 = (Vector2)transform.position + m_ScaledResolution;
        Vector2 p4 = (Vector2)transform.position + new Vector2(m_ScaledResolution.x, 0);

        do
        {
            Vector2 p1_ = p1 + movement;
            Vector2 p2_ = p2 + movement;
            Vector2 p3_ = p3 + movement;
            Vector2 p4_ = p4 + movement;

            constraint = m_ZoneGroup.GetCollisionResponse(p1, p1_, p2, p2_, p3, p3_, p4, p4_);

            if (constraint == Vector2.zero)
            {
                didMove = false;
            }
            else
            {
                didMove = true;
                movement += constraint;
                ++rebound;
            }

        } while (didMove && rebound < 5);

        return movement;
    }

    /// <summary>
    /// Frames a target: nothing happens if its renderer bounds are already fully visible; otherwise
    /// the view is centred on it, pushed back inside the zones, and if the target is still cut off,
    /// moved again by ReTargetCamera.
    /// </summary>
    protected void TeleportCamera(GameObject target)
    {
        Debug.Log("Teleport Camera");

        if (TargetInside(target))
        {
            return;
        }

        // Corner position that would centre the view on the target.
        int iter = 0;
        Vector3 camPos = target.transform.position;
        camPos.x -= m_ScaledResolution.x / 2;
        camPos.y -= m_ScaledResolution.y / 2;

        Vector2 pos1 = (Vector2)camPos;
        Vector2 pos2 = (Vector2)camPos + new Vector2(0, m_ScaledResolution.y);
        Vector2 pos3 = (Vector2)camPos + m_ScaledResolution;
        Vector2 pos4 = (Vector2)camPos + new Vector2(m_ScaledResolution.x, 0);

        Vector2 constraint;
        Vector2 accumulator = Vector2.zero;

        // Each pass keeps, per axis, the corner correction with the largest magnitude, sign
        // included; corrections of (5,0), (0,-3), (-8,0) and (0,0) give (-8,-3). All corners move
        // by it and it is summed.
        do
        {
            constraint = Vector2.zero;
            Vector2 candidate = m_ZoneGroup.GetCorrectionVector(pos1);

            if (Mathf.Abs(candidate.x) > Mathf.Abs(constraint.x))
            {
                constraint.x = candidate.x;
            }

            if (Mathf.Abs(candidate.y) > Mathf.Abs(constraint.y))
            {
                constraint.y = candidate.y;
            }

            candidate = m_ZoneGroup.GetCorrectionVector(pos2);

            if (Mathf.Abs(candidate.x) > Mathf.Abs(constraint.x))
            {
                constraint.x = candidate.x;
            }

            if (Mathf.Abs(candidate.y) > Mathf.Abs(constraint.y))
            {
                constraint.y = candidate.y;
            }

            candidate = m_ZoneGroup.GetCorrectionVector(pos3);

            if (Mathf.Abs(candidate.x) > Mathf.Abs(constraint.x))
            {
                constraint.x = candidate.x;
            }

            if (Mathf.Abs(candidate.y) > Mathf.Abs(constraint.y))
            {
                constraint.y = candidate.y;
            }

            candidate = m_ZoneGroup.GetCorrectionVector(pos4);

            if (Mathf.Abs(candidate.x) > Mathf.Abs(constraint.x))
            {
                constraint.x = candidate.x;
            }

            if (Mathf.Abs(candidate.y) > Mathf.Abs(constraint.y))
            {
                constraint.y = candidate.y;
            }

            accumulator += constraint;

            pos1 += constraint;
            pos2 += constraint;
            pos3 += constraint;
            pos4 += constraint;

            ++iter;

        } while (constraint.sqrMagnitude > 0.1f && iter <= 3);

        // Only x and y come from the computed position; z keeps the camera's depth.
        Vector3 finalPos = transform.position;
        finalPos.x = camPos.x + accumulator.x;
        finalPos.y = camPos.y + accumulator.y;
        transform.position = finalPos;

        if (!TargetInside(target))
        {
            ReTargetCamera(target);
        }
    }

	/// <summary>
	/// Works on the view centre; when it leaves the current zone, the first other unlocked zone
	/// under the same parent that contains it becomes current, and if none does the current zone is
	/// kept.
	/// </summary>
	protected void CheckInsideZone()
	{
		// Check if inside current zone
		Vector2 center = (Vector2)transform.position + m_ScaledResolution / 2;
		if(!m_CurrentZone.IsInside(center))
		{					
			CameraZone[] zones = m_CurrentZone.transform.parent.GetComponentsInChildren<CameraZone>();

			foreach(CameraZone zone in zones)
			{
				if(zone != m_CurrentZone && zone.m_Unlocked)
				{
					if(zone.IsInside(center))
					{
						m_CurrentZone = zone;
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns this frame's shake displacement: on even frames a random direction from 0 to 358
	/// degrees scaled by m_ShakeForce, on odd frames the negation of the last, so each pair of
	/// frames moves out and back; force 3 might give (3,0) then (-3,0). The shake stops when the
	/// timer reaches m_ShakeTime.
	/// </summary>
	protected Vector2 Shake()
	{
		if(m_ShakeTimer == -1f)
			return Vector2.zero;
		
		if(m_ShakeFrame % 2 == 0)
		{
			int angle = UnityEngine.Random.Range(0, 359);
			Quaternion rotation = Quaternion.AngleAxis(angle, Vector3.forward);
			
			m_ShakeVector = (rotation * Vector2.right) * m_ShakeForce;
		}
		else
			m_ShakeVector = -m_ShakeVector;
		
		
		++m_ShakeFrame;
		
		m_ShakeTimer += m_TimeManager.GetDeltaTime();
		if(m_ShakeTimer >= m_ShakeTime)
		{
			m_ShakeTimer = -1f;
			m_ShakeFrame = 0;
		}
		
		return m_ShakeVector;
	}

	protected void InitializeBackground()
	{
		if(m_Background != null)
		{
			m_Background.SetOriginalCameraPosition(transform.position);
		}
	}

	protected void UpdateBackground()
	{
		if (m_Background != null)
		{
			m_Background.UpdateParallax(transform.position);
		}
	}

    /// <summary>
    /// True only when the target's whole renderer bounds lie inside the view rectangle; the target
    /// must have a Renderer.
    /// </summary>
    private bool TargetInside(GameObject target)
    {
        Vector3 min = target.GetComponent<Renderer>().bounds.min;
        Vector3 max = target.GetComponent<Renderer>().bounds.max;

        if (min.x < transform.position.x)
        {
            return false;
        }

        if (min.y < transform.position.y)
        {
            return false;
        }

        if (max.x > transform.position.x + m_ScaledResolution.x)
        {
            return false;
        }

        if (max.y > transform.position.y + m_ScaledResolution.y)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Picks the view corner nearest the target's pivot, with ties kept by the lower-numbered
    /// corner, and moves the view so that corner lies one unit beyond the matching corner of the
    /// target's bounds, leaving the target just inside the edge.
    /// </summary>
    private void ReTargetCamera(GameObject target)
    {
        Debug.Log("ReTargetCamera " + target);

        Vector2 targetPos = (Vector2)target.transform.position;
        Vector2 corner1 = (Vector2)transform.position;
        Vector2 corner2 = (Vector2)transform.position + new Vector2(0, m_ScaledResolution.y);
        Vector2 corner3 = (Vector2)transform.position + m_ScaledResolution;
        Vector2 corner4 = (Vector2)transform.position + new Vector2(m_ScaledResolution.x, 0);

        int bestChoice = 1;
        float bestDist = (corner1 - targetPos).sqrMagnitude;

        float dist = (corner2 - targetPos).sqrMagnitude;
        if (dist < bestDist)
        {
            bestDist = dist;
            bestChoice = 2;
        }

        dist = (corner3 - targetPos).sqrMagnitude;
        if (dist < bestDist)
        {
            bestDist = dist;
            bestChoice = 3;
        }

        dist = (corner4 - targetPos).sqrMagnitude;
        if (dist < bestDist)
        {
            bestDist = dist;
            bestChoice = 4;
        }

        Vector3 newPos = Vector3.zero;
        switch (bestChoice)
        {
            // Corner 1 is bottom-left and goes to bounds.min minus one unit on each axis; cases 2
            // to 4 do the same for top-left, top-right and bottom-right, subtracting the view size
            // to get back to the bottom-left position.
            case 1: newPos = target.GetComponent<Renderer>().bounds.min + new Vector3(-1, -1, 0); break;
            case 2:
                    newPos.x = target.GetComponent<Renderer>().bounds.min.x - 1;
                    newPos.y = target.GetComponent<Renderer>().bounds.max.y + 1 - m_ScaledResolution.y;
                    break;
            case 3: newPos = target.GetComponent<Renderer>().bounds.max + new Vector3(1 - m_ScaledResolution.x, 1 - m_ScaledResolution.y, 0); break;
            case 4: 
                    newPos.x = target.GetComponent<Renderer>().bounds.max.x + 1 - m_ScaledResolution.x;
                    newPos.y = target.GetComponent<Renderer>().bounds.min.y - 1; 
                    break;
        }


        // The switch sets only x and y, so the camera depth is copied back.
        newPos.z = transform.position.z;

        transform.position = newPos;
    }

    public virtual void OnCameraLock(NotificationCenter.Notification notif)
	{
		Transform playerTransform = (Transform)notif.data["playerTransform"];
		Lock(playerTransform);
	}

	private void OnCameraUnlock()
	{		
		Unlock();
	}

	/// <summary>
	/// Locks onto the player, takes the zone group of the player's current floor and turns off zone
	/// collision until OnPlayerOutPipe.
	/// </summary>
	public virtual void OnPlayerInPipe(NotificationCenter.Notification notif)
	{
		Transform playerTransform = (Transform)notif.data["playerTransform"];
		Lock(playerTransform);

        Floor floor = playerTransform.GetComponent<MovingObject>().m_CurrentFloor;
		m_ZoneGroup = floor.GetComponentInChildren<CameraZoneGroup>();

        m_ProcessZoneCollision = false;
	}

	private void OnPlayerOutPipe()
	{
        // Relies on m_LockedTarget still holding the transform locked by OnPlayerInPipe; this
        // handler restores collision but does not release that lock.
        Floor floor = m_LockedTarget.GetComponent<MovingObject>().m_CurrentFloor;
		m_ZoneGroup = floor.GetComponentInChildren<CameraZoneGroup>();

        m_ProcessZoneCollision = true;
	}

    public virtual void OnGameOver(NotificationCenter.Notification notif)
    {
        // Only a notification that carries a "PNJ" entry moves the camera.
        if(notif.data["PNJ"] == null)
        {
            return;
        }

        GameObject target = (GameObject)notif.data["PNJ"];

        TeleportCamera(target);
    }

	private void OnBombExploded()
	{
		// Restarting the frame count makes the next Shake call pick a fresh direction.
		m_ShakeTimer = 0f;
		m_ShakeTime = 0.5f;
		m_ShakeFrame = 0;
	}

    private void OnBookHit()
    {
        m_ShakeTimer = 0f;
        m_ShakeTime = 0.25f;
        m_ShakeFrame = 0;
    }

    public virtual void OnDarknessActivated(NotificationCenter.Notification notif)
    {
        Transform playerTransform = (Transform)notif.data["playerTransform"];
        Lock(playerTransform);
    }

    private void OnDarknessDeActivated()
    {
        Unlock();
    }

	/// <summary>
	/// Starts a glide to a world point that becomes the view centre; Update moves the camera and
	/// posts OnCutsceneEvent with onFinished on arrival.
	/// </summary>
	public void CutsceneMoveCamera(Vector3 position, string onFinished)
	{
		Hashtable hash = new Hashtable();
		hash.Add("event", string.Empty);
		
		NotificationCenter.DefaultCenter.PostNotification(this, "OnCameraStartMove", hash);
		
		m_Cutscene = true;
		m_CutsceneTarget = position;
		// Converts the requested centre to the bottom-left corner the camera position stands for.
		m_CutsceneTarget.x -= m_ScaledResolution.x / 2;
		m_CutsceneTarget.y -= m_ScaledResolution.y / 2;
		m_CutsceneTarget.z = transform.position.z;
		m_CutsceneEvent = onFinished;
	}
	
	/// <summary>
	/// Sets the cutscene flag and locks; the glide in Update is skipped while locked.
	/// </summary>
	public void CutsceneLockCamera(Transform target)
	{
        m_Cutscene = true;
		Lock(target);
	}
	
	public void CutsceneUnlockCamera()
	{
        m_Cutscene = false;
		Unlock();
	}	

    /// <summary>
    /// Snapshot of position, zone and lock flag used by the reset methods.
    /// </summary>
    private class State
    {
        public Vector3 m_Position;
        public CameraZone m_Zone;
        public bool m_IsLocked;
    }

	/// <summary>
	/// Registers the camera with the save system and records its state; Start calls it after
	/// m_DynamicSave is resolved.
	/// </summary>
	public void SaveInitialState()
	{
		m_DynamicSave.AddStateObject(this);

        m_InitialState = new State();

        m_InitialState.m_Position = transform.position;
        m_InitialState.m_Zone = m_CurrentZone;
        m_InitialState.m_IsLocked = m_IsLocked;
	}

	/// <summary>
	/// Reuses a single snapshot, overwriting it with cameraPos and the current zone and lock flag.
	/// </summary>
	public void SaveState(Vector3 playerPos, Vector3 cameraPos)
	{
        if (m_PreviousState == null)
        {
            m_PreviousState = new State();
        }

        Vector3 newPos = cameraPos;

        Debug.Log("SaveState to pos " + newPos);

        m_PreviousState.m_Position = newPos;
        m_PreviousState.m_Zone = m_CurrentZone;
        m_PreviousState.m_IsLocked = m_IsLocked;
	}

	/// <summary>
	/// Restores the recorded position and zone, shows every layer (cullingMask -1), clears lock
	/// count, target, cutscene and shake, and turns zone collision back on.
	/// </summary>
	public void ResetToInitialState()
	{
        Debug.Log("ResetToInitialState " + m_InitialState.m_Position);

        transform.position = m_InitialState.m_Position;
        m_CurrentZone = m_InitialState.m_Zone;

        m_IsLocked = false;

        GetComponent<Camera>().cullingMask = -1;

        m_LockedTarget = null;
        m_ProcessZoneCollision = true;
        m_Cutscene = false;

        m_ShakeTimer = -1f;
        m_ShakeFrame = 0;
        m_LockCount = 0;
	}

	/// <summary>
	/// Same steps from the SaveState snapshot; SaveState must have run at least once or
	/// m_PreviousState is null.
	/// </summary>
	public void ResetToPreviousState()
	{        
        Debug.Log("ResetToPreviousState " + m_PreviousState.m_Position);

        transform.position = m_PreviousState.m_Position;
        m_CurrentZone = m_PreviousState.m_Zone;

        m_IsLocked = false;

        GetComponent<Camera>().cullingMask = -1;

        m_LockedTarget = null;
        m_ProcessZoneCollision = true;
        m_Cutscene = false;

        m_ShakeTimer = -1f;
        m_ShakeFrame = 0;
        m_LockCount = 0;
	}
}
