using UnityEngine;

/// <summary>
/// One floor (layer) of a level. It sits under the level's Board and holds the floor's Grid (with
/// its tilemap), a "PlayerLayer" child the player is put under, and the floor's decor and
/// characters two to four levels down.
/// </summary>
[AddComponentMenu("Scripts/Level/Floor")]
public class Floor : MonoBehaviour
{
}
