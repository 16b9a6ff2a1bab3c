/*
 * Answers 2D line-crossing and point-in-shape queries against polygonal zones, using a uniform
 * grid to narrow the search. A zone is a closed set of segments with a bounding box. Adding a zone
 * to a RaycastGrid stores it in every cell its box overlaps, and stores each of its segments in
 * the cells that segment passes through. Raycaster walks the cells along a line one at a time, and
 * RaycastGrid tests only the segments or zones held by the cells involved. Each grid reuses one
 * Raycaster for every walk, so grid calls must not interleave.
 */
using UnityEngine;
using System.Collections.Generic;

public class RaycastSegment
{
	public Vector2 m_Start;
	public Vector2 m_End;
	public RaycastZone m_Zone;

	public RaycastSegment(Vector2 start, Vector2 end, RaycastZone zone)
	{
		m_Start = start;
		m_End = end;
		m_Zone = zone;
	}

    public RaycastZone GetZone()
    {
        return m_Zone;
    }

	public Vector2 GetStart()
	{
		return m_Start;
	}

	public Vector2 GetEnd()
	{
		return m_End;
	}

	/// <summary>
	/// Uses two straddle tests with 2D cross products. The ray's ends must lie on opposite sides of
	/// the segment's line, and the segment's ends on opposite sides of the ray's line. A zero
	/// counts as either side, so touching an endpoint counts as a crossing.
	/// </summary>
	public bool IsCrossedBy(Vector2 origin, Vector2 end)
	{
        // Segments of an inactive zone never block a ray and never count toward IsInside.
        if (!m_Zone.IsActive())
            return false;

		// if both origin and end of the ray ARE on the same side of the segment, there is no intersection
		float originSide = (m_End.x - m_Start.x) * (origin.y - m_End.y) - (m_End.y - m_Start.y) * (origin.x - m_End.x);
		float endSide = (m_End.x - m_Start.x) * (end.y - m_End.y) - (m_End.y - m_Start.y) * (end.x - m_End.x);
		bool crossesSegmentLine = (originSide <= 0 && endSide >= 0) || (originSide >= 0 && endSide <= 0);

		if (crossesSegmentLine)
		{
			// if both start and end of the segments ARE on the same side of the ray, there is no intersection
			float segmentStartSide = (end.x - origin.x) * (m_Start.y - end.y) - (end.y - origin.y) * (m_Start.x - end.x);
			float segmentEndSide = (end.x - origin.x) * (m_End.y - end.y) - (end.y - origin.y) * (m_End.x - end.x);
			return ((segmentStartSide <= 0 && segmentEndSide >= 0) || (segmentStartSide >= 0 && segmentEndSide <= 0));
		}

		return false;
	}

	public void Move(Vector3 offset)
	{
		// The cast to Vector2 drops the offset's z.
		m_Start += (Vector2)offset;
		m_End += (Vector2)offset;
	}
}

public class RaycastZone
{
	public RaycastSegment[] m_Segments;
	public bool m_BoundsCreated = false;
	public Vector3 m_Min, m_Max;
    public bool m_IsActive = true;

	public RaycastZone(int segmentCount)
	{
		m_Segments = new RaycastSegment[segmentCount];
	}

	public void AddSegment(int index, Vector2 start, Vector2 end)
	{
		m_Segments[index] = new RaycastSegment(start, end, this);

		// The first segment seeds the box from its two points, and the comparisons below widen it,
		// so the order of start and end does not matter.
		if (!m_BoundsCreated)
		{
			m_Min = new Vector3(start.x, start.y, 0);
			m_Max = new Vector3(end.x, end.y, 0);
			m_BoundsCreated = true;
		}

		if (start.x < m_Min.x) m_Min.x = start.x;
		if (start.x > m_Max.x) m_Max.x = start.x;
		if (start.y < m_Min.y) m_Min.y = start.y;
		if (start.y > m_Max.y) m_Max.y = start.y;

		if (end.x < m_Min.x) m_Min.x = end.x;
		if (end.x > m_Max.x) m_Max.x = end.x;
		if (end.y < m_Min.y) m_Min.y = end.y;
		if (end.y > m_Max.y) m_Max.y = end.y;
	}

