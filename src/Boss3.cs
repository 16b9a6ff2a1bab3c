/*
 * Drives the third boss's animations and its hit and death state. Boss3Manager calls UseShovel
 * when the middle oven opens, which plays the four-part action animation and activates the Trash.
 * When the trash bomb explodes, the OnBombExploded notification raises the hit count, plays the
 * hit animation and, on the final hit, starts the death cutscene. Smoke notifications toggle a
 * flag that the manager reads to suspend detection. The object registers with DynamicSave, and
 * both reset methods restore the stand pose and hide every other animation.
 */
using UnityEngine;

/*
 * The Boss 3 manager
 * Next to it, there are the Boss3 and the Trash class.
 * This level is scripted. No path finding are involved.
 */
public class Boss3 : MonoBehaviour, IStateObject
{
	public GameObject			m_ActionAnim;
	public GameObject			m_DeadAnim;
	public GameObject			m_HitAnim;
	public GameObject			m_GameOverAnim;
	public Trash				m_Trash;
	public USSequencer			m_DeathCutscene;
    public IconLoader           m_IconLoader;
    public DynamicSave          m_DynamicSave;

	// The anim of the boss during normal times
	private tk2dAnimatedSprite			m_StandAnim;
	// The anims of the boss during the useShovel process
	private tk2dAnimatedSprite[]		m_ActionAnimParts = new tk2dAnimatedSprite[4];
	// The anims of the boss during death
	private tk2dAnimatedSprite[]		m_DeadAnimParts = new tk2dAnimatedSprite[4];
	// How many time he must be hit to really die
	public int							m_MaxHitCount = 2;

	// Information about the game state
	private bool				m_IsSmokeOut;
	private int					m_HitCount;

	// The icon displayed on gameover
	private IconAlarm			m_DetectedIcon;

