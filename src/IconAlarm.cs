using UnityEngine;

/// <summary>
/// The alarm icon shown over a guard, a drone or a boss that has spotted the player (Pop_Callout
/// while suspicious, Pop_GameOver when caught). Not clickable; it shows and hides as every
/// BaseIcon.
/// </summary>
[AddComponentMenu("Scripts/Icon/IconAlarm")]
public class IconAlarm : BaseIcon
{
}
