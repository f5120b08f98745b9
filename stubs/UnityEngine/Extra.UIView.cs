// Stand-in for the UnityEngine members the UI kit's views call: Component.renderer (the old
// shortcut to the object's Renderer), and CombineInstance with Mesh.CombineMeshes, which joins the
// given meshes' vertices, UVs, colours and triangles into one mesh (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Component
	{
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
	}

	public partial struct CombineInstance
	{
		public Mesh mesh { get; set; }
	}

	public sealed partial class Mesh
	{
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			var combinedVertices = new List<Vector3>();
			var combinedUVs = new List<Vector2>();
			var combinedColors = new List<Color>();
			var combinedTriangles = new List<int>();

			foreach (CombineInstance instance in combine)
			{
				if (instance.mesh == null) continue;
				int offset = combinedVertices.Count;
				combinedVertices.AddRange(instance.mesh.vertices);
				combinedUVs.AddRange(instance.mesh.uv);
				combinedColors.AddRange(instance.mesh.colors);
				foreach (int index in instance.mesh.triangles)
					combinedTriangles.Add(index + offset);
			}

			vertices = combinedVertices.ToArray();
			uv = combinedUVs.ToArray();
			colors = combinedColors.ToArray();
			triangles = combinedTriangles.ToArray();
			RecalculateBounds();
		}
	}
}