	/// <summary>
	/// Requires m_ActionAnim and m_DeadAnim each to have children named "01" to "04". The icon
	/// loader and save system must be resolved before InstantiateIcon and SaveInitialState use
	/// them.
	/// </summary>
	private void Start()
	{
		// Init the animation even if we don't display it
		m_StandAnim = GetComponent<tk2dAnimatedSprite>();
		// i runs from 1 to 4 so it can build the child names "01" to "04", while stored at indices
		// 0 to 3.
		for(int i = 1; i < 5; i++)
		{
			m_ActionAnimParts[i - 1] = m_ActionAnim.transform.FindChild("0" + i).GetComponent<tk2dAnimatedSprite>();
			m_DeadAnimParts[i - 1] = m_DeadAnim.transform.FindChild("0" + i).GetComponent<tk2dAnimatedSprite>();
		}

        // Falls back to a scene search when the reference was not assigned in the Inspector.
        if (m_IconLoader == null)
        {
            m_IconLoader = (IconLoader)FindObjectOfType(typeof(IconLoader));
        }
        
        if (m_DynamicSave == null)
        {
            m_DynamicSave = (DynamicSave)FindObjectOfType(typeof(DynamicSave));
        }
        
        // Init the icons
        m_DetectedIcon = m_IconLoader.InstantiateIcon("Pop_GameOver").GetComponent<IconAlarm>();
		m_DetectedIcon.Initialize(gameObject, new Vector2(20.0f, 100.0f));

		SaveInitialState();
		
		// Each notification is delivered to the private method of the same name.
		NotificationCenter.DefaultCenter.AddObserver(this, "OnActivateSmoke");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnDeActivateSmoke");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnBombExploded");
	}

	private void Update()
	{
	}

	public bool IsSmokeOut()
	{
		return m_IsSmokeOut;
	}

	public bool IsDead()
	{
		// Only an exact match counts, so death is reached once m_HitCount climbs from 0 to
		// m_MaxHitCount.
		return m_HitCount == m_MaxHitCount;
	}

	/// <summary>
	/// Clamps to m_MaxHitCount - 1 after death; with a maximum of 2, hits 0, 1, 2 give 0, 1, 1.
	/// Boss3Manager uses this value to index m_DisplayTime and m_WaitingTime.
	/// </summary>
	public int GetHitCount()
	{
		int count = m_HitCount;
		if(count == m_MaxHitCount)
		{
			count--;
		}
		return count;
	}

	public void UseShovel()
	{
		// Start the animation
		GetComponent<Renderer>().enabled = false;
		m_ActionAnim.SetActive(true);
		// The end of part 0 stands for the end of the whole four-part animation.
		m_ActionAnimParts[0].animationCompleteDelegate = OnShovelEnd;
		for(int i = 0; i < 4; i++)
		{
			m_ActionAnimParts[i].Play();
		}

		m_Trash.Activate();

		// Play a sound
		SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_BOSS3_TRASH);
	}

	public void GameOver()
	{
		// Stop the animation
		GetComponent<Renderer>().enabled = false;

		m_ActionAnim.SetActive(false);
		m_HitAnim.SetActive(false);

		m_GameOverAnim.SetActive(true);
		m_DetectedIcon.Activate();
	}

	private void OnShovelEnd(tk2dAnimatedSprite sprite, int clipId)
	{
		// Clears the callback so later completions of part 0 do not restore the stand pose again.
		m_ActionAnimParts[0].animationCompleteDelegate = null;
		m_ActionAnim.SetActive(false);
		GetComponent<Renderer>().enabled = true;
		m_StandAnim.Play();
	}
	private void OnHitEnd(tk2dAnimatedSprite sprite, int clipId)
	{
		m_HitAnim.SetActive(false);
		// On the final hit the renderer stays disabled, so only the dead animation is visible.
		if(m_HitCount == m_MaxHitCount)
		{
			m_DeadAnim.SetActive(true);
			SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_BOSS3_DEATH);
		}
		else
		{
			GetComponent<Renderer>().enabled = true;
		}
	}
	private void OnActivateSmoke()
	{
		m_IsSmokeOut = true;
	}

	private void OnDeActivateSmoke()
	{
		m_IsSmokeOut = false;
	}

	private void OnBombExploded()
	{
		// Start the hit annimation
		GetComponent<Renderer>().enabled = false;
		m_ActionAnim.SetActive(false);
		// Incremented before the death check below, so the second explosion with the default
		// maximum of 2 triggers death.
		m_HitCount++;
		m_HitAnim.SetActive(true);
		m_HitAnim.GetComponent<tk2dAnimatedSprite>().Play();
		m_HitAnim.GetComponent<tk2dAnimatedSprite>().animationCompleteDelegate = OnHitEnd;

		// Check for death
		if(m_HitCount == m_MaxHitCount)
		{
			// Launch the cutscene
            if (m_DeathCutscene != null)
            {
                // The cutscene start is announced before playback is rewound to zero and played.
                NotificationCenter.DefaultCenter.PostNotification(this, "OnStartCutscene");
                m_DeathCutscene.SetPlaybackTime(0.0f);
                m_DeathCutscene.Play();
            }
            else
            {
                Debug.LogWarning("No death cutscene attached to Boss 3");
            }
		}

        SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_BOSS3_HIT);
	}

	public void SaveInitialState()
	{
		m_DynamicSave.AddStateObject(this);
	}
	
	/// <summary>
	/// Left empty, so checkpoint resets restore the same values as the initial reset.
	/// </summary>
	public void SaveState(Vector3 playerPos, Vector3 cameraPos) {}
	
	public void ResetToInitialState()
	{
		NotificationCenter.DefaultCenter.PostNotification(this, "OnResetBoss3GUI");
		m_IsSmokeOut = false;
		m_HitCount = 0;
		GetComponent<Renderer>().enabled = true;
		m_StandAnim.Play();

		m_ActionAnim.SetActive(false);
		m_DeadAnim.SetActive(false);
		m_HitAnim.SetActive(false);

		m_GameOverAnim.SetActive(false);
		m_DetectedIcon.DeActivate();

		m_Trash.Reset();
	}
	
	/// <summary>
	/// Same steps as ResetToInitialState, except that the GUI reset is posted last instead of
	/// first.
	/// </summary>
	public void ResetToPreviousState()
	{
		m_IsSmokeOut = false;
		m_HitCount = 0;
		GetComponent<Renderer>().enabled = true;
		m_StandAnim.Play();

		m_ActionAnim.SetActive(false);
		m_DeadAnim.SetActive(false);
		m_HitAnim.SetActive(false);

		m_GameOverAnim.SetActive(false);
		m_DetectedIcon.DeActivate();

		m_Trash.Reset();

		NotificationCenter.DefaultCenter.PostNotification(this, "OnResetBoss3GUI");
	}
}
