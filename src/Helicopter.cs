/*
 * A colored enemy that flies its generator's waypoint path until the player comes within
 * m_RadiusDetection. It then waits m_SuspiciousTime and chases the player along grid path-finding.
 * It starts a game over on coming within m_RadiusDeath. HelicopterGenerator drives its lifecycle
 * through Init, Hide and Kill. When a ForceShield kills it, OnDyingCompleted tells the generator
 * and asks the shield to drop its item. Every distance check uses the ground position, which is
 * the transform's y minus m_Height. Update gives priority to the game over countdown, then being
 * killed, then waiting, patrolling or chasing.
 */
using UnityEngine;
using System.Collections;

public class Helicopter : MonoBehaviour {

    public float m_RadiusDetection = 100;
    public float m_RadiusDeath = 32;
    public float m_Height = 0;
    public float m_Speed = 100;
    public float m_SuspiciousTime = 0.5f;
    public float m_RefreshRate = 0.5f;
    public HelicopterGenerator.HelicopterColor m_Color;
    public tk2dSprite m_ColorSprite;
    public tk2dAnimatedSprite m_DyingAnim;
    public tk2dAnimatedSprite m_FXExplo;
    public GameObject m_Helix;
    public GameObject m_Eye;
    public GameObject m_Cone;
    public MovingObject m_Player;

    /// <summary>
    /// -1 means no suspicion is pending. Zero or more is the time spent waiting before the chase
    /// begins.
    /// </summary>
    private float m_SuspiciousTimer = -1;
    /// <summary>
    /// -1 means inactive. Zero or more counts toward the delay before the game over screen is
    /// requested.
    /// </summary>
    private float m_GameOverTimer = -1;
    private bool m_IsChasingPlayer = false;
    private GridPath m_ChasingPath = null;
    private bool m_IsKilled = false;
    private float m_RefreshTimer = 0;
    /// <summary>
    /// Index of the next target point, in either the generator's m_Path or m_ChasingPath.
    /// </summary>
    private int m_Step = 0;
    private Vector3 m_PreviousPosition = Vector3.zero;
    private bool m_Arrived = false;
    private HelicopterGenerator m_Generator = null;
    private ForceShield m_ForceShieldKiller = null;
    private IconAlarm m_GameOverIcon;
    private IconAlarm m_SuspiciousIcon;
    private Item m_Item;
    private TimeManager m_TimeManager;
    private GameManager m_GameManager;
    private IconLoader m_IconLoader;
    private ZCorrectorManager m_ZCorrectorManager;
    Board m_Board;
    Floor m_Floor;
    tk2dTileMap m_Tilemap;

    // Use this for initialization
    void Start () {
        // The same guarded block appears in Init and Hide so the icons exist whichever of these
        // runs first. The null check keeps them from being created twice.
        if (m_IconLoader == null) {
            m_IconLoader = FindObjectOfType(typeof(IconLoader)) as IconLoader;
            m_SuspiciousIcon = m_IconLoader.InstantiateIcon("Pop_Callout").GetComponent<IconAlarm>();
            m_SuspiciousIcon.Initialize(gameObject, new Vector2(0, 100));
            m_GameOverIcon = m_IconLoader.InstantiateIcon("Pop_GameOver").GetComponent<IconAlarm>();
            m_GameOverIcon.Initialize(gameObject, new Vector2(0, 100));
        }
        m_TimeManager = FindObjectOfType(typeof(TimeManager)) as TimeManager;
        m_ZCorrectorManager = FindObjectOfType(typeof(ZCorrectorManager)) as ZCorrectorManager;
        m_GameManager = FindObjectOfType(typeof(GameManager)) as GameManager;
        // Relies on a fixed hierarchy: the Floor is the grandparent and the Board the
        // great-grandparent.
        m_Board = transform.parent.parent.parent.GetComponent<Board>();
        m_Floor = transform.parent.parent.GetComponent<Floor>();
        m_Tilemap = transform.parent.parent.GetComponentInChildren<tk2dTileMap>();
        ComputeDepth();
	}

