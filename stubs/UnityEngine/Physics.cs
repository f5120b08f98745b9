// Stand-in for Unity's colliders: they keep their shapes; there is no physics.
namespace UnityEngine
{
	public partial class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
	}

	public partial class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}

	public partial class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
	}

	public sealed partial class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
		public Vector2 offset { get; set; }
		/// <summary>
		/// Rotation is ignored here; Unity's bounds enclose the rotated box.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position + (Vector3)offset, Vector3.Scale(size, transform.lossyScale)); } }
	}
}