	public RaycastSegment GetSegment(int index)
	{
		return m_Segments[index];
	}

	public int GetSegmentCount()
	{
		return m_Segments.Length;
	}

    public bool IsActive()
    {
        return m_IsActive;
    }

    public void SetActive(bool active)
    {
        m_IsActive = active;
    }

	public Vector2 GetMin()
	{
		return m_Min;
	}

	public Vector2 GetMax()
	{
		return m_Max;
	}

	public bool IsInside(Vector3 point)
	{
		Vector2 origin = new Vector2(point.x, point.y);
		// Casts a ray 100000 units toward +x, and an odd number of crossings means inside. For a
		// point inside a box, only the right edge is crossed: a count of 1, so inside.
		Vector2 end = new Vector2(origin.x + 100000, origin.y);

		int nbCrossedSegments = 0;
		foreach (RaycastSegment segment in m_Segments)
		{
			if (segment.IsCrossedBy(origin, end))
				nbCrossedSegments++;
		}

		return ((nbCrossedSegments % 2) == 1);
	}

	public void Move(Vector3 offset)
	{
		// This moves the bounds and segments but not the grid registrations, so a zone held by a
		// grid must be removed before moving and added again after.
		m_Min += offset;
		m_Max += offset;

		foreach (RaycastSegment segment in m_Segments)
		{
			segment.Move(offset);
		}
	}

	public static RaycastZone CreateFromBoxCollider(BoxCollider collider)
	{
		// The four edges run around the collider's world bounds in x and y: left, top, right, then
		// bottom.
		RaycastZone zone = new RaycastZone(4);

		Vector3 min = collider.bounds.min;
		Vector3 max = collider.bounds.max;

		Vector2 start = new Vector2(min.x, min.y);
		Vector2 end = new Vector2(min.x, max.y);

		zone.AddSegment(0, start, end);	

		start = new Vector2(min.x, max.y);
		end = new Vector2(max.x, max.y);

		zone.AddSegment(1, start, end);

		start = new Vector2(max.x, max.y);
		end = new Vector2(max.x, min.y);

		zone.AddSegment(2, start, end);	

		start = new Vector2(max.x, min.y);
		end = new Vector2(min.x, min.y);

		zone.AddSegment(3, start, end);	

		return zone;
	}

	public static RaycastZone CreateFromMeshCollider(MeshCollider collider)
	{
		Mesh mesh = collider.sharedMesh;
		RaycastZone zone = new RaycastZone(mesh.vertices.Length / 2);

		Vector2 start = Vector2.zero;
		Vector2 end = Vector2.zero;
		
		// Joins each even-indexed vertex to the next even-indexed one, wrapping to the first: 8
		// vertices give 0-2, 2-4, 4-6 and 6-0. Only the transform's position is added to each
		// vertex.
		for (int i = 0 ; i < mesh.vertices.Length ; i += 2)
		{
			start = mesh.vertices[i] + collider.transform.position;
			end = mesh.vertices[(i + 2) % mesh.vertices.Length] + collider.transform.position;
			
			zone.AddSegment(i / 2, start, end);
		}

		return zone;
	}
}

public class RaycastCell
{
	public List<RaycastSegment> m_Segments = new List<RaycastSegment>();
	public List<RaycastZone> m_Zones = new List<RaycastZone>();

	public void AddSegment(RaycastSegment segment)
	{
		m_Segments.Add(segment);
	}

	public void AddZone(RaycastZone zone)
	{
		m_Zones.Add(zone);
	}

	public void RemoveSegment(RaycastSegment segment)
	{
		if (m_Segments.Contains(segment))
			m_Segments.Remove(segment);
	}

	public void RemoveZone(RaycastZone zone)
	{
		if (m_Zones.Contains(zone))
			m_Zones.Remove(zone);
	}

	public bool Raycast(Vector2 origin, Vector2 end)
	{
        foreach (RaycastSegment segment in m_Segments)
		{
            if (segment.IsCrossedBy(origin, end))
                return true;
		}

		return false;
	}

