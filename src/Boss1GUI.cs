/*
 * Shows four boss health segments and hides one each time "OnBombReached" is posted, starting with
 * "01a". Show and "OnResetBoss1GUI" turn all four back on and restart the count. "OnLevelFinished"
 * hides the screen if it is active, and Reset registers all three observers.
 */
using UnityEngine;

[AddComponentMenu("Scripts/GUI/Boss1GUI")]
public class Boss1GUI : GUIScreen
{
	private GameObject[] m_HealthBars = new GameObject[4];
	private int m_NextBarToHide = 0;
		
	public override void Awake()
	{
		m_HealthBars[0] = transform.Find("01a").gameObject;
		m_HealthBars[1] = transform.Find("02a").gameObject;
		m_HealthBars[2] = transform.Find("03a").gameObject;
		m_HealthBars[3] = transform.Find("04a").gameObject;

		base.Awake();
	}
	
	public override void Show()
	{
		base.Show();
		
		for(int i = 0 ; i < 4 ; i++)
		{
			m_HealthBars[i].SetActive(true);
		}
		
		m_NextBarToHide = 0;
	}
	
	public override void Reset()
	{
		base.Reset();
		NotificationCenter.DefaultCenter.AddObserver(this, "OnBombReached");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnResetBoss1GUI");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnLevelFinished");
	}
	
	private void OnBombReached()
	{
		// Postfix increment: the first call hides index 0 and moves the count to 1, and after four
		// calls every segment is off; this runs even while the screen is inactive.
		m_HealthBars[m_NextBarToHide++].SetActive(false);
	}
	
	private void OnResetBoss1GUI()
	{
		for(int i = 0 ; i < 4 ; i++)
		{
			m_HealthBars[i].SetActive(true);
		}
		
		m_NextBarToHide = 0;
	}
	
	private void OnLevelFinished()
	{
		if(m_IsActive)
		{
			Hide();
		}
	}
}
