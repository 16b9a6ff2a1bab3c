/*
 * Sets up a placed decor item on a floor. Start finds the Floor two to four levels above, then the
 * Board, Grid and tilemap from it. It registers the item's collider and its sprite's occluder
 * segments as raycast zones with the grid, places the item in depth from its ground height, and
 * disables the component. The flip flags mirror the mesh, the collider and the occluder points
 * about the renderer bounds centre, taken relative to the item's position. The stored zones are
 * later switched through ActivateOccluders and ActivateCollider.
 */
using System;
using UnityEngine;

[AddComponentMenu("Scripts/Decor/Item")]
public class Item : MonoBehaviour
{
	public float m_GroundHeight;

	public bool m_HorizontalFlip;

	public bool m_VerticalFlip;

	public bool m_MeshInstantiated;

	public Board m_Board;

	public Floor m_Floor;

	public tk2dTileMap m_Tilemap;

	public Grid m_Grid;

	private RaycastZone m_OccluderZone;

	private RaycastZone m_ColliderZone;

	private void Awake()
	{
	}

	private void Start()
	{
		// The lookup runs only when no Floor was assigned; an assigned Floor keeps whatever Board,
		// Grid and tilemap were set with it.
		if (this.m_Floor == null)
		{
			this.m_Floor = this.transform.parent.parent.GetComponent<Floor>();
			if (this.m_Floor == null)
			{
				this.m_Floor = this.transform.parent.parent.parent.GetComponent<Floor>();
			}
			if (this.m_Floor == null)
			{
				this.m_Floor = this.transform.parent.parent.parent.parent.GetComponent<Floor>();
			}
			this.m_Board = this.m_Floor.transform.parent.GetComponent<Board>();
			this.m_Grid = this.m_Floor.GetComponentInChildren<Grid>();
			this.m_Tilemap = this.m_Grid.gameObject.GetComponent<tk2dTileMap>();
		}
		this.Initialize();
		this.ChangeHeight(this.m_GroundHeight);
		base.enabled = false;
	}

	public void Initialize()
	{
		// Items whose name contains Door_On lose their collider here, so the check below registers
		// no collider zone for them.
		if (base.name.Contains("Door_On"))
		{
			this.GetComponent<Collider>().enabled = false;
		}
		// These walls get a box collider centred at y 30 and 75 high, keeping x and z.
		if (base.name.Contains("Wall_05a") || base.name.Contains("Wall_05b"))
		{
			if (this.GetComponent<Collider>() != null)
			{
				BoxCollider box = (BoxCollider)this.GetComponent<Collider>();
				box.center = new Vector3(box.center.x, 30f, box.center.z);
				box.size = new Vector3(box.size.x, 75f, box.size.z);
			}
		}
		if (this.GetComponent<Collider>() && this.GetComponent<Collider>().enabled)
		{
			this.m_ColliderZone = this.m_Grid.AddItemCollider(this.GetComponent<Collider>());
			// Before the grid has initialized, the new zone is activated at once.
			if (!this.m_Grid.m_WasInitialized)
			{
				this.m_Grid.ActivateItemCollider(this.m_ColliderZone, true);
			}
		}
		tk2dSprite sprite = base.GetComponent<tk2dSprite>();
		tk2dSpriteDefinition definition = sprite.collection.spriteDefinitions[sprite.spriteId];
		// occluderSegments holds endpoint pairs: 6 points give 3 segments, from entries 0-1, 2-3
		// and 4-5. Points are flipped while still relative to the item, matching the relative flip
		// axis, and only then moved to world position.
		if (definition.occluderSegments != null)
		{
			this.m_OccluderZone = new RaycastZone(definition.occluderSegments.Length / 2);
			for (int i = 0; i < definition.occluderSegments.Length; i += 2)
			{
				Vector2 point = definition.occluderSegments[i];
				Vector2 point2 = definition.occluderSegments[i + 1];
				if (this.m_HorizontalFlip)
				{
					point = this.HorizontalFlipPoint(point);
					point2 = this.HorizontalFlipPoint(point2);
				}
				if (this.m_VerticalFlip)
				{
					point = this.VerticalFlipPoint(point);
					point2 = this.VerticalFlipPoint(point2);
				}
				point += (Vector2)this.transform.position;
				point2 += (Vector2)this.transform.position;
				this.m_OccluderZone.AddSegment(i / 2, point, point2);
			}
			this.m_Grid.AddOccluder(this.m_OccluderZone);
		}
	}