	public bool PointInsideCollider(Vector3 point)
	{
		if (m_Zones.Count == 0)
			return false;

		foreach (RaycastZone currZone in m_Zones)
		{
            // Only active zones are tested, and the first zone that contains the point answers
            // true.
            if (currZone.IsActive() && currZone.IsInside(point))
				return true;
		}

		return false;
	}
}

public class Raycaster
{
	public RaycastGrid m_Grid;

	public Vector2 m_PosStart;
	public Vector2 m_PosEnd;

	public Vector2 m_GridStart;
	public Vector2 m_GridEnd;

	public Vector2 m_GridPos;

	public int m_Step;
	public int m_I;

	public Vector2 m_Dir;
	public Vector2 m_TDelta;

	public int m_StepX;
	public int m_StepY;

	public float m_TMaxX;
	public float m_TMaxY;

	public bool m_ReachedX;
	public bool m_ReachedY;

	public bool m_Started;
	public bool m_Finished;

	public Raycaster()
	{

	}

	/// <summary>
	/// Must be called before GetNextCell, because it restarts the walk. Vertical and horizontal
	/// lines step along one grid axis using m_I; all other lines use an incremental traversal that
	/// tracks the distance to the next boundary on each axis.
	/// </summary>
	public void Initialize(RaycastGrid grid, Vector2 start, Vector2 end)
	{
		m_Grid = grid;
		m_PosStart = start;
		m_PosEnd = end;

		m_GridStart = m_Grid.WorldToGrid(start);
		m_GridEnd = m_Grid.WorldToGrid(end);

		if (m_PosEnd.x == m_PosStart.x)
		{
			m_GridPos = m_GridStart;

			m_Step = (m_PosEnd.y >= m_PosStart.y) ? 1 : -1;
			m_I = 0;
		}
		else if (m_PosEnd.y == m_PosStart.y)
		{
			m_GridPos = m_GridStart;

			m_Step = (m_PosEnd.x >= m_PosStart.x) ? 1 : -1;
			m_I = 0;
		}
		else
		{
			m_Dir = (m_PosEnd - m_PosStart).normalized;
			// m_TDelta is the distance along the ray needed to cross one full cell on each axis.
			m_TDelta = new Vector2(m_Grid.GetCellWidth() / Mathf.Abs(m_Dir.x), m_Grid.GetCellHeight() / Mathf.Abs(m_Dir.y));

			m_StepX = (int)Mathf.Sign(m_Dir.x);
			m_StepY = (int)Mathf.Sign(m_Dir.y);

			m_GridPos = m_GridStart;

			if (m_Dir.x < 0)
				m_TMaxX = (m_GridPos.x * m_Grid.GetCellWidth() + m_Grid.m_Position.x - m_PosStart.x) / m_Dir.x;
			else
				m_TMaxX = ((m_GridPos.x + 1) * m_Grid.GetCellWidth() + m_Grid.m_Position.x - m_PosStart.x) / m_Dir.x;

			if (m_Dir.y < 0)
				m_TMaxY = (m_GridPos.y * m_Grid.GetCellHeight() + m_Grid.m_Position.y - m_PosStart.y) / m_Dir.y;
			else
				m_TMaxY = ((m_GridPos.y + 1) * m_Grid.GetCellHeight() + m_Grid.m_Position.y - m_PosStart.y) / m_Dir.y;

			m_ReachedX = false;
			m_ReachedY = false;
			m_Started = false;
			m_Finished = false;
		}
	}

