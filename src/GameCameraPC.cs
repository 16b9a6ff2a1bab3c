/*
 * Desktop camera that follows the player with a dead zone and easing, adds a look-ahead offset
 * from camera buttons or a right-button mouse drag, and otherwise follows a locked target, feeding
 * the result through the base class's shake, zone collision and rounding steps. It removes any
 * GameCameraTablet on the same object so only this controller runs.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Camera/GameCameraPC")]
public class GameCameraPC : GameCameraBase {

    private Vector2 m_SubPixelMovement;

    private bool mCenterOnPlayer;

    public override void Awake()
    {
        enabled = true;
        base.Awake();

        GameCameraTablet gameCam = GetComponent<GameCameraTablet>();
        if(gameCam != null)
        {
            Destroy(gameCam);
        }
    }

    public override void Start()
    {
        base.Start();

        mCenterOnPlayer = false;

        // Free following starts 0.05 s after Start; until then ProcessInput moves the camera only
        // by shake.
        Invoke("startFollowingPlayer", 0.05f);
    }

    private void startFollowingPlayer()
    {
        mCenterOnPlayer = true;
    }
	
	public override bool ProcessInput()
	{
        Vector2 movement = Vector2.zero;
        float speed = m_Speed;

        if (!m_GameManager.IsInCutscene() && !m_IsLocked && mCenterOnPlayer)
        {
            speed = m_SpeedLocked;

            Vector3 playerPos = m_Player.transform.position;
            playerPos.x -= m_ScaledResolution.x / 2;
            playerPos.y -= m_ScaledResolution.y / 2;

            movement = (Vector2)(playerPos - transform.position);

            // Dead zone: offsets under 5 units (squared 25) are ignored, larger ones are cut to
            // 10% before the speed and time scaling, so an offset of 100 at speed 100 and 0.02 s
            // moves 20 units.
            if (movement.sqrMagnitude < 25)
            {
                movement = Vector2.zero;
            }
            else
            {
                movement *= 0.1f;
            }

            tk2dCamera camera = GetComponent<tk2dCamera>();

            // Half the view size in world units, used to scale and limit the look-ahead.
            Vector3 boundsWorld = GetComponent<Camera>().ViewportToWorldPoint(new Vector3(1, 1, 0)) - GetComponent<Camera>().ViewportToWorldPoint(new Vector3(0, 0, 0));
            boundsWorld /= 2;

            Vector2 cameraMovement = new Vector2(InputWrapper.Wrapper.GetCameraRightButtonValue() - InputWrapper.Wrapper.GetCameraLeftButtonValue(), InputWrapper.Wrapper.GetCameraUpButtonValue() - InputWrapper.Wrapper.GetCameraDownButtonValue());

            if(InputWrapper.Wrapper.GetMouseRightPress())
            {
                cameraMovement = InputWrapper.Wrapper.GetMouseCameraDisplacement();
            }

            cameraMovement.x *= boundsWorld.x;
            cameraMovement.y *= boundsWorld.y;

            // Keeps the look-ahead 20 units short of half the view on x and downward on y, while
            // upward it may reach the full half height; with a half width of 320, x stays within
            // -300 to 300.
            cameraMovement.x = Mathf.Clamp(cameraMovement.x, -boundsWorld.x + 20, boundsWorld.x - 20);
            cameraMovement.y = Mathf.Clamp(cameraMovement.y, -boundsWorld.y + 20, boundsWorld.y);

            movement += cameraMovement * 0.1f;
        }
        else if (m_IsLocked && m_LockedTarget != null)
        {
            speed = m_SpeedLocked;

            Vector3 lockedTargetPos = m_LockedTarget.position;
            lockedTargetPos.x -= m_ScaledResolution.x / 2;
            lockedTargetPos.y -= m_ScaledResolution.y / 2;

            movement = (Vector2)(lockedTargetPos - transform.position);

            if (movement.sqrMagnitude < 25)
            {
                movement = Vector2.zero;
            }
            else
            {
                movement *= 0.1f;
            }
        }

        movement = movement * speed * m_TimeManager.GetSmoothDeltaTime();

        // Shake is added after the time scaling because it is already a displacement.
        movement += Shake();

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
		
        return true;
	}

    /// <summary>
    /// Editor outline of the view rectangle, drawn from the bottom-left corner.
    /// </summary>
    private void OnDrawGizmos()
    {
        tk2dCamera camera = GetComponent<tk2dCamera>();

        float w = camera.ScaledResolution.x;
        float h = camera.ScaledResolution.y;

        Gizmos.color = Color.white;
	
		Gizmos.DrawLine(transform.position, transform.position + Vector3.right * w);
		Gizmos.DrawLine(transform.position, transform.position + Vector3.up * h);
		
		Gizmos.DrawLine(transform.position + Vector3.right * w, transform.position + Vector3.right * w + Vector3.up * h);
		Gizmos.DrawLine(transform.position + Vector3.up * h, transform.position + Vector3.right * w + Vector3.up * h);

    }

    public override void OnDarknessActivated(NotificationCenter.Notification notif)
    {
        base.OnDarknessActivated(notif);
    }
}
