using UnityEngine;

[AddComponentMenu("Scripts/Camera/CameraSegment")]
public class CameraSegment : MonoBehaviour
{
	public Vector2 m_Start;
	public Vector2 m_End;
	public CameraZone m_OuterZone;

	private Vector2 m_Dir;
	private Vector2 m_Normal;

	private Vector2 m_SafeStart;
	private Vector2 m_SafeEnd;

	private Color m_SelectedColor = new Color(1.0f, 1.0f, 0.0f, 1.0f);
	private Color m_NormalColor = new Color(1.0f, 0.6f, 0.0f, 1.0f);

	// Use this for initialization
	void Start()
	{
		// Direction and normal are cached once here, so moving m_Start or m_End at runtime leaves
		// them stale. The normal is the direction turned a quarter turn clockwise: for a segment
		// (0,0)->(2,0), m_Dir is (1,0) and m_Normal is (0,-1).
		m_Dir = (m_End - m_Start).normalized;
		m_Normal.x = m_Dir.y;
		m_Normal.y = -m_Dir.x;

		// The safe points sit 0.1 in from each end and 0.1 off the line along the normal. For the
		// segment (0,0)->(2,0) they are (0.1,-0.1) and (1.9,-0.1).
		m_SafeStart = m_Start + m_Dir * 0.1f + 0.1f * m_Normal;
		m_SafeEnd = m_End - m_Dir * 0.1f + 0.1f * m_Normal;

		// Update does nothing, so the component is disabled after setup; the public queries still
		// work while it is disabled.
		this.enabled = false;
	}

	// Update is called once per frame
	void Update()
	{
	}

	// Check if the two lines formed by safe start and end intersect,
	// and return a correction vector to fix the player to the point
	// at which the lines intersect.
	public Vector2 GetCollisionResponse(Vector2 pFrom, Vector2 pTo)
	{
		return GetPointResponse(pFrom, pTo);
	}

	// New response: the player intersects segA if
	// -player past/on segA.end or player past/on segA.start
	// and one if dist < radius
	// assumes pFrom and pTo is on the right side of the segment, is useless otherwise
	private Vector2 GetPointResponse(Vector2 pFrom, Vector2 pTo)
	{
		// Only movement with a component against the normal can produce a response. Movement along
		// the normal, or parallel to the segment, returns zero.
		Vector2 dPos = pTo - pFrom;
		// If the normal of the segment and the direction the player is moving in
		// are facing opposite ways
		if (Vector2.Dot(dPos, m_Normal) >= 0)
			return Vector2.zero;

		// This is the 2D cross product of the movement and the segment. Zero means they are
		// parallel, and the divisions below would be undefined.
		float denominator = (pTo.x - pFrom.x) * (m_End.y - m_Start.y) - (m_End.x - m_Start.x) * (pTo.y - pFrom.y);
		if (denominator == 0)
			return Vector2.zero;

		// alpha is the parameter along the segment and beta the parameter along the movement. Both
		// must be in [0,1] for the two pieces to cross.
		float alpha = ((pTo.x - pFrom.x) * (pFrom.y - m_Start.y) - (pFrom.x - m_Start.x) * (pTo.y - pFrom.y)) / denominator;
		float beta = ((m_End.x - m_Start.x) * (pFrom.y - m_Start.y) - (pFrom.x - m_Start.x) * (m_End.y - m_Start.y)) / denominator;

		// if the player collided with the line drawn by the segment
		// but is not past it yet
		if ((alpha >= 0) && (alpha <= 1) && (beta >= 0) && (beta <= 1))
		{
			Vector2 intersection = pFrom + beta * dPos;
			// The correction projects the gap from pTo to the crossing point onto the normal, then
			// adds one whole normal. The camera therefore ends a full unit past the line, not on
			// it.
			Vector2 correctedInter = pTo + Vector2.Dot(intersection - pTo, m_Normal) * m_Normal + m_Normal;
			Vector2 toReturn = correctedInter - pTo;
			return toReturn;
		}
		else
		{
			return Vector2.zero;
		}
	}