	public RaycastCell GetNextCell()
	{
		RaycastCell cell = null;

		if (m_PosEnd.x == m_PosStart.x)
		{
			// Returns cells from the start row to the end row inclusive. Start row 2, end row 5
			// and step 1 give rows 2, 3, 4 and 5, then the walk stops when 2 + m_I reaches 6.
			// GetCell yields null outside the grid, which ends the callers' loops.
			if (m_GridStart.y + m_I != m_GridEnd.y + m_Step)
			{
				cell = m_Grid.GetCell(m_GridPos);

				m_I += m_Step;
				m_GridPos.y = m_GridStart.y + m_I;
			}
		}
		else if (m_PosEnd.y == m_PosStart.y)
		{
			if (m_GridStart.x + m_I != m_GridEnd.x + m_Step)
			{
				cell = m_Grid.GetCell(m_GridPos);

				m_I += m_Step;
				m_GridPos.x = m_GridStart.x + m_I;
			}
		}
		else
		{
			if (m_Finished)
				return null;

			// The first call returns the start cell without stepping.
			if (!m_Started)
			{
				cell = m_Grid.GetCell(m_GridPos);
				m_Started = true;
			}
			else
			{
				// Steps across whichever cell boundary is nearer along the ray.
				if (m_TMaxX < m_TMaxY)
				{
					m_TMaxX += m_TDelta.x; 
					m_GridPos.x += m_StepX;	
				}
				else
				{
					m_TMaxY += m_TDelta.y;
					m_GridPos.y += m_StepY;	
				}

				// An axis counts as reached once the position hits or passes the end cell on that
				// axis. The walk ends after returning a cell where both axes are reached, or as
				// soon as it leaves the grid.
				if (m_StepX > 0)
				{
					if (m_GridPos.x >= m_GridEnd.x)
						m_ReachedX = true;
				}
				else
				{
					if (m_GridPos.x <= m_GridEnd.x)
						m_ReachedX = true;
				}

				if (m_StepY > 0)
				{
					if (m_GridPos.y >= m_GridEnd.y)
						m_ReachedY = true;
				}
				else
				{
					if (m_GridPos.y <= m_GridEnd.y)
						m_ReachedY = true;
				}

				if (m_GridPos.x < 0 || m_GridPos.x >= m_Grid.GetWidth() || m_GridPos.y < 0 || m_GridPos.y >= m_Grid.GetHeight())
				{
					m_Finished = true;
				}
				else
				{
					cell = m_Grid.GetCell(m_GridPos);

					if (m_ReachedX && m_ReachedY)
						m_Finished = true;
				}
			}
		}

		return cell;
	}
}

public class RaycastGrid
{
	public Vector2 m_Position;
	public int m_Width, m_Height;
	public int m_CellWidth, m_CellHeight;
	public RaycastCell[] m_Grid;
	public Raycaster m_Caster = new Raycaster();

	public RaycastGrid(Vector2 pos, int width, int height, int cellWidth, int cellHeight)
	{
		m_Position = pos;
		m_Width = width;
		m_Height = height;
		m_CellWidth = cellWidth;
		m_CellHeight = cellHeight;

		// Cells are stored row by row, at index y * width + x.
		m_Grid = new RaycastCell[m_Width * m_Height];

		for (int i = 0 ; i < m_Grid.Length ; ++i)
		{
			m_Grid[i] = new RaycastCell();
		}
	}

	public void AddRaycastZone(RaycastZone zone)
	{
		Vector2 min = zone.GetMin();
		Vector2 max = zone.GetMax();

		Vector2 gMin = WorldToGrid(min);
		Vector2 gMax = WorldToGrid(max);

		Vector2 pos = Vector2.zero;

		// Every in-grid cell within the box's cell range gets the zone, so the zone is found for
		// any point inside its bounding box.
		for (int i = (int)gMin.x ; i <= (int)gMax.x ; ++i)
		for (int j = (int)gMin.y ; j <= (int)gMax.y ; ++j)
		{
			if (i < 0 || i >= m_Width || j < 0 || j >= m_Height)
				continue;

			pos.x = i;
			pos.y = j;

			RaycastCell cell = GetCell(pos);
			cell.AddZone(zone);
		}

		for (int i = 0 ; i < zone.GetSegmentCount() ; ++i)
		{
			AddRaycastSegment(zone.GetSegment(i));
		}
	}

