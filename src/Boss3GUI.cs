/*
 * Shows four boss health segments and hides one per "OnBombExploded" while the screen is active.
 * Show and "OnResetBoss3GUI" restore all four and restart the count. "OnLevelFinished" hides the
 * screen if active, and Reset registers these observers.
 */
using UnityEngine;

[AddComponentMenu("Scripts/GUI/Boss3GUI")]
public class Boss3GUI : GUIScreen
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
	
	public override void Reset()
	{
		base.Reset();
		NotificationCenter.DefaultCenter.AddObserver(this, "OnBombExploded");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnResetBoss3GUI");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnLevelFinished");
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
	
	private void OnBombExploded()
	{
		// Explosions while the screen is inactive use up no segment and do not advance the count.
		if(m_IsActive)
		{
			m_HealthBars[m_NextBarToHide++].SetActive(false);
		}
	}
	
	private void OnResetBoss3GUI()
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