	// Find the point on AB with minimal distance to center
	// assumes that line AB does not start and end at the same X or Y and intersect the circle at least once
	private Vector2 FindFinalCorrectedPoint(Vector2 center, float sqrRadius, Vector2 inter, Vector2 correctedInter)
	{
		// dir is the push direction; it picks which of the two line-circle roots to keep.
		Vector2 dir = correctedInter - inter;
		Vector2 returnVect = Vector2.zero;
		float res1x, res1y;
		// if AB is a line x = cst
		if (m_SafeStart.x == m_SafeEnd.x)
		{
			res1x = m_SafeStart.x;
			returnVect.x = res1x;

			// This is the discriminant of (x-cx)^2+(y-cy)^2=r^2 with x fixed. A negative value
			// gives NaN from Mathf.Sqrt.
			float det = 4 * center.y * center.y - 4 * (res1x * res1x - 2 * res1x * center.x + center.x * center.x + center.y * center.y - sqrRadius);
			// since there is one intersection only
			if (det == 0)
			{
				res1y = center.y;
				returnVect.y = res1y;
				return returnVect;
			}
			else
			{
				det = Mathf.Sqrt(det);
				float y1 = (2 * center.y - det) / 2,
					  y2 = (2 * center.y + det) / 2;
				returnVect.y = y1;
				// use the corrected intersection vector direction to determine what solution to use
				// so we don't fix the inter to a wrong direction fixed point
				if (Vector2.Dot(dir, returnVect - inter) > 0)
					return returnVect;
				returnVect.y = y2;

				return returnVect;
			}
		}
		// else resolve the a x + b
		else
		{
			// The slope form needs distinct x values, which the vertical case above guarantees.
			float a = (m_SafeStart.y - m_SafeEnd.y) / (m_SafeStart.x - m_SafeEnd.x),
				  b = m_SafeStart.y - a * m_SafeStart.x;
			// This is the discriminant after substituting y=ax+b into the circle equation. It is
			// compared exactly with zero, so tangency almost never takes the single-root path.
			float det = (-2 * center.x + 2 * a * (b - center.y)) * (-2 * center.x + 2 * a * (b - center.y)) - 4 * (1 + a * a) * (center.x * center.x + (b - center.y) * (b - center.y) - sqrRadius);

			// if there is only one
			if (det == 0)
			{
				res1x = -(-2 * center.x + 2 * a * (b - center.y)) / (2 * (1 + a * a));
				res1y = a * res1x + b;
				returnVect.x = res1x;
				returnVect.y = res1y;
				return returnVect;
			}
			else
			{
				det = Mathf.Sqrt(det);
				float x1 = (-(-2 * center.x + 2 * a * (b - center.y)) - det) / (2 * (1 + a * a)),
					  x2 = (-(-2 * center.x + 2 * a * (b - center.y)) + det) / (2 * (1 + a * a));
				returnVect.x = x1;
				returnVect.y = a * x1 + b;
				// use the corrected intersection vector direction to determine what solution to use
				// so we don't fix the inter to a wrong direction fixed point
				if (Vector2.Dot(dir, returnVect - inter) > 0)
					return returnVect;
				returnVect.x = x2;
				returnVect.y = a * x2 + b;

				return returnVect;
			}
		}
	}