	public void RemoveRaycastZone(RaycastZone zone)
	{
		// Uses the zone's current bounds and segment positions, so the zone must be in the same
		// place as when it was added.
		Vector2 min = zone.GetMin();
		Vector2 max = zone.GetMax();

		Vector2 gMin = WorldToGrid(min);
		Vector2 gMax = WorldToGrid(max);

		Vector2 pos = Vector2.zero;
		
		for (int i = (int)gMin.x ; i <= (int)gMax.x ; ++i)
		for (int j = (int)gMin.y ; j <= (int)gMax.y ; ++j)
		{
			if (i < 0 || i >= m_Width || j < 0 || j >= m_Height)
				continue;
			
			pos.x = i;
			pos.y = j;
			
			RaycastCell cell = GetCell(pos);
			cell.RemoveZone(zone);
		}

		for (int i = 0 ; i < zone.GetSegmentCount() ; ++i)
		{
			RemoveRaycastSegment(zone.GetSegment(i));
		}
	}

	/// <summary>
	/// Returns true at the first visited cell that holds a segment crossed by the whole
	/// origin-to-end line.
	/// </summary>
	public bool Raycast(Vector2 origin, Vector2 end)
	{
		m_Caster.Initialize(this, origin, end);
		RaycastCell cell = m_Caster.GetNextCell();

		while (cell != null)
		{
			if (cell.Raycast(origin, end))
			{
				return true;	
			}

			cell = m_Caster.GetNextCell();
		}

		return false;
	}

	private void debugColorCell(Vector2 cellPos, float z)
	{
		Vector2 pos = GridToWorld(cellPos);
		Vector3 pos3 = new Vector3(pos.x, pos.y, z);

		float width = GetCellWidth();
		float height = GetCellHeight();
	}

	public bool PointInsideCollider(Vector3 point)
	{
		Vector2 gPos = WorldToGrid(point);
		RaycastCell cell = GetCell(gPos);

		debugColorCell(gPos, point.z);

		// A point outside the grid reports true.
		if (cell == null)
			return true;

		return cell.PointInsideCollider(point);
	}

	public void AddRaycastSegment(RaycastSegment segment)
	{
		m_Caster.Initialize(this, segment.GetStart(), segment.GetEnd());
		RaycastCell cell = m_Caster.GetNextCell();

		// The walk is cut off after 20 cells, so a segment is registered only in the first 20
		// cells along it.
		int runGuard = 0;
		while (cell != null && runGuard < 20)
		{
			++runGuard;

			cell.AddSegment(segment);
			cell = m_Caster.GetNextCell();
		}
	}

	public void RemoveRaycastSegment(RaycastSegment segment)
	{
		m_Caster.Initialize(this, segment.GetStart(), segment.GetEnd());
		RaycastCell cell = m_Caster.GetNextCell();

		int runGuard = 0;
		while (cell != null && runGuard < 20)
		{
			++runGuard;

			cell.RemoveSegment(segment);
			cell = m_Caster.GetNextCell();
		}
	}

	public Vector2 WorldToGrid(Vector2 pos)
	{
		Vector2 screenPos = pos - m_Position;
		// Subtracts the grid origin and truncates: with origin (0, 0) and 10-unit cells, (25, 37)
		// maps to (2, 3).
		screenPos.x = (int)((screenPos.x / m_CellWidth));
		screenPos.y = (int)((screenPos.y / m_CellHeight));

		return screenPos;
	}

	public Vector2 GridToWorld(Vector2 pos)
	{
		Vector2 result;

		// Gives the world position of the cell's minimum corner.
		result.x = pos.x * m_CellWidth;
		result.y = pos.y * m_CellHeight;

		result += m_Position;
		return result;
	}

	public RaycastCell GetCell(Vector2 gridPos)
	{
		if (gridPos.x < 0 || gridPos.x >= m_Width || gridPos.y < 0 || gridPos.y >= m_Height)
			return null;
		
		return m_Grid[(int)(gridPos.y * m_Width + gridPos.x)];
	}

	public int GetWidth()
	{
		return m_Width;
	}

	public int GetHeight()
	{
		return m_Height;
	}

	public float GetCellWidth()
	{
		return m_CellWidth;
	}

	public float GetCellHeight()
	{
		return m_CellHeight;
	}
}
