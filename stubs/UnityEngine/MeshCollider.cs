// Stand-in for the engine's MeshCollider: a collider shaped by a mesh, tested by rays through the box around
// the mesh's vertices placed by the transform.
namespace UnityEngine
{
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;

		public override Bounds bounds
		{
			get
			{
				if (sharedMesh == null)
					return new Bounds(transform.position, Vector3.zero);
				return Mesh.BoundsOf(sharedMesh.m_Vertices, transform);
			}
		}
	}
}
