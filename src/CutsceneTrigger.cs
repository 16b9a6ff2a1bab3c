/*
 * Starts a bound sequencer cutscene from its beginning the first time the trigger activates, and
 * can be re-armed on reset.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Trigger/CutsceneTrigger")]
public class CutsceneTrigger : TriggerBase
{
    public USSequencer m_Sequence;
    public bool m_ActiveAfterReset;
    private bool m_CutSceneLaunched;
    
    // Use this for initialization
    public override  void Start ()
    {
        base.Start();
    }
    
    public override void Activate()
    {
        if (m_CutSceneLaunched)
        {
            return;
        }
        
        // The flag is set before the null check, so a trigger with no sequence warns once and then
        // stays silent.
        m_CutSceneLaunched = true;

        if (m_Sequence == null)
        {
            Debug.LogWarning("No sequence bound to this CutsceneTrigger");
            return;
        }

        NotificationCenter.DefaultCenter.PostNotification(this, "OnStartCutscene");
        m_Sequence.SetPlaybackTime(0.0f);
        m_Sequence.Play();
    }
    
    protected override void Reset()
    {
        // Without m_ActiveAfterReset the cutscene stays one-shot across resets.
        if (m_ActiveAfterReset)
        {
            m_CutSceneLaunched = false;
        }
    }
}
