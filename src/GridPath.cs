using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A path on a Grid: points kept in grid units (world units divided by 32) and handed out in world
/// units. Point 0 is where the walker stood when the path was computed.
/// </summary>
public class GridPath
{
	private Grid m_Grid;
	private List<Vector2> m_Points = new List<Vector2>();

	public GridPath(Grid grid)
	{
		m_Grid = grid;
	}

	public void Add(Vector2 point)
	{
		m_Points.Add(point);
	}

	public int Size()
	{
		return m_Points.Count;
	}

	/// <summary>
	/// The point at index, in world units. An index past the end gives the last point, so a
	/// walker that keeps counting stays at the end of the path.
	/// </summary>
	public Vector2 GetNextPoint(int index)
	{
		if (index >= m_Points.Count)
		{
			index = m_Points.Count - 1;
		}

		return m_Grid.GridToWorld(m_Points[index]);
	}

	/// <summary>
	/// Drops the points a walker can skip: from each kept point the path goes straight to the
	/// farthest later point the grid sees no collider in the way of. The first and last points stay.
	/// </summary>
	public void Optimize(Grid grid)
	{
		if (m_Points.Count < 3)
		{
			return;
		}

		List<Vector2> optimized = new List<Vector2>();
		optimized.Add(m_Points[0]);

		int current = 0;
		while (current < m_Points.Count - 1)
		{
			int next = current + 1;
			for (int k = m_Points.Count - 1 ; k > current + 1 ; --k)
			{
				if (grid.IsLineFree(grid.GridToWorld(m_Points[current]), grid.GridToWorld(m_Points[k])))
				{
					next = k;
					break;
				}
			}

			optimized.Add(m_Points[next]);
			current = next;
		}

		m_Points = optimized;
	}
}
