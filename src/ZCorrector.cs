/*
 * Marks a sloped region of a mesh where moving objects take a corrected depth. Start caches the
 * mesh bounds, the slope and the target z, then disables itself. The inside tests check a position
 * against the bounds with a margin and then against the slope line, and GetCorrectedZ gives the
 * depth to apply.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Decor/ZCorrector")]
public class ZCorrector : MonoBehaviour
{
	private float m_TargetZ;

	private Bounds m_TargetBounds;

	private float m_Coef;

	public float m_LeftOffset;

	public float m_RightOffset;

	private void Start()
	{
		Mesh mesh = base.GetComponent<MeshFilter>().mesh;
		this.m_TargetBounds = mesh.bounds;
		// Slope across the mesh width: offsets 0 and 2 on a 64-wide mesh give (2 - 0) * 32 / 64 =
		// 1.
		this.m_Coef = (this.m_RightOffset - this.m_LeftOffset) * 32f / (this.m_TargetBounds.extents.x * 2f);
		if (this.m_LeftOffset >= this.m_RightOffset)
		{
			this.m_TargetZ = base.gameObject.transform.position.z - this.m_RightOffset;
		}
		else
		{
			this.m_TargetZ = base.gameObject.transform.position.z + this.m_LeftOffset;
		}
		base.enabled = false;
	}

	/// <summary>
	/// The offsets only matter if set before Start, since slope and target z are computed once
	/// there.
	/// </summary>
	public void SetZOffsets(float leftOffset, float rightOffset)
	{
		this.m_LeftOffset = leftOffset;
		this.m_RightOffset = rightOffset;
	}

	public float GetCorrectedZ()
	{
		return this.m_TargetZ - 0.01f;
	}

	public bool IsInside(MovingObject movingObject)
	{
		float margin = 0.5f;
		float widthExtent = movingObject.GetComponent<Renderer>().bounds.extents.x;
		float localX;
		if (this.m_LeftOffset >= this.m_RightOffset)
		{
			// The bounds check uses the object's right edge when the left offset is the larger and
			// its left edge otherwise.
			localX = movingObject.transform.position.x + widthExtent - base.transform.position.x - this.m_TargetBounds.min.x;
		}
		else
		{
			localX = movingObject.transform.position.x - widthExtent - base.transform.position.x - this.m_TargetBounds.min.x;
		}
		float localY = movingObject.transform.position.y - base.transform.position.y - this.m_TargetBounds.min.y;
		if (localX < -margin || localX > this.m_TargetBounds.extents.x * 2f + margin || localY < -margin || localY > this.m_TargetBounds.extents.y * 2f + margin)
		{
			return false;
		}
		// The centre x is then tested against the line: with slope 1 and left offset 0, an object
		// 32 in is inside if its y is at most 32.
		localX = movingObject.transform.position.x - base.transform.position.x - this.m_TargetBounds.min.x;
		float lineY = this.m_Coef * localX + this.m_LeftOffset * 32f;
		return localY <= lineY;
	}

	public bool IsHelicopterInside(Helicopter helicopter)
	{
		float margin = 0.5f;
		float widthExtent = helicopter.GetWidthExtent();
		float localX;
		if (this.m_LeftOffset >= this.m_RightOffset)
		{
			localX = helicopter.transform.position.x + widthExtent - base.transform.position.x - this.m_TargetBounds.min.x;
		}
		else
		{
			localX = helicopter.transform.position.x - widthExtent - base.transform.position.x - this.m_TargetBounds.min.x;
		}
		float localY = helicopter.transform.position.y - base.transform.position.y - this.m_TargetBounds.min.y;
		if (localX < -margin || localX > this.m_TargetBounds.extents.x * 2f + margin || localY < -margin || localY > this.m_TargetBounds.extents.y * 2f + margin)
		{
			return false;
		}
		localX = helicopter.transform.position.x - base.transform.position.x - this.m_TargetBounds.min.x;
		float lineY = this.m_Coef * localX + this.m_LeftOffset * 32f;
		return localY <= lineY;
	}
}
