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
		// Slope of the line running from the left offset to the right offset across the mesh
		// width, with offsets counted in 32-unit rows. For example, left 0, right 2 and width 128
		// give 0.5, so the line is 32 high at x = 64.
		this.m_Coef = (this.m_RightOffset - this.m_LeftOffset) * 32f / (this.m_TargetBounds.extents.x * 2f);
		if (this.m_LeftOffset >= this.m_RightOffset)
		{
			this.m_TargetZ = base.gameObject.transform.position.z - this.m_RightOffset;
		}
		else
		{
			this.m_TargetZ = base.gameObject.transform.position.z + this.m_LeftOffset;
		}
		// The values are computed once here. SetZOffsets called later does not update the slope or
		// the target z.
		base.enabled = false;
	}

	public void SetZOffsets(float leftOffset, float rightOffset)
	{
		this.m_LeftOffset = leftOffset;
		this.m_RightOffset = rightOffset;
	}

	public float GetCorrectedZ()
	{
		// Goes 0.01 past the target so the object draws in front of it.
		return this.m_TargetZ - 0.01f;
	}

	/// <summary>
	/// First a box test with a 0.5 margin, using the object's edge on the side of the larger
	/// offset. Then the object's centre x is checked against the sloped line; the object is inside
	/// when its height above the mesh bottom is at or below the line.
	/// </summary>
	public bool IsInside(MovingObject obj)
	{
		float num = 0.5f;
		float num2 = obj.GetComponent<Renderer>().bounds.extents.x;
		float num3;
		if (this.m_LeftOffset >= this.m_RightOffset)
		{
			num3 = obj.transform.position.x + num2 - base.transform.position.x - this.m_TargetBounds.min.x;
		}
		else
		{
			num3 = obj.transform.position.x - num2 - base.transform.position.x - this.m_TargetBounds.min.x;
		}
		float num4 = obj.transform.position.y - base.transform.position.y - this.m_TargetBounds.min.y;
		if (num3 < -num || num3 > this.m_TargetBounds.extents.x * 2f + num || num4 < -num || num4 > this.m_TargetBounds.extents.y * 2f + num)
		{
			return false;
		}
		num3 = obj.transform.position.x - base.transform.position.x - this.m_TargetBounds.min.x;
		float num5 = this.m_Coef * num3 + this.m_LeftOffset * 32f;
		return num4 <= num5;
	}

	public bool IsHelicopterInside(Helicopter obj)
	{
		float num = 0.5f;
		float widthExtent = obj.GetWidthExtent();
		float num2;
		if (this.m_LeftOffset >= this.m_RightOffset)
		{
			num2 = obj.transform.position.x + widthExtent - base.transform.position.x - this.m_TargetBounds.min.x;
		}
		else
		{
			num2 = obj.transform.position.x - widthExtent - base.transform.position.x - this.m_TargetBounds.min.x;
		}
		float num3 = obj.transform.position.y - base.transform.position.y - this.m_TargetBounds.min.y;
		if (num2 < -num || num2 > this.m_TargetBounds.extents.x * 2f + num || num3 < -num || num3 > this.m_TargetBounds.extents.y * 2f + num)
		{
			return false;
		}
		num2 = obj.transform.position.x - base.transform.position.x - this.m_TargetBounds.min.x;
		float num4 = this.m_Coef * num2 + this.m_LeftOffset * 32f;
		return num3 <= num4;
	}
}
