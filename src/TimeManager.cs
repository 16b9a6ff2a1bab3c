/*
 * Keeps a game-wide pause flag and a pause-aware cutscene timer. Pause and unpause notifications
 * set the flag, after which GetDeltaTime and GetSmoothDeltaTime return 0, and CutsceneWait starts
 * a wait that advances only through GetDeltaTime and posts OnCutsceneEvent with the given event
 * name when it ends.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/Time/TimeManager")]
public class TimeManager : MonoBehaviour
{
    private bool m_Paused = false;

    // Gestion des cutscenes
    private bool m_Cutscene = false;
    private string m_CutsceneEvent = null;
    /// <summary>
    /// A negative value means no wait is running; Update checks it together with m_Cutscene.
    /// </summary>
    private float m_CutsceneTimer = -1.0f;

    private float m_CutsceneDuration = -1.0f;

    void Start()
    {
        NotificationCenter.DefaultCenter.AddObserver(this, "OnPauseGame");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnUnPauseGame");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnMPPause");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnMPUnpause");
    }

    // Update is called once per frame
    void Update()
    {
        if (m_Cutscene && m_CutsceneTimer >= 0.0f)
        {
            m_CutsceneTimer += GetDeltaTime();
            if (m_CutsceneTimer >= m_CutsceneDuration)
            {                
                m_Cutscene = false;
                // Resetting to -1 makes the event fire once; at 60 frames per second a 2-second
                // wait fires after about 120 unpaused frames.
                m_CutsceneTimer = -1.0f;

                Hashtable ht = new Hashtable();
                ht.Add("event", m_CutsceneEvent);

                NotificationCenter.DefaultCenter.PostNotification(this, "OnCutsceneEvent", ht);
            }
        }
    }

    public void Pause(bool paused)
    {
        m_Paused = paused;
    }

    public bool IsPaused()
    {
        return m_Paused;
    }

    public float GetDeltaTime()
    {
        return (m_Paused) ? 0.0f : Time.deltaTime;
    }

    public float GetSmoothDeltaTime()
    {
        return (m_Paused) ? 0.0f : (Time.smoothDeltaTime);
    }

    public void OnPauseGame()
    {
        Pause(true);
    }

    public void OnUnPauseGame()
    {
        Pause(false);
    }
	
	// v2.1
	private void OnMPPause()
	{
		Pause(true);
	}
	private void OnMPUnpause()
	{
		Pause(false);
	}

    public void CutsceneWait(float duration, string onFinished)
    {
        // A new call restarts the wait from 0 and replaces any pending event name; a duration of 0
        // or less fires on the next Update even while paused.
        m_Cutscene = true;
        m_CutsceneEvent = onFinished;
        m_CutsceneDuration = duration;
        m_CutsceneTimer = 0.0f;
    }
}
