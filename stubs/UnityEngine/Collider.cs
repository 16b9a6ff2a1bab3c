// Stand-in for the engine's Collider and BoxCollider: a box in world space (centre and size through the
// transform) that a ray is tested against for real, as the GUI's buttons and the in-game clicks are.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;

		public virtual Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			float distance;
			if (!enabled || !gameObject.activeInHierarchy || !bounds.IntersectRay(ray, out distance) || distance > maxDistance)
				return false;
			hitInfo.collider = this;
			hitInfo.distance = distance;
			hitInfo.point = ray.GetPoint(distance);
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				Vector3 scale = transform.lossyScale;
				Vector3 worldSize = new Vector3(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), Mathf.Abs(size.z * scale.z));
				return new Bounds(transform.TransformPoint(center), worldSize);
			}
		}
	}
}
