using UnityEngine;

/// <summary>
/// Root of a level board: the parent of its Floors. Its y position is the base the depth sorting
/// of items and drones is measured from.
/// </summary>
[AddComponentMenu("Scripts/Level/Board")]
public class Board : MonoBehaviour
{
}
