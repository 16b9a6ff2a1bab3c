// Stand-in for 2D Toolkit's sprites and sprite collections: a sprite keeps its colour, its collection and its
// sprite id; a collection keeps its sprite definitions (this project's toolkit added occluder segments to
// them). Nothing is drawn.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
	public Color color = Color.white;
	public tk2dSpriteCollectionData collection;
	public int spriteId;
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dSpriteCollectionData
{
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];
}

public class tk2dSpriteDefinition
{
	// Pairs of points, in the sprite's local space: entries 2k and 2k+1 are the ends of segment k.
	public Vector2[] occluderSegments;
}
