using UnityEngine;

/// <summary>
/// Scene singleton that makes the in-world icons (Pop_Action, Pop_Question, Pop_GameOver...) by
/// name, from the icon prefabs the scene gives it in m_Icons.
/// </summary>
[AddComponentMenu("Scripts/Icon/IconLoader")]
public class IconLoader : MonoBehaviour
{
	/// <summary>
	/// The icon prefabs; each one is found by its object name.
	/// </summary>
	public GameObject[] m_Icons = new GameObject[0];

	public GameObject InstantiateIcon(string iconName)
	{
		foreach (GameObject prefab in m_Icons)
		{
			if (prefab.name == iconName)
			{
				GameObject icon = (GameObject)Instantiate(prefab);
				icon.name = iconName;
				return icon;
			}
		}

		Debug.LogError("No icon named " + iconName + " in the IconLoader");
		return null;
	}
}
