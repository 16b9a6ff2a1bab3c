/*
 * When one input starts while another is held, marks levels finished for i from 1 to 4 and j from
 * 1 to 5, records toys and secrets, unlocks the matching achievements and then saves the profile
 * once.
 */
using UnityEngine;

/// <summary>
/// Cheats Manager.
/// </summary>
public class CheatsMgr : MonoBehaviour
{
	public CheatsMgr(){}
	
	public bool unlockAllLvl = false;
	void Update()
	{
		if( MPInputManager.IsStarting("WorldRight",		 1) && 
		    MPInputManager.IsUsed	("WorldLeft",		 1) )
		{
			unlockAllLvl=true;
			Debug.Log("Unlocking all level");
		}
		
		// The flag is public, so setting it from outside also triggers the unlock; it is cleared
		// first so the work runs once per trigger, and j equal to 5 only gets marked finished.
		if(unlockAllLvl)
        {
            unlockAllLvl=false;
            for(int i=1;i<5;i++)
            {
                for(int j=1;j<6;j++)
                {
                    StaticSave.GetCurrentProfile().OnFinishedLevel(i,j);
                    if(j!=5)
                    {
                        MPAchievementManager.Unlock("Toy_W"+i+"_L"+j);
                        StaticSave.GetCurrentProfile().OnToyFound(i,j);
                        StaticSave.GetCurrentProfile().OnSecretFound(i,j);
                    }
                }
                MPAchievementManager.Unlock("Secret_W"+i);
            }
            StaticSave.Save();
        }
	}
}
