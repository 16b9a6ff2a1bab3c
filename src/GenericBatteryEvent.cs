using UnityEngine;

/// <summary>
/// Base of the pad battery watchers, each mapping its platform's battery states onto
/// MPBatteryLevel. Nothing is shared between them yet.
/// </summary>
public class GenericBatteryEvent : MonoBehaviour
{
}
