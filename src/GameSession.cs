/*
 * Keeps its GameObject alive across scene loads and holds three static dialog flags.
 */
using UnityEngine;

public class GameSession : MonoBehaviour
{
	public static bool m_BankDialogTriggered = false;
	public static bool m_BankOpenedDialogTriggered = false;
	public static bool m_ToyDialogTriggered = false;

	public void		Awake()
	{
		DontDestroyOnLoad(gameObject);
	}
}
