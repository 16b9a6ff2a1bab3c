using UnityEngine;

/// <summary>
/// Chooses the game's language from the system language, among the languages of the set the game
/// declares. A system language outside the set falls back to English.
/// </summary>
public class MPLocaleManager
{
	/// <summary>
	/// PEFIGS: Portuguese, English, French, Italian, German, Spanish.
	/// </summary>
	public enum MPLanguageSet
	{
		MP_LANGSET_PEFIGS
	}

	private static MPLocaleManager s_Instance = null;

	private SystemLanguage[] m_AvailableLanguages = new SystemLanguage[] { SystemLanguage.English };
	private SystemLanguage m_Language = SystemLanguage.English;

	public static MPLocaleManager instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = new MPLocaleManager();
			}
			return s_Instance;
		}
	}

	public void SetAvailableLanguages(MPLanguageSet set)
	{
		switch (set)
		{
			case MPLanguageSet.MP_LANGSET_PEFIGS:
				m_AvailableLanguages = new SystemLanguage[] {
					SystemLanguage.Portuguese,
					SystemLanguage.English,
					SystemLanguage.French,
					SystemLanguage.Italian,
					SystemLanguage.German,
					SystemLanguage.Spanish };
				break;
		}
	}

	public void AutoDetectLanguage()
	{
		m_Language = SystemLanguage.English;
		for (int i = 0; i < m_AvailableLanguages.Length; i++)
		{
			if (m_AvailableLanguages[i] == Application.systemLanguage)
			{
				m_Language = Application.systemLanguage;
			}
		}
		Debug.Log("[MPLocaleManager] Language : " + m_Language);
	}
}
