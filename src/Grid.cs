using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The walkable lattice of one Floor, with the floor's collision and occlusion worlds. Grid
/// coordinates are world units divided by 32, from the world origin, so a point of the lattice
/// (a cross) sits every 32 units on both axes. A cross is free while it is inside the grid and no
/// active item collider covers or touches it; paths are searched over the free crosses with A*.
/// </summary>
[AddComponentMenu("Scripts/Level/Grid")]
public class Grid : MonoBehaviour
{
	// World units between two crosses, the same as one grid unit.
	private const int CELL_SIZE = 32;

	// Size of the floor in cells, counted from the world origin.
	public int m_Width = 64;
	public int m_Height = 64;

	// How many cells around a point SelectNearestFreeCross looks for a free cross.
	public int m_SearchRadius = 2;

	public tk2dTileMap m_TileMap = null;
	public GameManager m_GameManager = null;

	// Destination marker shown while the player walks a clicked path.
	public GameObject m_Cursor = null;

	/// <summary>
	/// Set once the grid has started. An item that registers its collider before that switches it
	/// on itself (ActivateItemCollider); one that registers later is switched on by AddItemCollider.
	/// </summary>
	public bool m_WasInitialized = false;

	// Item colliders, for point tests and paths.
	public RaycastGrid m_ColliderGrid = null;

	// Occluder segments, for lines of sight.
	private RaycastGrid m_OccluderGrid = null;

	// Last position of the player, in grid units.
	public Vector3 m_PlayerPosition = Vector3.zero;

	private MovingObject m_Player = null;

	// Number of active collider zones covering each cross, index y * width + x.
	private int[] m_BlockCount;

	// The crosses each switched-on zone covers, so that switching it off frees exactly those.
	private Dictionary<RaycastZone, List<int>> m_ZoneCrosses = new Dictionary<RaycastZone, List<int>>();

	private static readonly int[] s_NeighbourX = { 1, -1, 0, 0, 1, 1, -1, -1 };
	private static readonly int[] s_NeighbourY = { 0, 0, 1, -1, 1, -1, 1, -1 };

	private void Awake()
	{
		// The tilemap sits on the grid's object.
		if (m_TileMap == null)
		{
			m_TileMap = GetComponent<tk2dTileMap>();
		}

		// Looked up here rather than in Start: a floor switched on during play is walked on before
		// its grid has started.
		if (m_GameManager == null)
		{
			m_GameManager = FindObjectOfType(typeof(GameManager)) as GameManager;
		}

		// Both worlds are anchored at the origin, as grid coordinates are.
		m_ColliderGrid = new RaycastGrid(Vector2.zero, m_Width, m_Height, CELL_SIZE, CELL_SIZE);
		m_OccluderGrid = new RaycastGrid(Vector2.zero, m_Width, m_Height, CELL_SIZE, CELL_SIZE);

		m_BlockCount = new int[m_Width * m_Height];
	}

	private void Start()
	{
		m_WasInitialized = true;
	}

	#region coordinates
	public Vector2 WorldToGrid(Vector3 worldPos)
	{
		return new Vector2(worldPos.x / CELL_SIZE, worldPos.y / CELL_SIZE);
	}

	public Vector2 GridToWorld(Vector2 gridPos)
	{
		return gridPos * CELL_SIZE;
	}
	#endregion

	#region colliders
	/// <summary>
	/// Builds the collider's zone (a BoxCollider or a MeshCollider outline) and registers it for
	/// point tests.
	/// </summary>
	public RaycastZone AddItemCollider(Collider collider)
	{
		RaycastZone zone;
		if (collider is MeshCollider)
		{
			zone = RaycastZone.CreateFromMeshCollider((MeshCollider)collider);
		}
		else
		{
			zone = RaycastZone.CreateFromBoxCollider((BoxCollider)collider);
		}

		m_ColliderGrid.AddRaycastZone(zone);

		if (m_WasInitialized)
		{
			BlockCrosses(zone);
		}

		return zone;
	}

