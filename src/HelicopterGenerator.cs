/*
 * Runs the cyclic spawning of colored helicopters. A generator with m_EndGenerator set spawns
 * helicopters, and one without only plays open and close animations. The spawner opens once
 * m_RobotRepairedCount reaches m_PiecesBeforeStart. When opening completes it inits the current
 * helicopter, posts OnAddHelicopter and closes. When the helicopter reaches the path end, the end
 * generator opens and posts OnEndGeneratorOpen. The spawner then closes it and hides the
 * helicopter. The end generator's close posts OnEndGeneratorClose, and the spawner removes the
 * helicopter, moves to the next color and reopens. An explosion swaps to the next color directly.
 * OnBossWin kills the current helicopter and stops the cycle.
 */
using UnityEngine;
using System.Collections;

public class HelicopterGenerator : MonoBehaviour, IStateObject {

    /// <summary>
    /// Values double as indices into m_Helicopters, so slot i is expected to hold the helicopter of
    /// color i.
    /// </summary>
    public enum HelicopterColor {
        HELICO_GREEN = 0,
        HELICO_RED = 1,
        HELICO_YELLOW = 2
    }    

    public HelicopterColor m_StartColor;
    /// <summary>
    /// Compared for equality with an int count. With 2, opening happens on the second
    /// OnNewRobotRepaired; with 0, Start opens at once.
    /// </summary>
    public float m_PiecesBeforeStart = 0;
    public float m_HelicopterSpeed = 100;
    public Transform[] m_Path = new Transform[3];
    public Helicopter[] m_Helicopters = new Helicopter[3];
    public tk2dAnimatedSprite m_OpenAnim;
    public tk2dAnimatedSprite m_CloseAnim;
    public HelicopterGenerator m_EndGenerator;

    int m_HelicopterIndex = 0;
    int m_RobotRepairedCount = 0;
    bool m_BossWin = false;
    DynamicSave m_DynamicSave;

    // Use this for initialization
    void Start () {
        // notify only if target has a helicopter generator (target = 2nd phase)
        if(m_EndGenerator != null) {
            for(int i = 0; i < 3; ++i) {
                m_Helicopters[i].Hide();
            }
            m_HelicopterIndex = (int)m_StartColor;
            if(m_PiecesBeforeStart == m_RobotRepairedCount) {
                Open();
            }
            NotificationCenter.DefaultCenter.AddObserver(this, "OnNewRobotRepaired");
            NotificationCenter.DefaultCenter.AddObserver(this, "OnBossWin");
            NotificationCenter.DefaultCenter.AddObserver(this, "OnGameResetToInitialState");
            NotificationCenter.DefaultCenter.AddObserver(this, "OnGameResetToPreviousState");
            NotificationCenter.DefaultCenter.AddObserver(this, "OnEndGeneratorOpen");
            NotificationCenter.DefaultCenter.AddObserver(this, "OnEndGeneratorClose");
        }
        m_CloseAnim.gameObject.SetActive(false);
        m_DynamicSave = FindObjectOfType(typeof(DynamicSave)) as DynamicSave;
        SaveInitialState();
    }
	
	// Update is called once per frame
	void Update () {
	}

    public void Open() {
        m_CloseAnim.gameObject.SetActive(false);
        m_OpenAnim.gameObject.SetActive(true);
        m_OpenAnim.Play();
        m_OpenAnim.animationCompleteDelegate = OnOpenCompleted;
    }

    public void Close() {
        m_CloseAnim.gameObject.SetActive(true);
        m_OpenAnim.gameObject.SetActive(false);
        m_CloseAnim.Play();
        m_CloseAnim.animationCompleteDelegate = OnCloseCompleted;
    }

    public void CurrentHelicopterArrived() {
        // only finish helicopter generator will notify itself
        if(m_EndGenerator != null) {
            m_EndGenerator.Open();
        }
    }

    public void CurrentHelicopterExploded() {
        // Hides the exploded helicopter even after a boss win, but only spawns the next one
        // otherwise.
        m_Helicopters[m_HelicopterIndex].Hide();
        if(m_BossWin) {
            return;
        }
        Hashtable ht = new Hashtable();
        ht.Add("helicopter", m_Helicopters[m_HelicopterIndex]);
        NotificationCenter.DefaultCenter.PostNotification(this, "OnRemoveHelicopter", ht);
        // Cycles through the three colors, for example 2 wraps to 0.
        m_HelicopterIndex = (m_HelicopterIndex + 1) % 3;
        m_Helicopters[m_HelicopterIndex].Init(this);
        ht["helicopter"] = m_Helicopters[m_HelicopterIndex];
        NotificationCenter.DefaultCenter.PostNotification(this, "OnAddHelicopter", ht);
    }

