/*
 * Drag camera that moves the view opposite to the pointer displacement when free and not paused,
 * or jumps straight to a locked target, then runs the base shake, zone collision and rounding
 * steps. Its Awake disables the component and skips base initialisation, and Start is empty, so
 * references and input registration are not set up here.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Camera/GameCameraTablet")]
public class GameCameraTablet : GameCameraBase {

    private Vector2 m_SubPixelMovement;
	private bool m_GamePaused = false;

    public override void Awake()
    {
        enabled = false;
    }
	
    public override void Start()
    {
		
    }
	
	public override bool ProcessInput()
	{
        Vector2 movement = Vector2.zero;
		bool followPlayer = false;
		
        if (!m_GameManager.IsInCutscene() && !m_IsLocked)
        {
			if(!m_GamePaused)
			{
				// The view moves by the negated displacement so content follows the pointer, with
				// no speed or time scaling.
				movement = -InputWrapper.Wrapper.GetMouseDisplacement();
					
				if(movement.sqrMagnitude != 0)
				{
					followPlayer = true;
					Debug.Log("Movement !");
				}
			}
        }
        else if (m_IsLocked && m_LockedTarget != null)
        {
            Vector3 lockedTargetPos = m_LockedTarget.position;
            lockedTargetPos.x -= m_ScaledResolution.x / 2;
            lockedTargetPos.y -= m_ScaledResolution.y / 2;
			
            // The whole offset is applied in one call, with no dead zone or easing, so the target
            // is reached in a single frame unless zone collision stops it.
            movement = (Vector2)(lockedTargetPos - transform.position);
        }

        movement += Shake();

		if(m_CurrentZone != null)
        {
            movement = ProcessZoneCollision(movement);
        }

        transform.position += new Vector3(movement.x, movement.y, 0);
		RoundPosition(movement);
		
		UpdateBackground();
		
		if(m_CurrentZone != null)
            CheckInsideZone();
			
        // False when a drag moved the camera in this call, true otherwise.
        return !followPlayer;
    }
	
	private void OnPauseGame()
	{
		m_GamePaused = true;
	}
	
	private void OnUnPauseGame()
	{
		m_GamePaused = false;
	}

	public override void OnCameraLock(NotificationCenter.Notification notif)
	{
		base.OnCameraLock(notif);
	}

	public override void OnPlayerInPipe(NotificationCenter.Notification notif)
	{
		base.OnPlayerInPipe(notif);
	}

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
}