	/// <summary>
	/// Takes the zone's crosses out of the walkable lattice, or gives them back. The zone must be
	/// active in both calls, since the crosses are found with its inside test.
	/// </summary>
	public void ActivateItemCollider(RaycastZone zone, bool activate)
	{
		if (activate)
		{
			BlockCrosses(zone);
		}
		else
		{
			FreeCrosses(zone);
		}
	}

	public void AddColliderZone(RaycastZone zone)
	{
		m_ColliderGrid.AddRaycastZone(zone);
		BlockCrosses(zone);
	}

	/// <summary>
	/// Removing a zone that is already out does nothing.
	/// </summary>
	public void RemoveColliderZone(RaycastZone zone)
	{
		m_ColliderGrid.RemoveRaycastZone(zone);
		FreeCrosses(zone);
	}

	private void BlockCrosses(RaycastZone zone)
	{
		// A zone is counted once, however often it is switched on.
		if (m_ZoneCrosses.ContainsKey(zone))
		{
			return;
		}

		List<int> crosses = new List<int>();

		int minX = Mathf.Max(0, Mathf.CeilToInt((zone.GetMin().x - 1) / CELL_SIZE));
		int maxX = Mathf.Min(m_Width - 1, Mathf.FloorToInt((zone.GetMax().x + 1) / CELL_SIZE));
		int minY = Mathf.Max(0, Mathf.CeilToInt((zone.GetMin().y - 1) / CELL_SIZE));
		int maxY = Mathf.Min(m_Height - 1, Mathf.FloorToInt((zone.GetMax().y + 1) / CELL_SIZE));

		for (int i = minX ; i <= maxX ; ++i)
		for (int j = minY ; j <= maxY ; ++j)
		{
			if (TouchesZone(zone, i * CELL_SIZE, j * CELL_SIZE))
			{
				int index = j * m_Width + i;
				m_BlockCount[index]++;
				crosses.Add(index);
			}
		}

		m_ZoneCrosses.Add(zone, crosses);
	}

	/// <summary>
	/// A cross inside a zone or on its outline is taken, so that paths keep off the colliders' edges
	/// (they often lie on the lattice). The test is made half a unit around the cross.
	/// </summary>
	private bool TouchesZone(RaycastZone zone, float x, float y)
	{
		return zone.IsInside(new Vector3(x - 0.5f, y - 0.5f, 0)) || zone.IsInside(new Vector3(x + 0.5f, y - 0.5f, 0))
			|| zone.IsInside(new Vector3(x - 0.5f, y + 0.5f, 0)) || zone.IsInside(new Vector3(x + 0.5f, y + 0.5f, 0));
	}

	private void FreeCrosses(RaycastZone zone)
	{
		List<int> crosses;
		if (!m_ZoneCrosses.TryGetValue(zone, out crosses))
		{
			return;
		}

		foreach (int index in crosses)
		{
			m_BlockCount[index]--;
		}

		m_ZoneCrosses.Remove(zone);
	}

	private bool IsFree(int x, int y)
	{
		if (x < 0 || x >= m_Width || y < 0 || y >= m_Height)
			return false;

		return m_BlockCount[y * m_Width + x] == 0;
	}

	/// <summary>
	/// True when a walker can go straight from one world point to the other without entering a
	/// collider. Zone edges are only registered in their first 20 cells, so besides the raycast the
	/// line is sampled every half cell.
	/// </summary>
	public bool IsLineFree(Vector2 from, Vector2 to)
	{
		if (m_ColliderGrid.Raycast(from, to))
		{
			return false;
		}

		int samples = Mathf.CeilToInt((to - from).magnitude / (CELL_SIZE * 0.5f));
		for (int k = 1 ; k < samples ; ++k)
		{
			if (m_ColliderGrid.PointInsideCollider(Vector2.Lerp(from, to, (float)k / samples)))
			{
				return false;
			}
		}

		return true;
	}
	#endregion

	#region occlusion
	public void AddOccluder(RaycastZone zone)
	{
		m_OccluderGrid.AddRaycastZone(zone);
	}

