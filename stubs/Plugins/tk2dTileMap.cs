// Stand-in for 2D Toolkit's tk2dTileMap: the map's size in tiles and its partition size, as the scene sets
// them (the toolkit's defaults otherwise). No tiles are built or drawn.
using UnityEngine;

public class tk2dTileMap : MonoBehaviour
{
	public int height = 128;
	public int partitionSizeX = 32;
}