    void Update() {
        // The countdown uses Time.deltaTime rather than TimeManager. Setting it back to -1 posts
        // OnDisplayScreen once. Returning freezes all movement and skips CheckGameOver while the
        // countdown runs.
        if(!m_GameManager.IsGameOverDisplayed() && m_GameOverTimer >= 0) {
            m_GameOverTimer += Time.deltaTime;
            if(m_GameOverTimer >= GameParameters.Params.m_VCDelayBeforeGameOver) {
                Hashtable ht = new Hashtable();
                ht.Add("screenID", GUIManager.GUIType.GameOverGUI);
                NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", ht);
                m_GameOverTimer = -1;
            }
            return;
        } else if(m_GameManager.IsGameOverDisplayed()) {
            return;
        }
	    if(m_IsKilled) {
            return;
        }
        m_PreviousPosition = transform.position;
        // While the suspicion timer runs, the helicopter stays in place.
        if(m_SuspiciousTimer >= 0) {
            m_SuspiciousTimer += m_TimeManager.GetDeltaTime();
            if(m_SuspiciousTimer >= m_SuspiciousTime) {
                m_SuspiciousTimer = -1;
                m_SuspiciousIcon.DeActivate();
                m_IsChasingPlayer = true;
                // Starting the refresh timer at m_RefreshRate makes the first FollowPlayer call
                // compute a path at once.
                m_RefreshTimer = m_RefreshRate;
            }
        } else if(!m_IsChasingPlayer) {
            FollowDefaultPath();
            CheckPlayerInDetectionRadius();
        } else {
            FollowPlayer();
        }
        m_ZCorrectorManager.ComputeHelicopterZCorrection(this);
        m_Cone.transform.localPosition = new Vector3(transform.position.x, transform.position.y, 0);
        // Checked in every moving state, so contact ends the game even while patrolling.
        CheckGameOver();
    }

    public Floor GetFloor() {
        return m_Floor;
    }

    public float GetWidthExtent() {
        return 39;
    }

    public void Init(HelicopterGenerator generator) {
        m_Generator = generator;
        gameObject.SetActive(true);
        m_Eye.SetActive(false);
        m_Cone.SetActive(true);
        // Spawns at the first waypoint, raised by m_Height, and targets m_Path[1] next. Setting
        // m_PreviousPosition to the spawn point keeps ForceShield from seeing the jump from the
        // old position as a crossing.
        Vector3 pos = generator.m_Path[0].position;
        pos.y += m_Height;
        transform.position = pos;
        m_PreviousPosition = pos;
        m_Step = 1;
        m_IsChasingPlayer = false;
        m_IsKilled = false;
        m_SuspiciousTimer = -1;
        m_Arrived = false;
        m_ColorSprite.gameObject.SetActive(true);
        m_Helix.SetActive(true);
        m_DyingAnim.gameObject.SetActive(false);
        m_FXExplo.gameObject.SetActive(false);
        if (m_IconLoader == null) {
            m_IconLoader = FindObjectOfType(typeof(IconLoader)) as IconLoader;
            m_SuspiciousIcon = m_IconLoader.InstantiateIcon("Pop_Callout").GetComponent<IconAlarm>();
            m_SuspiciousIcon.Initialize(gameObject, new Vector2(0, 100));
            m_GameOverIcon = m_IconLoader.InstantiateIcon("Pop_GameOver").GetComponent<IconAlarm>();
            m_GameOverIcon.Initialize(gameObject, new Vector2(0, 100));
        }
        m_SuspiciousIcon.DeActivate();
        m_GameOverIcon.DeActivate();
    }