    void OnNewRobotRepaired() {        
        m_RobotRepairedCount++;
        if(m_EndGenerator != null && m_PiecesBeforeStart == m_RobotRepairedCount) {
            Open();
        }
    }

    void OnBossWin() {
        // Passing null as killer means no drop is made after this explosion.
        m_Helicopters[m_HelicopterIndex].Kill(null);
        m_BossWin = true;
    }

    void OnGameResetToInitialState() {
        if(m_EndGenerator != null && m_PiecesBeforeStart == m_RobotRepairedCount) {
            Open();
        }
    }

    void OnGameResetToPreviousState() {
        if(m_EndGenerator != null && m_PiecesBeforeStart == m_RobotRepairedCount) {
            Open();
        }
    }

    private void OnOpenCompleted(tk2dAnimatedSprite sprite, int clipId) {
        if(m_BossWin) {
            return;
        }
        // The end generator only reports its opening. The spawner releases the current helicopter,
        // then closes.
        if(m_EndGenerator == null) {
            NotificationCenter.DefaultCenter.PostNotification(this, "OnEndGeneratorOpen");
        } else {
            m_Helicopters[m_HelicopterIndex].Init(this);
            Hashtable ht = new Hashtable();
            ht.Add("helicopter", m_Helicopters[m_HelicopterIndex]);
            NotificationCenter.DefaultCenter.PostNotification(this, "OnAddHelicopter", ht);
            SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_BOSS4_HELICOPTER_APPEAR);
            Close();
        }
    }

    private void OnCloseCompleted(tk2dAnimatedSprite sprite, int clipId) {
        if(m_EndGenerator == null) {
            NotificationCenter.DefaultCenter.PostNotification(this, "OnEndGeneratorClose");
        }
    }

    private void OnEndGeneratorOpen(NotificationCenter.Notification notif) {
        HelicopterGenerator origin = notif.sender.GetComponent<HelicopterGenerator>();
        // Filters by sender so each spawner reacts only to its own end generator.
        if(origin == m_EndGenerator) {
            origin.Close();
            m_Helicopters[m_HelicopterIndex].Hide();
            SoundHelper.PlayFXSound(m_EndGenerator, SoundType.FXSoundType.FX_IG_BOSS4_HELICOPTER_DISAPPEAR);
        }
    }

    private void OnEndGeneratorClose(NotificationCenter.Notification notif) {
        if(m_BossWin) {
            return;
        }
        HelicopterGenerator origin = notif.sender.GetComponent<HelicopterGenerator>();
        if(origin == m_EndGenerator) {
            Hashtable ht = new Hashtable();
            ht.Add("helicopter", m_Helicopters[m_HelicopterIndex]);
            NotificationCenter.DefaultCenter.PostNotification(this, "OnRemoveHelicopter", ht);
            // Advances to the next color before reopening, so the next helicopter spawned differs
            // from the one that arrived.
            m_HelicopterIndex = (m_HelicopterIndex + 1) % 3;
            Open();
        }
    }

    #region IStateObject implementation

    public void SaveInitialState() {
        m_DynamicSave.AddStateObject(this);
    }

    public void SaveState(Vector3 playerPos, Vector3 cameraPos) {
    }

    /// <summary>
    /// Hides helicopters and rewinds the color, but does not reopen. OnGameResetToInitialState
    /// reopens when the repaired count already matches m_PiecesBeforeStart.
    /// </summary>
    public void ResetToInitialState() {
        m_RobotRepairedCount = 0;
        m_BossWin = false;
        if(m_EndGenerator != null) {
            for(int i = 0; i < 3; ++i) {
                m_Helicopters[i].Hide();
            }
        }
        m_HelicopterIndex = (int)m_StartColor;
        m_CloseAnim.gameObject.SetActive(false);
        m_OpenAnim.gameObject.SetActive(true);
        m_OpenAnim.Play();
        m_OpenAnim.Stop();
    }

    public void ResetToPreviousState() {
        m_RobotRepairedCount = 0;
        m_BossWin = false;
        if(m_EndGenerator != null) {
            for(int i = 0; i < 3; ++i) {
                m_Helicopters[i].Hide();
            }
        }
        m_HelicopterIndex = (int)m_StartColor;
        m_CloseAnim.gameObject.SetActive(false);
        m_OpenAnim.gameObject.SetActive(true);
        m_OpenAnim.Play();
        m_OpenAnim.Stop();
    }

    #endregion
}
