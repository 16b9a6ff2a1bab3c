/*
 * Turns app lifecycle callbacks into MPAppEvents and pauses or resumes user polling in
 * MPGameSession. On suspend it fires the suspending event, stops polling and records the current
 * user id. On resume it restarts polling and fires the resuming event, through a coroutine when a
 * user was playing. Availability changes are passed on as hardware menu events.
 */
using UnityEngine;
using System.Collections;

public class XBOLiveCycleEvent : MonoBehaviour	
{	
	void OnEnable()
	{
	}
	
	void OnDisable()
	{
	}
	
	private void AvailabilityChangedHandler(bool amConstrained)
	{
		Debug.Log("  [XBOLiveCycleEvent] AvailabilityChangedHandler("+amConstrained+")");
		MPAppEvents.FireHardwareMenu(amConstrained);		
	}
	
	private void SuspendingHandler()
	{
		Debug.Log("  [XBOLiveCycleEvent] SuspendingHandler");
		MPAppEvents.FireSuspending();		
		Hibernate();
	}
	
	private void ResumingHandler(double span)
	{
		Debug.Log("  [XBOLiveCycleEvent] ResumingHandler");
		Resume();
	}
	
	/// <summary>
	/// Set by Hibernate; it starts at 0, not UNKNOWN_USER, so a resume with no suspend before it
	/// takes the coroutine path.
	/// </summary>
	private int _lastPlayingId;
	void Hibernate()
	{
		Debug.Log("  [XBOLiveCycleEvent] Hibernate...");		
		MPGameSession.Instance.StopPolling();		
		_lastPlayingId = MPGameSession.Instance.UserId;
	}
	
	void Resume()
	{
		Debug.Log("  [XBOLiveCycleEvent] Resuming...");
		
		if(_lastPlayingId != MPGameSession.UNKNOWN_USER)
		{	
			Debug.Log("  [XBOLiveCycleEvent] Looking for current user identity...");			
			// Stopping by name first leaves a single coroutine running when resumes come in quick
			// succession; Unity stops by name only coroutines started by name, so both calls use
			// it.
			StopCoroutine("coResumeUserActivity");
			StartCoroutine("coResumeUserActivity");
		}
		else
		{
			Debug.Log("  [XBOLiveCycleEvent] No Active User...");	
			MPGameSession.Instance.RestartPolling();
			MPAppEvents.FireResuming();
		}
	}
	
    IEnumerator coResumeUserActivity()
    {		
		MPGameSession.Instance.RestartPolling();
		MPAppEvents.FireResuming();
        yield return null;
    }	
}