    public void Hide() {
        gameObject.SetActive(false);
        m_Cone.SetActive(false);
        m_IsChasingPlayer = false;
        m_IsKilled = false;
        m_Arrived = false;
        if (m_IconLoader == null) {
            m_IconLoader = FindObjectOfType(typeof(IconLoader)) as IconLoader;
            m_SuspiciousIcon = m_IconLoader.InstantiateIcon("Pop_Callout").GetComponent<IconAlarm>();
            m_SuspiciousIcon.Initialize(gameObject, new Vector2(0, 100));
            m_GameOverIcon = m_IconLoader.InstantiateIcon("Pop_GameOver").GetComponent<IconAlarm>();
            m_GameOverIcon.Initialize(gameObject, new Vector2(0, 100));
        }
        m_SuspiciousIcon.DeActivate();
        m_GameOverIcon.DeActivate();
    }

    /// <summary>
    /// killer may be null, as with OnBossWin, in which case nothing is dropped when the dying
    /// animation ends.
    /// </summary>
    public void Kill(ForceShield killer) {
        m_ForceShieldKiller = killer;
        m_IsKilled = true;
        m_Cone.SetActive(false);
        m_Eye.SetActive(false);
        m_ColorSprite.gameObject.SetActive(false);
        m_Helix.SetActive(false);
        m_DyingAnim.gameObject.SetActive(true);
        m_FXExplo.gameObject.SetActive(true);
        m_DyingAnim.Play();
        m_DyingAnim.animationCompleteDelegate = OnDyingCompleted;
        m_FXExplo.Play();
        // Cancels a game over countdown that has already started.
        m_GameOverTimer = -1;

        SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_BOSS4_HELICOPTER_EXPLODE);
    }

    public Vector3 GetPreviousPosition() {
        return m_PreviousPosition;
    }

    public bool IsKilled() {
        return m_IsKilled;
    }

    private void CheckPlayerInDetectionRadius() {
        Vector3 pos = transform.position;
        pos.y -= m_Height;
        // Uses squared distances, which avoids a square root. With m_RadiusDetection 100 the
        // threshold is 10000, so a player offset by (60,80) gives 3600+6400=10000 and is detected.
        float distSqr = (((Vector2)pos) - ((Vector2)m_Player.transform.position)).sqrMagnitude;
        if (distSqr <= m_RadiusDetection*m_RadiusDetection) {            
            m_SuspiciousIcon.Activate();
            m_SuspiciousTimer = 0;
            m_Eye.SetActive(true);

            SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_BOSS4_HELICOPTER_SUSPICIOUS);
        }
    }

    private void FollowDefaultPath() {
        if(m_Arrived) {
            return;
        }
	    Vector3 myPos = transform.position;
        myPos.y -= m_Height;
        Vector2 objective = (Vector2)m_Generator.m_Path[m_Step].position;
        Vector2 direction = objective - new Vector2(myPos.x, myPos.y);
        Vector2 move = new Vector2(0, 0);
        float dist = direction.magnitude;
        // Movement is capped at the generator's m_HelicopterSpeed times the smoothed delta. For
        // example, speed 100 and delta 0.02 allow 2 units. At 1.5 units away the helicopter lands
        // exactly on the waypoint and m_Step advances.
        float maxVelocity = m_Generator.m_HelicopterSpeed * m_TimeManager.GetSmoothDeltaTime();
        if (dist > maxVelocity) {
            move = direction.normalized * maxVelocity;
        } else {
            if (dist != 0) {
                move = direction.normalized*dist;
            }
            m_Step = m_Step + 1;
            // Reaching the last waypoint notifies the generator once. After that, m_Arrived stops
            // further path movement.
            if(m_Step == m_Generator.m_Path.Length) {
                m_Generator.CurrentHelicopterArrived();
                m_Arrived = true;
            }
        }        
        transform.position = transform.position + new Vector3(move.x, move.y, 0);
        ComputeDepth();
    }

    private void FollowPlayer() {
        m_RefreshTimer += m_TimeManager.GetDeltaTime();
        Vector3 myPos = transform.position;
        myPos.y -= m_Height;
        Vector3 objectivePos = m_Player.transform.position;
        // Every m_RefreshRate seconds the path is rebuilt between the free grid crosses nearest to
        // the helicopter and to the player.
        if(m_RefreshTimer >= m_RefreshRate) {
            m_RefreshTimer = 0;
            Vector2 playerPos;
            m_Player.GetGrid().SelectNearestFreeCross(objectivePos, out playerPos);
            Vector2 startPos;
            m_Player.GetGrid().SelectNearestFreeCross(myPos, out startPos);
            m_ChasingPath = m_Player.GetGrid().ComputePathFinding(startPos, playerPos);
            if(m_ChasingPath != null) {
                // The player's exact position, divided by 32, is appended so the chase ends on the
                // player rather than on a grid cross.
                m_ChasingPath.Add(new Vector2(m_Player.transform.position.x / 32f, m_Player.transform.position.y / 32f));
                m_ChasingPath.Optimize(m_Player.GetGrid());
            }
            // Point 0 is the start cross near the helicopter, so movement aims at point 1.
            m_Step = 1;
        }
        // With no path found, the helicopter holds still until the next refresh.
        if(m_ChasingPath != null) {
            Vector2 objective = m_ChasingPath.GetNextPoint(m_Step);
            Vector2 direction = objective - new Vector2(myPos.x, myPos.y);
            Vector2 move = new Vector2(0, 0);
            float dist = direction.magnitude;
            float maxVelocity = m_Generator.m_HelicopterSpeed * m_TimeManager.GetSmoothDeltaTime();
            if (dist > maxVelocity) {
                move = direction.normalized * maxVelocity;
            } else {
                if (dist != 0) {
                    move = direction.normalized*dist;
                }
                m_Step = m_Step + 1;
            }
            transform.position = transform.position + new Vector3(move.x, move.y, 0);
            ComputeDepth();
        }
    }

    private void CheckGameOver() {
        if(m_GameManager.m_GodMode) {
            return;
        }
        Vector3 pos = transform.position;
        pos.y -= m_Height;
        float distSqr = (((Vector2)pos) - ((Vector2)m_Player.transform.position)).sqrMagnitude;
        // Setting m_GameOverTimer to 0 starts the countdown in Update. Because Update then returns
        // early, this block does not fire again on later frames.
        if(distSqr <= m_RadiusDeath*m_RadiusDeath) {
            m_GameOverTimer = 0;
            m_Player.Stop();
            m_Player.DisableMovingAbility();
            m_SuspiciousIcon.DeActivate();
            m_GameOverIcon.Activate();
            SoundHelper.PlayJingle(this, SoundType.FXSoundType.FX_IG_PNJ_GAMEOVER);
            SendMessage("OnPlayerDetected", SendMessageOptions.DontRequireReceiver);
            NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInteractions");
            Hashtable ht = new Hashtable();          
            NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInventory", ht);
            ht.Add("PNJ", m_Player.gameObject);
            NotificationCenter.DefaultCenter.PostNotification(this, "OnGameOver", ht);
            NotificationCenter.DefaultCenter.PostNotification(this, "OnPauseGame");
        }
    }

    private void ComputeDepth() {
        if(m_Board != null) {
            float boardDepth = m_Board.transform.position.y;
            float floorDepth = transform.parent.position.z;
            float floorHeight = (m_Tilemap.transform.position.y / 32f + m_Tilemap.height);
            // Depth grows with height above the board, in units of 32. Example: floorDepth 10,
            // tilemap y 0 and height 20 give floorHeight 20. A helicopter at y 320 over a board at
            // y 0 gives 10, so newZ = 10-(20-10) = 0. With an unrotated transform, world z ends at
            // newZ.
            float newZ = floorDepth - (floorHeight - (transform.position.y - boardDepth) / 32f);
            transform.position = new Vector3(transform.position.x, transform.position.y, 0);
            transform.Translate(new Vector3(0, 0, newZ));
        }
    }

    private void OnDyingCompleted(tk2dAnimatedSprite sprite, int clipId) {
        m_Generator.CurrentHelicopterExploded();
        // A null killer, as after OnBossWin, skips the drop.
        if(m_ForceShieldKiller != null) {
            m_ForceShieldKiller.Drop(transform.position);
        }
    }
}