	private void Update()
	{
	}

	public void ChangeHeight(float height)
	{
		// Bottom is the lower of the pivot y and the renderer's lowest point.
		float bottom = this.transform.position.y;
		if (base.GetComponent<Renderer>() != null && base.GetComponent<Renderer>().bounds.min.y < bottom)
		{
			bottom = base.GetComponent<Renderer>().bounds.min.y;
		}
		// Same floor lookup as Start, for calls that arrive before a Board is known.
		if (this.m_Board == null)
		{
			this.m_Floor = this.transform.parent.parent.GetComponent<Floor>();
			if (this.m_Floor == null)
			{
				this.m_Floor = this.transform.parent.parent.parent.GetComponent<Floor>();
			}
			if (this.m_Floor == null)
			{
				this.m_Floor = this.transform.parent.parent.parent.parent.GetComponent<Floor>();
			}
			this.m_Board = this.m_Floor.transform.parent.GetComponent<Board>();
			this.m_Grid = this.m_Floor.GetComponentInChildren<Grid>();
			this.m_Tilemap = this.m_Grid.gameObject.GetComponent<tk2dTileMap>();
		}
		if (this.m_Board != null)
		{
			float y = this.m_Board.transform.position.y;
			this.m_GroundHeight = height;
			float parentZ = this.transform.parent.transform.position.z;
			// Parent z 0, a tilemap at y 0 with height 20, bottom 64, ground height 0 and a board
			// at y 0 give depth 0 - (0 + 20 - 64 / 32) = -18; a ground height of 32 gives -(20 -
			// 1) = -19.
			float depth = parentZ - (this.m_Tilemap.transform.position.y / 32f + this.m_Tilemap.height - (bottom - this.m_GroundHeight - y) / 32f);
			// Translate works in local space, so z ends at depth only while the object is
			// unrotated.
			this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, 0f);
			this.transform.Translate(new Vector3(0f, 0f, depth));
		}
	}

	public float GetHeight()
	{
		return this.m_GroundHeight;
	}

	public void ProcessFlip()
	{
		// The flips write into sharedMesh, so every object using that mesh asset changes too, and
		// a second call undoes them.
		Mesh sharedMesh = base.GetComponent<MeshFilter>().sharedMesh;
		if (this.m_HorizontalFlip)
		{
			this.HorizontalFlip(sharedMesh);
		}
		if (this.m_VerticalFlip)
		{
			this.VerticalFlip(sharedMesh);
		}
	}

	public void FlipCollider()
	{
		if (base.GetComponent<Collider>() == null)
		{
			return;
		}
		if (this.m_HorizontalFlip)
		{
			this.HorizontalFlipCollider();
		}
		if (this.m_VerticalFlip)
		{
			this.VerticalFlipCollider();
		}
	}

	/// <summary>
	/// Swaps the UVs of vertices 0 and 1 and of 2 and 3, and their z values, leaving x and y alone;
	/// the mesh needs at least four vertices.
	/// </summary>
	private void HorizontalFlip(Mesh mesh)
	{
		Vector2[] uv = mesh.uv;
		Vector2 swap = uv[0];
		uv[0] = uv[1];
		uv[1] = swap;
		swap = uv[2];
		uv[2] = uv[3];
		uv[3] = swap;
		mesh.uv = uv;
		Vector3[] vertices = mesh.vertices;
		float z = vertices[0].z;
		vertices[0].z = vertices[1].z;
		vertices[1].z = z;
		z = vertices[2].z;
		vertices[2].z = vertices[3].z;
		vertices[3].z = z;
		mesh.vertices = vertices;
	}

	/// <summary>
	/// Same as HorizontalFlip but pairs vertex 0 with 2 and 1 with 3.
	/// </summary>
	private void VerticalFlip(Mesh mesh)
	{
		Vector2[] uv = mesh.uv;
		Vector2 swap = uv[0];
		uv[0] = uv[2];
		uv[2] = swap;
		swap = uv[1];
		uv[1] = uv[3];
		uv[3] = swap;
		mesh.uv = uv;
		Vector3[] vertices = mesh.vertices;
		float z = vertices[0].z;
		vertices[0].z = vertices[2].z;
		vertices[2].z = z;
		z = vertices[1].z;
		vertices[1].z = vertices[3].z;
		vertices[3].z = z;
		mesh.vertices = vertices;
	}

	/// <summary>
	/// Mirroring reverses triangle winding, so the first and third index of each triangle are
	/// swapped to keep faces pointing the same way.
	/// </summary>
	private void HorizontalFlipCollider()
	{
		Vector3 axis = base.GetComponent<Renderer>().bounds.center - this.transform.position;
		// Only mesh and box colliders are flipped; other collider types are left as they are.
		if (base.GetComponent<Collider>().GetType() == typeof(MeshCollider))
		{
			MeshCollider meshCollider = (MeshCollider)base.GetComponent<Collider>();
			Vector3[] vertices = meshCollider.sharedMesh.vertices;
			for (int i = 0; i < vertices.Length; i++)
			{
				vertices[i].x += (axis.x - vertices[i].x) * 2f;
			}
			meshCollider.sharedMesh.vertices = vertices;
			int[] triangles = meshCollider.sharedMesh.triangles;
			for (int j = 0; j < triangles.Length; j += 3)
			{
				int first = triangles[j];
				triangles[j] = triangles[j + 2];
				triangles[j + 2] = first;
			}
			meshCollider.sharedMesh.triangles = triangles;
		}
		else if (base.GetComponent<Collider>().GetType() == typeof(BoxCollider))
		{
			BoxCollider boxCollider = (BoxCollider)base.GetComponent<Collider>();
			// Mirrors the centre about axis.x: a centre at 10 with the axis at 4 becomes -2.
			boxCollider.center = new Vector3(boxCollider.center.x - 2f * (boxCollider.center.x - axis.x), boxCollider.center.y, boxCollider.center.z);
		}
	}

	private void VerticalFlipCollider()
	{
		Vector3 axis = base.GetComponent<Renderer>().bounds.center - this.transform.position;
		if (base.GetComponent<Collider>().GetType() == typeof(MeshCollider))
		{
			MeshCollider meshCollider = (MeshCollider)base.GetComponent<Collider>();
			Vector3[] vertices = meshCollider.sharedMesh.vertices;
			for (int i = 0; i < vertices.Length; i++)
			{
				vertices[i].y += (axis.y - vertices[i].y) * 2f;
			}
			meshCollider.sharedMesh.vertices = vertices;
			int[] triangles = meshCollider.sharedMesh.triangles;
			for (int j = 0; j < triangles.Length; j += 3)
			{
				int first = triangles[j];
				triangles[j] = triangles[j + 2];
				triangles[j + 2] = first;
			}
			meshCollider.sharedMesh.triangles = triangles;
		}
		else if (base.GetComponent<Collider>().GetType() == typeof(BoxCollider))
		{
			BoxCollider boxCollider = (BoxCollider)base.GetComponent<Collider>();
			boxCollider.center = new Vector3(boxCollider.center.x, boxCollider.center.y - 2f * (boxCollider.center.y - axis.y), boxCollider.center.z);
		}
	}

	/// <summary>
	/// Mirrors a point about the same axis the collider uses: with the axis at 4, x 1 becomes 7.
	/// </summary>
	public Vector2 HorizontalFlipPoint(Vector2 point)
	{
		Vector3 axis = base.GetComponent<Renderer>().bounds.center - this.transform.position;
		Vector2 result = point;
		result.x += (axis.x - result.x) * 2f;
		return result;
	}

	public Vector2 VerticalFlipPoint(Vector2 point)
	{
		Vector3 axis = base.GetComponent<Renderer>().bounds.center - this.transform.position;
		Vector2 result = point;
		result.y += (axis.y - result.y) * 2f;
		return result;
	}

	public void ActivateOccluders(bool activate)
	{
		if (this.m_OccluderZone != null)
		{
			this.m_OccluderZone.SetActive(activate);
		}
	}

	public void ActivateCollider(bool activate)
	{
		if (this.m_ColliderZone != null)
		{
			// Enabling marks the zone active before the grid call and disabling marks it inactive
			// after, so the zone is active during the grid call both times.
			if (activate)
			{
				this.m_ColliderZone.SetActive(activate);
			}
			this.m_Grid.ActivateItemCollider(this.m_ColliderZone, activate);
			if (!activate)
			{
				this.m_ColliderZone.SetActive(activate);
			}
		}
	}

	/// <summary>
	/// Null when the item had no enabled collider at Initialize, as the occluder zone is when the
	/// sprite has no segments.
	/// </summary>
	public RaycastZone GetColliderZone()
	{
		return this.m_ColliderZone;
	}

	public RaycastZone GetOccluderZone()
	{
		return this.m_OccluderZone;
	}
}