	/// <summary>
	/// True when an active occluder segment crosses the line between the two points, i.e. the line
	/// of sight is blocked.
	/// </summary>
	public bool CheckOcclusion(Vector3 from, Vector3 to)
	{
		return m_OccluderGrid.Raycast(from, to);
	}
	#endregion

	#region path finding
	/// <summary>
	/// The free cross nearest to a world point, in grid units, looked for up to m_SearchRadius cells
	/// around it. Returns false when there is none; cross is then the nearest cross, free or not.
	/// </summary>
	public bool SelectNearestFreeCross(Vector3 worldPos, out Vector2 cross)
	{
		return FindFreeCross(WorldToGrid(worldPos), out cross);
	}

	/// <summary>
	/// A path from a world point to a world destination, ending on the destination itself; null
	/// when there is no way there.
	/// </summary>
	public GridPath ComputePath(Vector3 from, Vector3 destination)
	{
		Vector2 freeCross;
		if (!SelectNearestFreeCross(destination, out freeCross))
		{
			return null;
		}

		GridPath path = ComputePathFinding(WorldToGrid(from), freeCross);
		if (path == null || path.Size() == 0)
		{
			return null;
		}

		path.Add(WorldToGrid(destination));
		path.Optimize(this);
		return path;
	}

	private bool FindFreeCross(Vector2 gridPos, out Vector2 cross)
	{
		int centerX = Mathf.RoundToInt(gridPos.x);
		int centerY = Mathf.RoundToInt(gridPos.y);

		cross = new Vector2(centerX, centerY);
		bool found = false;
		float bestDistance = 0;

		for (int i = centerX - m_SearchRadius ; i <= centerX + m_SearchRadius ; ++i)
		for (int j = centerY - m_SearchRadius ; j <= centerY + m_SearchRadius ; ++j)
		{
			if (!IsFree(i, j))
				continue;

			float distance = (new Vector2(i, j) - gridPos).sqrMagnitude;
			if (!found || distance < bestDistance)
			{
				found = true;
				bestDistance = distance;
				cross = new Vector2(i, j);
			}
		}

		return found;
	}

	/// <summary>
	/// A* over the free crosses, eight ways; a diagonal step needs both crosses beside it free, and
	/// no step may pass through a collider. Start and target are in grid units and may lie between
	/// crosses: the search runs from the free cross nearest to each. The path holds the start itself
	/// (point 0, where the walker stands) and then the crosses up to the target's. Returns null when
	/// the target cannot be reached.
	/// </summary>
	public GridPath ComputePathFinding(Vector2 start, Vector2 target)
	{
		Vector2 startCross;
		Vector2 targetCross;
		if (!FindFreeCross(start, out startCross) || !FindFreeCross(target, out targetCross))
		{
			return null;
		}

		int count = m_Width * m_Height;
		int startIndex = (int)startCross.y * m_Width + (int)startCross.x;
		int targetIndex = (int)targetCross.y * m_Width + (int)targetCross.x;

		float[] cost = new float[count];
		int[] cameFrom = new int[count];
		bool[] closed = new bool[count];
		for (int n = 0 ; n < count ; ++n)
		{
			cost[n] = float.MaxValue;
			cameFrom[n] = -1;
		}

		List<int> openNodes = new List<int>();
		List<float> openScores = new List<float>();

		cost[startIndex] = 0;
		PushOpen(openNodes, openScores, startIndex, Heuristic(startIndex, targetIndex));

		bool reached = false;
		while (openNodes.Count > 0)
		{
			int current = PopOpen(openNodes, openScores);
			if (closed[current])
				continue;

			if (current == targetIndex)
			{
				reached = true;
				break;
			}

			closed[current] = true;

			int x = current % m_Width;
			int y = current / m_Width;

			for (int d = 0 ; d < 8 ; ++d)
			{
				int nx = x + s_NeighbourX[d];
				int ny = y + s_NeighbourY[d];
				if (!IsFree(nx, ny))
					continue;

				int next = ny * m_Width + nx;
				if (closed[next])
					continue;

				bool diagonal = (s_NeighbourX[d] != 0 && s_NeighbourY[d] != 0);
				if (diagonal && (!IsFree(nx, y) || !IsFree(x, ny)))
					continue;

				// A wall thinner than a cell can stand between two free crosses.
				Vector2 middle = new Vector2((x + nx) * 0.5f * CELL_SIZE, (y + ny) * 0.5f * CELL_SIZE);
				if (m_ColliderGrid.PointInsideCollider(middle))
					continue;

				float newCost = cost[current] + (diagonal ? 1.41421356f : 1.0f);
				if (newCost < cost[next])
				{
					cost[next] = newCost;
					cameFrom[next] = current;
					PushOpen(openNodes, openScores, next, newCost + Heuristic(next, targetIndex));
				}
			}
		}

		if (!reached)
		{
			return null;
		}

		List<int> crosses = new List<int>();
		for (int node = targetIndex ; node != -1 ; node = cameFrom[node])
		{
			crosses.Add(node);
		}
		crosses.Reverse();

		GridPath path = new GridPath(this);
		path.Add(start);
		foreach (int node in crosses)
		{
			Vector2 point = new Vector2(node % m_Width, node / m_Width);
			if (point != start)
			{
				path.Add(point);
			}
		}

		return path;
	}

