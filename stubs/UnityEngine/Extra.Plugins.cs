// Stand-in for UnityEngine.Graphics, as the LWF text renderers call it: DrawMesh draws nothing.
namespace UnityEngine
{
	public static partial class Graphics
	{
		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera = null)
		{
		}
	}
}
