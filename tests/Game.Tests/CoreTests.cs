/*
 * Unit tests for the grid raycasts, camera segments and zones, and the time manager: each test
 * builds its objects directly and calls Engine.Step where components must start before asserting,
 * then destroys what it made. Square gives the grid tests a closed zone that blocks rays and
 * contains points.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The parts that the first build brings in: the grid raycasts, the camera's segments, the time manager.
public class CoreTests
{
	/// <summary>
	/// Adds the four edges in turn around the rectangle, each starting where the previous one
	/// ended, so the outline closes back at (minX, minY).
	/// </summary>
	static RaycastZone Square(float minX, float minY, float maxX, float maxY)
	{
		RaycastZone zone = new RaycastZone(4);
		zone.AddSegment(0, new Vector2(minX, minY), new Vector2(minX, maxY));
		zone.AddSegment(1, new Vector2(minX, maxY), new Vector2(maxX, maxY));
		zone.AddSegment(2, new Vector2(maxX, maxY), new Vector2(maxX, minY));
		zone.AddSegment(3, new Vector2(maxX, minY), new Vector2(minX, minY));
		return zone;
	}

	[Fact]
	public void GridTellsPointsInsideZonesAndRaysBlockedByThem()
	{
		RaycastGrid grid = new RaycastGrid(Vector2.zero, 10, 10, 1, 1);
		RaycastZone zone = Square(4, 4, 6, 6);
		grid.AddRaycastZone(zone);

		Assert.True(grid.PointInsideCollider(new Vector3(5, 5, 0)));
		Assert.False(grid.PointInsideCollider(new Vector3(2, 5, 0)));
		// A point left of the grid's origin counts as inside a collider even though no zone lies
		// there.
		Assert.True(grid.PointInsideCollider(new Vector3(-3, 5, 0)));

		Assert.True(grid.Raycast(new Vector2(1, 5), new Vector2(9, 5)));
		Assert.False(grid.Raycast(new Vector2(1, 2), new Vector2(9, 2)));
		// The diagonal from (1,1) to (8,8) passes through (5,5), inside the square.
		Assert.True(grid.Raycast(new Vector2(1, 1), new Vector2(8, 8)));

		zone.SetActive(false);
		Assert.False(grid.Raycast(new Vector2(1, 5), new Vector2(9, 5)));
		// Reactivated before removal, so the next failed raycast shows the effect of removal
		// alone.
		zone.SetActive(true);
		grid.RemoveRaycastZone(zone);
		Assert.False(grid.Raycast(new Vector2(1, 5), new Vector2(9, 5)));
		Assert.False(grid.PointInsideCollider(new Vector3(5, 5, 0)));

		// Away from the world's origin, a slanted ray walks the cells it crosses.
		RaycastGrid moved = new RaycastGrid(new Vector2(100, 100), 10, 10, 1, 1);
		moved.AddRaycastZone(Square(104, 104, 106, 106));
		// The ray rises 0.75 per unit of x, so at x=105 it is at y=104, inside the square's 104 to
		// 106 range.
		Assert.True(moved.Raycast(new Vector2(101, 101), new Vector2(109, 107)));
	}

	[Fact]
	public void CameraSegmentPushesBackAMoveThatCrossesItFromItsNormalSide()
	{
		CameraSegment segment = new GameObject("Segment").AddComponent<CameraSegment>();
		segment.m_Start = new Vector2(0, 0);
		segment.m_End = new Vector2(2, 0);
		Engine.Step();

		// After one step the segment has disabled itself, yet it still answers collision queries.
		Assert.False(segment.enabled);
		// The normal is (0,-1): the camera comes back a whole unit past the line.
		Assert.Equal(new Vector2(0, -2), segment.GetCollisionResponse(new Vector2(1, -1), new Vector2(1, 1)));
		// The reverse move, starting off the normal side, is let through.
		Assert.Equal(Vector2.zero, segment.GetCollisionResponse(new Vector2(1, 1), new Vector2(1, -1)));
		// At x=3 the move passes beyond the segment's end at x=2, so nothing pushes it back.
		Assert.Equal(Vector2.zero, segment.GetCollisionResponse(new Vector2(3, -1), new Vector2(3, 1)));
		Object.Destroy(segment.gameObject);
	}

	// A group and a zone whose arrays were left empty take their children; an edge facing an unlocked
	// neighbour still bounds the zone for the inside test.
	[Fact]
	public void CameraZoneTellsPointsInsideItsChildSegmentsBesideAnUnlockedNeighbour()
	{
		CameraZone neighbour = new GameObject("Neighbour").AddComponent<CameraZone>();
		neighbour.m_Unlocked = true;
		GameObject group = new GameObject("Group");
		CameraZoneGroup zones = group.AddComponent<CameraZoneGroup>();
		zones.m_DynamicSave = group.AddComponent<DynamicSave>();
		zones.m_Zones = new CameraZone[0];
		CameraZone zone = Kit.Obj("Zone", group).AddComponent<CameraZone>();
		zone.m_Unlocked = true;
		zone.m_Segments = new CameraSegment[0];
		Vector2[] corners = { new Vector2(0, 0), new Vector2(0, 10), new Vector2(10, 10), new Vector2(10, 0) };
		for (int i = 0; i < 4; i++)
		{
			CameraSegment segment = Kit.Sprite(zone.gameObject, "Segment" + i).AddComponent<CameraSegment>();
			segment.m_Start = corners[i];
			segment.m_End = corners[(i + 1) % 4];
			// Only the right edge, from (10,10) down to (10,0), faces the neighbour.
			segment.m_OuterZone = i == 2 ? neighbour : null;
		}
		Engine.Step();

		Assert.True(zone.IsInside(new Vector2(5, 5)));
		Assert.False(zone.IsInside(new Vector2(-5, 5)));
		// From x=-5 the correction must carry the point more than 5 units right, past the left
		// edge at x=0.
		Assert.True(zones.GetCorrectionVector(new Vector3(-5, 5, 0)).x > 5);
		Object.Destroy(group);
		Object.Destroy(neighbour.gameObject);
	}

	[Fact]
	public void CutsceneWaitPostsItsEventOnceAfterItsDurationAndStopsWhilePaused()
	{
		TimeManager time = new GameObject("TimeManager").AddComponent<TimeManager>();
		Recorder recorder = Recorder.Observe("OnCutsceneEvent");
		Engine.Step();

		time.CutsceneWait(0.5f, "WaitDone");
		// The pause comes before any step, so the wait never advances and delta time stays zero.
		NotificationCenter.DefaultCenter.PostNotification(null, "OnPauseGame");
		for (int i = 0; i < 60; i++)
			Engine.Step();
		Assert.Empty(recorder.m_Received);
		Assert.Equal(0.0f, time.GetDeltaTime());

		NotificationCenter.DefaultCenter.PostNotification(null, "OnUnPauseGame");
		for (int i = 0; i < 60; i++)
			Engine.Step();
		// Once unpaused, the expired wait posts its event a single time, not once per following
		// frame.
		Assert.Equal(new List<string> { "OnCutsceneEvent" }, recorder.Names());
		// The name given to CutsceneWait arrives under the "event" key of the notification data.
		Assert.Equal("WaitDone", recorder.m_Received[0].data["event"]);
		Object.Destroy(time.gameObject);
		Object.Destroy(recorder.gameObject);
	}
}
