using UnityEngine;

public class Localizer : MonoBehaviour
{
	// Use this for initialization
	void Awake ()
    {
        // Languages must be set before detection. Running in Awake lets Start methods see the
        // chosen language.
        MPLocaleManager.instance.SetAvailableLanguages(MPLocaleManager.MPLanguageSet.MP_LANGSET_PEFIGS);
        MPLocaleManager.instance.AutoDetectLanguage();
    }

	void Start ()
    {
	}

	// Update is called once per frame
	void Update ()
    {
     	
	}
}
