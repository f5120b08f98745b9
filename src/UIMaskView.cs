/*
 * A mask view that loads its material from Resources on Awake, on redraw and on factory creation.
 * It pushes its mesh and collider back by _removeDepth, and a factory-made mask ignores touches.
 */
using UnityEngine;

public class UIMaskView : UIView {
	/// <summary>
	/// The mesh offset and the collider center both use the negated value, so 5 places both at z
	/// -5.
	/// </summary>
	[SerializeField]
	private float _removeDepth;

	private void CustomInit() {
        easyMaterial = Resources.Load("Material/UIMaskViewMaterial") as Material;
	}

	protected new void Awake() {
		base.Awake ();
		CustomInit ();
	}

	[ContextMenu ("RedrawObject %w")]
	public override void Redraw() {
		base.Redraw();
		CustomInit ();
	}

	public override void RedrawObjectForKitMaker() {
		base.RedrawObjectForKitMaker();
		CustomInit ();
		isUserInteractive = false;
	}

	protected override void MakeMeshData() {
		// This is set before the base call so the offset is already in place when the mesh is
		// built.
		_viewOffsetZ = -_removeDepth;
		base.MakeMeshData ();
		// Boundsのz成分を0にしてImageLabelのカリングをうまくいくようにする
		Bounds b = easyMesh.bounds;
		Vector3 min = easyMesh.bounds.min;
		Vector3 max = easyMesh.bounds.max;
		max.z = 0;
		min.z = 0;
		b.max = max;
		b.min = min;
		easyMesh.bounds = b;

		// The collider is rebuilt after the mesh so that its center z matches the offset.
		ChangeBoxColider ();
	}

	protected override void ChangeBoxColider() {
		base.ChangeBoxColider ();
		Vector3 c = _boxCollider.center;
		c.z = -_removeDepth;
		_boxCollider.center = c;
	}

	protected override Color[] MakeMeshColors() {
        SetRendererState();
        return null;
    }
}