	// Octile distance, in cells.
	private float Heuristic(int from, int to)
	{
		float dx = Mathf.Abs(from % m_Width - to % m_Width);
		float dy = Mathf.Abs(from / m_Width - to / m_Width);
		return Mathf.Max(dx, dy) + 0.41421356f * Mathf.Min(dx, dy);
	}

	// Binary heap on the score; a node may be pushed again with a better score, the stale entry is
	// skipped when popped.
	private void PushOpen(List<int> nodes, List<float> scores, int node, float score)
	{
		nodes.Add(node);
		scores.Add(score);

		int i = nodes.Count - 1;
		while (i > 0)
		{
			int parent = (i - 1) / 2;
			if (scores[parent] <= scores[i])
				break;

			SwapOpen(nodes, scores, i, parent);
			i = parent;
		}
	}

	private int PopOpen(List<int> nodes, List<float> scores)
	{
		int top = nodes[0];
		int last = nodes.Count - 1;

		nodes[0] = nodes[last];
		scores[0] = scores[last];
		nodes.RemoveAt(last);
		scores.RemoveAt(last);

		int i = 0;
		while (true)
		{
			int left = 2 * i + 1;
			int right = left + 1;
			int smallest = i;

			if (left < nodes.Count && scores[left] < scores[smallest])
				smallest = left;
			if (right < nodes.Count && scores[right] < scores[smallest])
				smallest = right;
			if (smallest == i)
				break;

			SwapOpen(nodes, scores, i, smallest);
			i = smallest;
		}

		return top;
	}

	private void SwapOpen(List<int> nodes, List<float> scores, int a, int b)
	{
		int node = nodes[a];
		nodes[a] = nodes[b];
		nodes[b] = node;

		float score = scores[a];
		scores[a] = scores[b];
		scores[b] = score;
	}
	#endregion

	#region player
	/// <summary>
	/// Registers the player walking on this floor; null when the player leaves it.
	/// </summary>
	public void AddPlayer(MovingObject player)
	{
		m_Player = player;

		if (m_Player != null)
		{
			MovePlayerPosition(m_Player.gameObject);
		}
	}

	public MovingObject GetPlayer()
	{
		return m_Player;
	}

	/// <summary>
	/// Called by the player every frame.
	/// </summary>
	public void MovePlayerPosition(GameObject player)
	{
		m_PlayerPosition = WorldToGrid(player.transform.position);
	}

	/// <summary>
	/// Called when a clicked path ends and on every frame of free movement: the destination marker
	/// goes.
	/// </summary>
	public void PlayerArrived()
	{
		if (m_Cursor != null && m_Cursor.activeSelf)
		{
			m_Cursor.SetActive(false);
		}
	}

	public void ShowCursor(Vector3 position)
	{
		if (m_Cursor != null)
		{
			m_Cursor.SetActive(true);
			m_Cursor.transform.position = new Vector3(position.x, position.y, m_Cursor.transform.position.z);
		}
	}
	#endregion
}