	// In case the point is not insde the closed area, find the minimal repositionning
	// vector for a player so its in the closed area
	public Vector2 GetCorrectionVector(Vector3 point)
	{
		Vector2 corr = Vector2.zero;
		Vector2 point2d = (Vector2)point;

		// If the point is on what would be the secured side of the segment
		if (Vector2.Dot(m_Normal, point2d - m_SafeStart) >= 0)
			return corr;

		Vector2 dFromStart = point2d - m_SafeStart;
		Vector2 dSegment = m_SafeEnd - m_SafeStart;

		// weight is the projection of the point onto the safe segment, in segment lengths. Outside
		// [0,1] the point is beyond an end, and this segment returns zero.
		float weight = Vector2.Dot(dFromStart, dSegment) / dSegment.sqrMagnitude;
		if (weight < 0 || weight > 1)
			return corr;

		// This is the vector from the point to its perpendicular foot on the safe line.
		corr = m_SafeStart + weight * dSegment - point2d;

		return corr;
	}

	// returns true if there if any collision of the current line
	// with the inner rectangle drawn by min and max parameters
	public bool CollideWith(Vector3 min, Vector3 max)
	{
		// An edge shared with an unlocked neighbour zone never counts as a hit, so the camera can
		// pass between unlocked zones.
		if ((m_OuterZone != null) && m_OuterZone.m_Unlocked)
			return false;

		// Get the coordinates of the four extreme points of the rectangle
		Vector2 p1 = new Vector2(min.x, min.y);
		// The four rectangle sides are tested in turn and the first hit returns. A degenerate
		// rectangle (min == max) still tests a zero-length side.
		Vector2 p2 = new Vector2(max.x, min.y);

		// If the bottom line of the rectangle intersects
		if (SegmentCollision(p1, p2))
			return true;

		p1.x = min.x;
		p1.y = max.y;
		p2.x = max.x;
		p2.y = max.y;

		// If the top line of the rectangle intersects
		if (SegmentCollision(p1, p2))
			return true;

		p1.x = min.x;
		p1.y = min.y;
		p2.x = min.x;
		p2.y = max.y;
		// If the left line of the rectangle intersects
		if (SegmentCollision(p1, p2))
			return true;

		p1.x = max.x;
		p1.y = min.y;
		p2.x = max.x;
		p2.y = max.y;
		// If the right line of the rectangle intersects
		if (SegmentCollision(p1, p2))
			return true;

		// If the segment is fully inside
		if (IsInside(min, max))
			return true;

		return false;
	}

	// if P1 and P2 are on opposite sides of A and B
	// and A and B are on opposite sides of P1 and P2
	// ie. the two lines intersect
	public bool SegmentCollision(Vector2 start, Vector2 end)
	{
		// These are the signs of each endpoint relative to this segment's line. Zero counts as
		// touching here, so an endpoint on the line passes.
		float startSide = (m_Start.x - m_End.x) * (start.y - m_Start.y) - (m_Start.y - m_End.y) * (start.x - m_Start.x),
			  endSide = (m_Start.x - m_End.x) * (end.y - m_Start.y) - (m_Start.y - m_End.y) * (end.x - m_Start.x);
		bool crossesSegmentLine = ((startSide <= 0 && endSide >= 0) || (startSide >= 0 && endSide <= 0));

		if (crossesSegmentLine)
		{
			float segmentEndSide = (end.x - start.x) * (m_End.y - end.y) - (end.y - start.y) * (m_End.x - end.x),
				  segmentStartSide = (end.x - start.x) * (m_Start.y - end.y) - (end.y - start.y) * (m_Start.x - end.x);
			// The second test uses strict inequalities, so touching only at this segment's
			// endpoint is not a hit.
			return ((segmentEndSide < 0 && segmentStartSide > 0) || (segmentEndSide > 0 && segmentStartSide < 0));
		}
		return (false);
	}

	private bool IsInside(Vector3 min, Vector3 max)
	{
		// If the start point is outside the rectangle
		if (m_Start.x <= min.x || m_Start.x >= max.x || m_Start.y <= min.y || m_Start.y >= max.y)
			return (false);
		// If the end point is outside the rectangle
		if (m_End.x <= min.x || m_End.x >= max.x || m_End.y <= min.y || m_End.y >= max.y)
			return (false);
		return (true);
	}
}
