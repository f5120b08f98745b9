/*
 * The base view of the UI kit: a sized rectangle around an anchor point with a background colour
 * and an alpha that multiplies down to the views below it. It builds its quad into a Mesh through
 * the MakeMesh hooks that subclasses override, keeps a box collider over its rectangle, hands touches
 * to its gesture recognizers, and runs its animations over game time while UIViewGlobalSetting
 * calls OnUpdate and OnLateUpdate on it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Unity adds a MeshFilter, a MeshRenderer and a BoxCollider with this component, so renderer,
/// easyMesh and ChangeBoxColider find their parts; the null checks still cover a part that has been
/// removed.
/// </summary>
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
[RequireComponent(typeof(BoxCollider))]
public class UIView : MonoBehaviour
{
	/// <summary>
	/// Curve choice handed to each UIViewAnimationInfo; every Change...Animation method defaults to
	/// Linear.
	/// </summary>
	public enum AnimationCurveOption
	{
		Linear,
		EaseIn,
		EaseOut,
	}

	/// <summary>
	/// Tens digit: vertical position (1 top, 2 middle, 3 bottom); ones digit: horizontal position
	/// (1 left, 2 center, 3 right).
	/// </summary>
	public enum AnchorPoint
	{
		/// <summary>
		/// 22 gives horizontal index 22 % 10 - 1 = 1 and vertical index 22 / 10 - 1 = 1, both
		/// factors 0.5, so a 100 x 50 view spans -50..50 by -25..25 around its transform.
		/// </summary>
		MiddleCenter = 22,
		/// <summary>
		/// 31 gives horizontal index 0 (anchorFactor 0, so minX 0) and vertical index 2
		/// (anchorFactorInv 0, so minY 0), so the rectangle grows right and up from the transform
		/// position.
		/// </summary>
		BottomLeft = 31,
	}

	// Offset of the rectangle's left (or bottom) edge from the anchor, as a share of the size.
	protected static readonly float[] anchorFactor = { 0f, 0.5f, 1f };
	/// <summary>
	/// Used for the vertical axis because index 0 means top: a top anchor with height 100 gives
	/// minY = -100, so the rectangle hangs below the anchor.
	/// </summary>
	protected static readonly float[] anchorFactorInv = { 1f, 0.5f, 0f };

	/// <summary>
	/// Per-frame driver shared by every view; MakeGlobalSetting fills it once, and views join or
	/// leave it as they gain or lose work.
	/// </summary>
	private static UIViewGlobalSetting _globalSetting = null;

	/// <summary>
	/// Writing the width property rebuilds mesh and collider; writing this field directly, as the
	/// Inspector does, shows only after Redraw.
	/// </summary>
	[SerializeField]
	protected float _width = 100f;
	[SerializeField]
	protected float _height = 100f;
	/// <summary>
	/// Read through AnchorHorizontalIndex and AnchorVerticalIndex, so the value must keep both
	/// digits in 1..3.
	/// </summary>
	[SerializeField]
	protected AnchorPoint _anchorPoint = AnchorPoint.BottomLeft;
	[SerializeField]
	protected Color _backgroundColor = Color.white;
	/// <summary>
	/// The view's own alpha; MakeMeshColors multiplies it with _parentAlpha and the background
	/// alpha.
	/// </summary>
	[SerializeField]
	protected float _alpha = 1f;
	/// <summary>
	/// Drives both the collider's enabled flag and whether GetGestureRecognizers hands out any
	/// recognizers.
	/// </summary>
	[SerializeField]
	protected bool _isUserInteractive = true;
	/// <summary>
	/// Added to the x of the two top vertices only, making a parallelogram; the collider and
	/// isContainWithPosition still use the plain rectangle.
	/// </summary>
	[SerializeField]
	protected float _skew = 0f;
	/// <summary>
	/// Z of all four base vertices, which lets a view sit in front of or behind its siblings in
	/// local space.
	/// </summary>
	[SerializeField]
	protected float _viewOffsetZ = 0f;
	/// <summary>
	/// Free integer tag found by GetComponentInChildrenWithMarker; UITableViewEmblemsCell stores a
	/// button's list index here.
	/// </summary>
	[SerializeField]
	private int _marker = 0;
	/// <summary>
	/// Only read and written through isUIKitMainObject here, apart from RedrawObjectForKitMaker
	/// setting it to true.
	/// </summary>
	[SerializeField]
	private bool _isUIKitMainObject = true;

	/// <summary>
	/// Cached product of the alphas of all ancestor views; GetParentAlpha sets it in Awake and
	/// Redraw, and an ancestor's alpha setter pushes new values down.
	/// </summary>
	protected float _parentAlpha = 1f;
	/// <summary>
	/// The full texture, 0..1 on both axes, unless a subclass narrows it before MakeMeshUVs runs.
	/// </summary>
	protected Vector2 _uvBottomLeft = new Vector2(0f, 0f);
	protected Vector2 _uvTopRight = new Vector2(1f, 1f);
	protected BoxCollider _boxCollider = null;

	/// <summary>
	/// Names of properties to refresh in OnLateUpdate; being a set, marking one name twice in a
	/// frame runs its update once.
	/// </summary>
	protected HashSet<string> _needUpdateProperty = new HashSet<string>();
	/// <summary>
	/// Handlers by property name; a marked name with no entry here is dropped in OnLateUpdate
	/// without effect.
	/// </summary>
	protected Dictionary<string, UpdatePropertyData> _updatePropertyDatas = new Dictionary<string, UpdatePropertyData>();

	/// <summary>
	/// Running animations, including PerformEvent delays; while it is non-empty the view stays
	/// registered with the global setting.
	/// </summary>
	private List<UIViewAnimationInfo> _animationInfoList = new List<UIViewAnimationInfo>();
	private List<UIGestureRecognizer> _gestureRecognizerList = new List<UIGestureRecognizer>();
	private Camera _camera = null;

	/// <summary>
	/// Scales Time.deltaTime for animations and ClipAnimationUpdate: 2 runs twice as fast, 0
	/// freezes them while the view stays registered.
	/// </summary>
	public float animationSpeed = 1f;

	#region Property
	protected Transform _transformRef
	{
		get { return transform; }
	}

	/// <summary>
	/// A subclass that returns true stays registered for OnUpdate and OnLateUpdate even with no
	/// animations or pending properties.
	/// </summary>
	protected virtual bool _dontStopUpdate
	{
		get { return false; }
	}

	/// <summary>
	/// The first lookup is cached; GetComponentInParent also checks this object, and Camera.main is
	/// the fallback. Unity's null test sends a destroyed camera back through the lookup, and
	/// RedrawObjectForCamera clears the cache.
	/// </summary>
	public Camera _myCamera
	{
		get
		{
			if (_camera == null)
			{
				_camera = GetComponentInParent<Camera>();
				if (_camera == null)
					_camera = Camera.main;
			}
			return _camera;
		}
	}

	/// <summary>
	/// The equality test skips rebuilding when nothing changed; any real change clears and rebuilds
	/// the whole mesh, so a size animation rebuilds it every frame.
	/// </summary>
	public float width
	{
		get { return _width; }
		set
		{
			if (_width != value)
			{
				_width = value;
				ChangeViewSize();
			}
		}
	}

	public float height
	{
		get { return _height; }
		set
		{
			if (_height != value)
			{
				_height = value;
				ChangeViewSize();
			}
		}
	}

	/// <summary>
	/// Moves the rectangle relative to the transform, not the transform itself, and only the
	/// collider and mesh are redone.
	/// </summary>
	public AnchorPoint anchorPoint
	{
		get { return _anchorPoint; }
		set
		{
			if (_anchorPoint != value)
			{
				_anchorPoint = value;
				ChangeAnchorPoint();
			}
		}
	}

	public Color backgroundColor
	{
		get { return _backgroundColor; }
		set
		{
			if (_backgroundColor != value)
			{
				_backgroundColor = value;
				ChangeColor();
			}
		}
	}

	/// <summary>
	/// Besides recolouring this mesh, the new product reaches every descendant view's cached
	/// _parentAlpha.
	/// </summary>
	public float alpha
	{
		get { return _alpha; }
		set
		{
			if (_alpha != value)
			{
				_alpha = value;
				ChangeColor();
				ApplyParentAlphaToSubViews();
			}
		}
	}

	/// <summary>
	/// No equality test, so Awake and Redraw use it to push the serialized value onto the collider;
	/// with the collider off Unity sends no mouse messages.
	/// </summary>
	public bool isUserInteractive
	{
		get { return _isUserInteractive; }
		set
		{
			_isUserInteractive = value;
			if (_boxCollider != null)
				_boxCollider.enabled = value;
		}
	}

	public int marker
	{
		get { return _marker; }
		set { _marker = value; }
	}

	public bool isUIKitMainObject
	{
		get { return _isUIKitMainObject; }
		set { _isUIKitMainObject = value; }
	}

	/// <summary>
	/// True also while a PerformEvent delay is pending, since those are animation entries too.
	/// </summary>
	public bool isAnimationPlaying
	{
		get { return _animationInfoList.Count > 0; }
	}

	/// <summary>
	/// Goes through the shared material, so a change made through it shows on every renderer using
	/// the same material.
	/// </summary>
	public Material easyMaterial
	{
		get { return renderer.sharedMaterial; }
		set { renderer.sharedMaterial = value; }
	}

	/// <summary>
	/// Creates an empty Mesh on first use and stores it in the filter, so all mesh code here works
	/// on that one object, which Dealloc destroys.
	/// </summary>
	public Mesh easyMesh
	{
		get
		{
			MeshFilter meshFilter = GetComponent<MeshFilter>();
			if (meshFilter == null)
				return null;
			if (meshFilter.sharedMesh == null)
				meshFilter.sharedMesh = new Mesh();
			return meshFilter.sharedMesh;
		}
	}
	#endregion

	#region Life Cycle
	/// <summary>
	/// Collider first so isUserInteractive can toggle it; parent alpha before MakeMeshData so the
	/// first colours include it; CheckUpdateState last so animations added by AnimationAwake get
	/// the view registered.
	/// </summary>
	protected virtual void Awake()
	{
		if (_boxCollider == null)
			_boxCollider = GetComponent<BoxCollider>();
		isUserInteractive = _isUserInteractive;

		_parentAlpha = GetParentAlpha();
		AnimationAwake();
		ChangeBoxColider();
		MakeMeshData();
		CheckUpdateState();
	}

	/// <summary>
	/// Registers again when the object becomes active while animations, pending properties or
	/// _dontStopUpdate still need per-frame calls.
	/// </summary>
	protected virtual void OnEnable()
	{
		CheckUpdateState();
	}

	private void OnDestroy()
	{
		Dealloc();
	}

	protected virtual void AnimationAwake()
	{
	}

	/// <summary>
	/// Unregisters from the global setting and destroys the mesh that easyMesh created; overrides
	/// should call this so neither is left behind.
	/// </summary>
	protected virtual void Dealloc()
	{
		UIViewGlobalSetting.RemoveView(this);

		MeshFilter meshFilter = GetComponent<MeshFilter>();
		if (meshFilter != null && meshFilter.sharedMesh != null)
			RemoveObject(meshFilter.sharedMesh);
	}

	/// <summary>
	/// Unity's Destroy runs at the end of the frame, so the object is still usable for the rest of
	/// this call.
	/// </summary>
	protected void RemoveObject(UnityEngine.Object removeObject)
	{
		if (removeObject != null)
			Destroy(removeObject);
	}
	#endregion

	#region Redraw
	/// <summary>
	/// Reloads collider, interaction flag and parent alpha before rebuilding, so values written
	/// straight into fields show; "%w" is Unity's editor shortcut syntax for Ctrl/Cmd+W.
	/// </summary>
	[ContextMenu("RedrawObject %w")]
	public virtual void Redraw()
	{
		if (_boxCollider == null)
			_boxCollider = GetComponent<BoxCollider>();
		isUserInteractive = _isUserInteractive;
		_parentAlpha = GetParentAlpha();

		ChangeBoxColider();
		RemoveMeshData();
		MakeMeshData();
	}

	/// <summary>
	/// Unlike Redraw it does not refetch the collider, reapply interaction or reread parent alpha;
	/// it marks the view as a main object and rebuilds.
	/// </summary>
	public virtual void RedrawObjectForKitMaker()
	{
		_isUIKitMainObject = true;
		ChangeBoxColider();
		RemoveMeshData();
		MakeMeshData();
	}

	/// <summary>
	/// Clearing the cache makes the next _myCamera read look the camera up again, and the rebuild
	/// lets any MakeMesh override that reads it use the new one.
	/// </summary>
	public virtual void RedrawObjectForCamera()
	{
		_camera = null;
		RemoveMeshData();
		MakeMeshData();
	}

	/// <summary>
	/// A size change moves every vertex and the collider, so both are redone with a full clear and
	/// rebuild.
	/// </summary>
	protected virtual void ChangeViewSize()
	{
		ChangeBoxColider();
		RemoveMeshData();
		MakeMeshData();
	}

	protected virtual void ChangeAnchorPoint()
	{
		ChangeBoxColider();
		UpdateMeshData();
	}

	/// <summary>
	/// Subclasses can override to patch the mesh in place; the base clears it and builds it again.
	/// </summary>
	protected virtual void UpdateMeshData()
	{
		RemoveMeshData();
		MakeMeshData();
	}

	/// <summary>
	/// The center shifts the box so it covers the same rectangle as MakeMeshVertices, which is
	/// built around the anchor rather than centred on the transform.
	/// </summary>
	protected virtual void ChangeBoxColider()
	{
		if (_boxCollider == null)
			_boxCollider = GetComponent<BoxCollider>();
		if (_boxCollider == null)
			return;

		_boxCollider.size = new Vector3(_width, _height, 1f);
		// BottomLeft 100 x 100: x = 100 * (1 - 0.5) = 50 and y = 100 * (1 - 0.5) = 50, the middle
		// of the 0..100 quad; MiddleCenter gives 0, 0.
		_boxCollider.center = new Vector3(_width * (anchorFactorInv[AnchorHorizontalIndex()] - 0.5f), _height * (anchorFactor[AnchorVerticalIndex()] - 0.5f));
	}

	/// <summary>
	/// Rewrites the mesh colours only; when the colours no longer match the vertices (a label with
	/// shadow copies) the whole mesh is rebuilt.
	/// </summary>
	protected void ChangeColor()
	{
		// Null only when no MeshFilter is present; then no colours are made and SetRendererState
		// does not run.
		Mesh mesh = easyMesh;
		if (mesh == null)
			return;

		Color[] colors = MakeMeshColors();
		if (colors == null)
			return;

		// Matching lengths allow a colour-only update; a mismatch would be rejected by the mesh,
		// so the full rebuild makes vertices and colours agree again.
		if (colors.Length == mesh.vertices.Length)
			mesh.colors = colors;
		else
			UpdateMeshData();
	}

	/// <summary>
	/// Hides the renderer when any of the three alpha factors is exactly zero; it runs from
	/// MakeMeshColors, so every colour refresh updates it.
	/// </summary>
	protected virtual void SetRendererState()
	{
		renderer.enabled = !(_alpha == 0f || _parentAlpha == 0f || _backgroundColor.a == 0f);
	}
	#endregion

	#region Mesh
	/// <summary>
	/// Vertices are set before triangles so the indices point at existing vertices; an override
	/// returning null becomes an empty array, and RecalculateBounds keeps culling correct for the
	/// new size.
	/// </summary>
	protected virtual void MakeMeshData()
	{
		Mesh mesh = easyMesh;
		if (mesh == null)
			return;

		mesh.vertices = MakeMeshVertices() ?? new Vector3[0];
		mesh.uv = MakeMeshUVs() ?? new Vector2[0];
		mesh.colors = MakeMeshColors() ?? new Color[0];
		mesh.triangles = MakeMeshTriangles() ?? new int[0];
		mesh.RecalculateBounds();
	}

	/// <summary>
	/// Clearing drops the old triangles first, so vertex arrays of a different length can be
	/// assigned in the next MakeMeshData.
	/// </summary>
	protected void RemoveMeshData()
	{
		Mesh mesh = easyMesh;
		if (mesh != null)
			mesh.Clear();
	}

	/// <summary>
	/// Order is bottom-left, top-left, top-right, bottom-right. MiddleCenter 100 x 50 gives minX
	/// -50, minY -25, maxX 50, maxY 25; skew 10 moves the top pair to x -40 and 60.
	/// </summary>
	protected virtual Vector3[] MakeMeshVertices()
	{
		float minX = -_width * anchorFactor[AnchorHorizontalIndex()];
		float minY = -_height * anchorFactorInv[AnchorVerticalIndex()];
		float maxX = minX + _width;
		float maxY = minY + _height;

		Vector3[] vertices = new Vector3[4];
		vertices[0] = new Vector3(minX, minY, _viewOffsetZ);
		vertices[1] = new Vector3(minX + _skew, maxY, _viewOffsetZ);
		vertices[2] = new Vector3(maxX + _skew, maxY, _viewOffsetZ);
		vertices[3] = new Vector3(maxX, minY, _viewOffsetZ);
		return vertices;
	}

	/// <summary>
	/// Same corner order as the vertices, so UV corners map onto the matching quad corners.
	/// </summary>
	protected virtual Vector2[] MakeMeshUVs()
	{
		Vector2[] uvs = new Vector2[4];
		uvs[0] = new Vector2(_uvBottomLeft.x, _uvBottomLeft.y);
		uvs[1] = new Vector2(_uvBottomLeft.x, _uvTopRight.y);
		uvs[2] = new Vector2(_uvTopRight.x, _uvTopRight.y);
		uvs[3] = new Vector2(_uvTopRight.x, _uvBottomLeft.y);
		return uvs;
	}

	/// <summary>
	/// Colours change, so the renderer's enabled flag is refreshed before they are built.
	/// </summary>
	protected virtual Color[] MakeMeshColors()
	{
		SetRendererState();

		Color[] colors = new Color[4];
		for (int i = 0; i < colors.Length; i++)
		{
			colors[i] = _backgroundColor;
			// RGB is copied as is; alpha is the product, for example 0.8 background * 0.5 parent *
			// 0.5 own = 0.2.
			colors[i].a = _backgroundColor.a * _parentAlpha * _alpha;
		}
		return colors;
	}

	/// <summary>
	/// Two triangles covering the quad, wound clockwise as seen by a camera looking along +z, which
	/// Unity draws as front faces.
	/// </summary>
	protected virtual int[] MakeMeshTriangles()
	{
		return new int[] { 0, 1, 2, 0, 2, 3 };
	}

	/// <summary>
	/// Ones digit minus one, giving 0..2 for the documented digits: left, center, right.
	/// </summary>
	private int AnchorHorizontalIndex()
	{
		return (int)_anchorPoint % 10 - 1;
	}

	/// <summary>
	/// Tens digit minus one, giving 0..2 for the documented digits: top, middle, bottom.
	/// </summary>
	private int AnchorVerticalIndex()
	{
		return (int)_anchorPoint / 10 - 1;
	}
	#endregion

	#region Alpha
	/// <summary>
	/// Searches upward from the parent, so objects without a view in between are skipped. It reads
	/// the parent's cached values: parent alpha 0.5 with its own parent alpha 0.8 gives 0.4,
	/// correct only if the parent was updated first.
	/// </summary>
	private float GetParentAlpha()
	{
		Transform parent = _transformRef.parent;
		UIView parentView = parent != null ? parent.GetComponentInParent<UIView>() : null;
		if (parentView == null)
			return 1f;
		return parentView._alpha * parentView._parentAlpha;
	}

	// Views come parents first, so each one reads an already updated parent.
	private void ApplyParentAlphaToSubViews()
	{
		// GetComponentsInChildren also returns this object, hence the skip; passing true reaches
		// inactive children as well.
		foreach (UIView subView in GetComponentsInChildren<UIView>(true))
		{
			if (subView == this)
				continue;

			float parentAlpha = subView.GetParentAlpha();
			// Only views whose product changed get recoloured, so unaffected branches skip the
			// mesh work.
			if (subView._parentAlpha != parentAlpha)
			{
				subView._parentAlpha = parentAlpha;
				subView.ChangeColor();
			}
		}
	}
	#endregion

	#region Search
	/// <summary>
	/// Returns the first match in GetComponentsInChildren order, never this view itself; type
	/// narrows the search to a subclass, and a type that is not a view never matches because the
	/// cast yields null.
	/// </summary>
	public UIView GetComponentInChildrenWithMarker(int marker, bool includeInactive = false, Type type = null)
	{
		foreach (Component component in GetComponentsInChildren(type ?? typeof(UIView), includeInactive))
		{
			UIView view = component as UIView;
			if (view != null && view != this && view._marker == marker)
				return view;
		}
		return null;
	}

	/// <summary>
	/// The point is taken in world space at the view's own depth and converted to local space, so
	/// transform scale and rotation are handled; edges count as inside, and skew is ignored.
	/// </summary>
	public bool isContainWithPosition(Vector2 position)
	{
		Vector3 localPosition = _transformRef.InverseTransformPoint(new Vector3(position.x, position.y, _transformRef.position.z));
		float minX = -_width * anchorFactor[AnchorHorizontalIndex()];
		float minY = -_height * anchorFactorInv[AnchorVerticalIndex()];

		return minX <= localPosition.x && localPosition.x <= minX + _width && minY <= localPosition.y && localPosition.y <= minY + _height;
	}
	#endregion

	#region Update
	/// <summary>
	/// Reuses a setting object already in the scene, otherwise creates one that survives scene
	/// loads; if it is destroyed, Unity's null test makes the next call look it up again.
	/// </summary>
	private static void MakeGlobalSetting()
	{
		if (_globalSetting != null)
			return;

		_globalSetting = FindObjectOfType<UIViewGlobalSetting>();
		if (_globalSetting == null)
		{
			GameObject settingObject = new GameObject("UIViewGlobalSetting");
			DontDestroyOnLoad(settingObject);
			_globalSetting = settingObject.AddComponent<UIViewGlobalSetting>();
		}
	}

	/// <summary>
	/// Registers only when there is per-frame work; called after each animation is added and on
	/// Awake and OnEnable.
	/// </summary>
	private void CheckUpdateState()
	{
		if (_animationInfoList.Count > 0 || _needUpdateProperty.Count > 0 || _dontStopUpdate)
		{
			MakeGlobalSetting();
			UIViewGlobalSetting.AddView(this);
		}
	}

	/// <summary>
	/// Works on a snapshot because end delegates may add or stop animations; the Contains test
	/// skips entries stopped by an earlier delegate in the same pass.
	/// </summary>
	public virtual void OnUpdate()
	{
		float deltaTime = Time.deltaTime * animationSpeed;

		UIViewAnimationInfo[] animationInfos = _animationInfoList.ToArray();
		for (int i = 0; i < animationInfos.Length; i++)
		{
			if (!_animationInfoList.Contains(animationInfos[i]))
				continue;

			if (animationInfos[i].CalculateAnimation(deltaTime))
			{
				// Removed before its end delegate runs, so the delegate can start a new animation
				// or read isAnimationPlaying without seeing the finished one.
				_animationInfoList.Remove(animationInfos[i]);
				animationInfos[i].CallAnimationEndDelegate();
			}
		}

		// Hook for subclasses, given the same speed-scaled time as the animations.
		ClipAnimationUpdate(deltaTime);
	}

	protected virtual void ClipAnimationUpdate(float deltaTime)
	{
	}

	/// <summary>
	/// Takes a copy of the names and clears the set before running the updates, so an update that
	/// marks a property again is kept for the next frame instead of being wiped.
	/// </summary>
	public void OnLateUpdate()
	{
		if (_needUpdateProperty.Count > 0)
		{
			string[] propertyNames = new string[_needUpdateProperty.Count];
			_needUpdateProperty.CopyTo(propertyNames);
			_needUpdateProperty.Clear();

			foreach (string propertyName in propertyNames)
			{
				UpdatePropertyData updatePropertyData;
				if (_updatePropertyDatas.TryGetValue(propertyName, out updatePropertyData))
					updatePropertyData.UpdateProperty();
			}
		}

		// Unregisters only after the updates, so a property marked again just now keeps the view
		// registered.
		if (_animationInfoList.Count == 0 && _needUpdateProperty.Count == 0 && !_dontStopUpdate)
			UIViewGlobalSetting.RemoveView(this);
	}
	#endregion

	#region Animation
	protected UIViewAnimationInfo[] AddAnimationInfo(UIViewAnimationInfo animationInfo)
	{
		return AddAnimationInfo(new UIViewAnimationInfo[] { animationInfo });
	}

	/// <summary>
	/// Returns the same array so the caller can hand it to StopAnimations later.
	/// </summary>
	protected UIViewAnimationInfo[] AddAnimationInfo(UIViewAnimationInfo[] animationInfos)
	{
		_animationInfoList.AddRange(animationInfos);
		CheckUpdateState();
		return animationInfos;
	}

	/// <summary>
	/// With isGoToEnd each animation takes its goal value at once and calls its end delegate (a
	/// PerformEvent is dropped); without it the animations stop where they are and call nothing.
	/// </summary>
	public void StopAllAnimation(bool isGoToEnd = true)
	{
		StopAnimations(isGoToEnd, _animationInfoList.ToArray());
	}

	/// <summary>
	/// Only entries still in the list are stopped, so finished or already stopped animations are
	/// ignored and never get a second end call.
	/// </summary>
	public void StopAnimations(bool isGoToEnd, UIViewAnimationInfo[] animationInfos)
	{
		if (animationInfos == null)
			return;

		List<UIViewAnimationInfo> stopInfos = new List<UIViewAnimationInfo>();
		foreach (UIViewAnimationInfo animationInfo in animationInfos)
		{
			if (_animationInfoList.Remove(animationInfo))
				stopInfos.Add(animationInfo);
		}

		if (!isGoToEnd)
			return;

		foreach (UIViewAnimationInfo animationInfo in stopInfos)
		{
			animationInfo.Stop();
			// After Stop, a zero-length step is used to apply the goal value (see the summary
			// above).
			animationInfo.CalculateAnimation(0f);
			animationInfo.CallAnimationEndDelegate();
		}
	}

	/// <summary>
	/// Wraps the action in a blank timed entry, so it follows animationSpeed and StopAllAnimation
	/// like other animations; a null action just waits out the delay.
	/// </summary>
	public UIViewAnimationInfo[] PerformEvent(Action performEvent, float delay = 0f, int repeatTime = 1)
	{
		return AddAnimationInfo(new UIViewAnimationInfo_Blank(delay, delegate () { if (performEvent != null) performEvent(); }, repeatTime));
	}

	// The delay is a double so that "delegate { }", which fits both delegates, takes the Action overload.
	public UIViewAnimationInfo[] PerformEvent(Action<UIView> performEvent, double delay = 0d, int repeatTime = 1)
	{
		return AddAnimationInfo(new UIViewAnimationInfo_Blank((float)delay, delegate () { if (performEvent != null) performEvent(this); }, repeatTime));
	}

	/// <summary>
	/// The start comes from the current local position, and each frame's value keeps the
	/// transform's existing z.
	/// </summary>
	public UIViewAnimationInfo[] ChangePositionAnimation(float duration, float goalX, float goalY, AnimationCurveOption animationCurveOption = AnimationCurveOption.Linear, UIViewAnimationInfo.AnimationCompleteDelegateMethod endCallback = null, UIViewAnimationInfo.ApplyAnimationDelegateMethod customApplyAnimationDelegate = null, int animationRepeatTime = 1)
	{
		Vector2 current = _transformRef.localPosition;
		return AddAnimationInfo(new UIViewAnimationInfo_Vector2(duration, current, new Vector2(goalX, goalY), ApplyPositionAnimation, animationCurveOption, endCallback, customApplyAnimationDelegate, animationRepeatTime));
	}

	public UIViewAnimationInfo[] ChangePositionAnimation(float duration, float goalX, float goalY, UIViewAnimationInfo.AnimationCompleteDelegateMethod complete)
	{
		return ChangePositionAnimation(duration, goalX, goalY, AnimationCurveOption.Linear, complete);
	}

	/// <summary>
	/// This overload animates z as well, from the current local z to goalZ.
	/// </summary>
	public UIViewAnimationInfo[] ChangePositionAnimation(float duration, float goalX, float goalY, float goalZ, AnimationCurveOption animationCurveOption = AnimationCurveOption.Linear, UIViewAnimationInfo.AnimationCompleteDelegateMethod animationCompleteDelegate = null, UIViewAnimationInfo.ApplyAnimationDelegateMethod customApplyAnimationDelegate = null, int animationRepeatTime = 1)
	{
		return AddAnimationInfo(new UIViewAnimationInfo_Vector3(duration, _transformRef.localPosition, new Vector3(goalX, goalY, goalZ), ApplyPosition3Animation, animationCurveOption, animationCompleteDelegate, customApplyAnimationDelegate, animationRepeatTime));
	}

	/// <summary>
	/// Scale z is left as it is each frame.
	/// </summary>
	public UIViewAnimationInfo[] ChangeScaleAnimation(float duration, float goalX, float goalY, AnimationCurveOption animationCurveOption = AnimationCurveOption.Linear, UIViewAnimationInfo.AnimationCompleteDelegateMethod animationCompleteDelegate = null, UIViewAnimationInfo.ApplyAnimationDelegateMethod customApplyAnimationDelegate = null, int animationRepeatTime = 1)
	{
		Vector2 current = _transformRef.localScale;
		return AddAnimationInfo(new UIViewAnimationInfo_Vector2(duration, current, new Vector2(goalX, goalY), ApplyScaleAnimation, animationCurveOption, animationCompleteDelegate, customApplyAnimationDelegate, animationRepeatTime));
	}

	/// <summary>
	/// Width and height run as two float animations; the end delegate goes with the height, which
	/// runs last in a frame.
	/// </summary>
	public UIViewAnimationInfo[] ChangeSizeAnimation(float duration, float goalWidth, float goalHeight, AnimationCurveOption animationCurveOption = AnimationCurveOption.Linear, UIViewAnimationInfo.AnimationCompleteDelegateMethod animationCompleteDelegate = null, UIViewAnimationInfo.ApplyAnimationDelegateMethod customApplyWidthAnimationDelegate = null, UIViewAnimationInfo.ApplyAnimationDelegateMethod customApplyHeightAnimationDelegate = null, int animationRepeatTime = 1)
	{
		return AddAnimationInfo(new UIViewAnimationInfo[] {
			new UIViewAnimationInfo_Float(duration, _width, goalWidth, ApplyWidthAnimation, animationCurveOption, null, customApplyWidthAnimationDelegate, animationRepeatTime),
			new UIViewAnimationInfo_Float(duration, _height, goalHeight, ApplyHeightAnimation, animationCurveOption, animationCompleteDelegate, customApplyHeightAnimationDelegate, animationRepeatTime) });
	}

	/// <summary>
	/// Goes through the alpha setter, so every frame also updates the descendants' alpha.
	/// </summary>
	public UIViewAnimationInfo[] ChangeAlphaAnimation(float duration, float goalAlpha, AnimationCurveOption animationCurveOption = AnimationCurveOption.Linear, UIViewAnimationInfo.AnimationCompleteDelegateMethod animationCompleteDelegate = null, UIViewAnimationInfo.ApplyAnimationDelegateMethod customApplyAnimationDelegate = null, int animationRepeatTime = 1)
	{
		return AddAnimationInfo(new UIViewAnimationInfo_Float(duration, _alpha, goalAlpha, ApplyAlphaAnimation, animationCurveOption, animationCompleteDelegate, customApplyAnimationDelegate, animationRepeatTime));
	}

	public UIViewAnimationInfo[] ChangeAlphaAnimation(float duration, float goalAlpha, UIViewAnimationInfo.AnimationCompleteDelegateMethod endOfAniamtionMethod)
	{
		return ChangeAlphaAnimation(duration, goalAlpha, AnimationCurveOption.Linear, endOfAniamtionMethod);
	}

	/// <summary>
	/// The colour runs as a Vector4 of r, g, b, a and is applied through backgroundColor, so the
	/// mesh colours update each frame.
	/// </summary>
	public UIViewAnimationInfo[] ChangeColorAnimation(float duration, Color goalColor, AnimationCurveOption animationCurveOption = AnimationCurveOption.Linear, UIViewAnimationInfo.AnimationCompleteDelegateMethod animationCompleteDelegate = null, UIViewAnimationInfo.ApplyAnimationDelegateMethod customApplyAnimationDelegate = null, int animationRepeatTime = 1)
	{
		Vector4 current = new Vector4(_backgroundColor.r, _backgroundColor.g, _backgroundColor.b, _backgroundColor.a);
		Vector4 goal = new Vector4(goalColor.r, goalColor.g, goalColor.b, goalColor.a);
		return AddAnimationInfo(new UIViewAnimationInfo_Vector4(duration, current, goal, ApplyColorAnimation, animationCurveOption, animationCompleteDelegate, customApplyAnimationDelegate, animationRepeatTime));
	}

	/// <summary>
	/// Turns the view by angle degrees about z from where it stands, so -180 twice makes a full turn.
	/// </summary>
	public UIViewAnimationInfo[] ChangeRotateAnimation(float duration, float angle, AnimationCurveOption animationCurveOption = AnimationCurveOption.Linear, UIViewAnimationInfo.AnimationCompleteDelegateMethod animationCompleteDelegate = null, UIViewAnimationInfo.ApplyAnimationDelegateMethod customApplyAnimationDelegate = null, int animationRepeatTime = 1)
	{
		// The start rotation is taken now; if two rotations overlap, each applies its own start
		// and the one later in the list sets the final rotation of the frame.
		Quaternion startRotation = _transformRef.localRotation;
		return AddAnimationInfo(new UIViewAnimationInfo_Float(duration, 0f, angle, delegate (UIViewAnimationInfo animationInfo)
		{
			_transformRef.localRotation = startRotation * Quaternion.Euler(0f, 0f, ((UIViewAnimationInfo_Float)animationInfo).currentValue);
		}, animationCurveOption, animationCompleteDelegate, customApplyAnimationDelegate, animationRepeatTime));
	}

	/// <summary>
	/// Like ChangeRotateAnimation, about the y axis.
	/// </summary>
	public UIViewAnimationInfo[] ChangeSpinAnimation(float duration, float angle, AnimationCurveOption animationCurveOption = AnimationCurveOption.Linear, UIViewAnimationInfo.AnimationCompleteDelegateMethod animationCompleteDelegate = null, UIViewAnimationInfo.ApplyAnimationDelegateMethod customApplyAnimationDelegate = null, int animationRepeatTime = 1)
	{
		Quaternion startRotation = _transformRef.localRotation;
		return AddAnimationInfo(new UIViewAnimationInfo_Float(duration, 0f, angle, delegate (UIViewAnimationInfo animationInfo)
		{
			_transformRef.localRotation = startRotation * Quaternion.Euler(0f, ((UIViewAnimationInfo_Float)animationInfo).currentValue, 0f);
		}, animationCurveOption, animationCompleteDelegate, customApplyAnimationDelegate, animationRepeatTime));
	}

	/// <summary>
	/// Runs a float from startValue to goalValue and hands each step to applyAnimationDelegate only.
	/// </summary>
	public UIViewAnimationInfo[] ChangeValueAnimation(float duration, float startValue, float goalValue, AnimationCurveOption animationCurveOption = AnimationCurveOption.Linear, UIViewAnimationInfo.AnimationCompleteDelegateMethod animationCompleteDelegate = null, UIViewAnimationInfo.ApplyAnimationDelegateMethod applyAnimationDelegate = null, int animationRepeatTime = 1)
	{
		// The caller's delegate is the only apply step; nothing on the view changes unless that
		// delegate does it.
		return AddAnimationInfo(new UIViewAnimationInfo_Float(duration, startValue, goalValue, applyAnimationDelegate, animationCurveOption, animationCompleteDelegate, null, animationRepeatTime));
	}

	public void PopupShowAnimation(Action endOfAnimation = null)
	{
		AnimationEffect.PopupShowAnimation(this, endOfAnimation);
	}

	public void PopupHideAnimation(Action endOfAnimation = null)
	{
		AnimationEffect.PopupHideAnimation(this, endOfAnimation);
	}

	/// <summary>
	/// The z of the position is kept, since the Vector2 value has none.
	/// </summary>
	private void ApplyPositionAnimation(UIViewAnimationInfo animationInfo)
	{
		Vector2 value = ((UIViewAnimationInfo_Vector2)animationInfo).currentValue;
		_transformRef.localPosition = new Vector3(value.x, value.y, _transformRef.localPosition.z);
	}

	private void ApplyPosition3Animation(UIViewAnimationInfo animationInfo)
	{
		_transformRef.localPosition = ((UIViewAnimationInfo_Vector3)animationInfo).currentValue;
	}

	private void ApplyScaleAnimation(UIViewAnimationInfo animationInfo)
	{
		Vector2 value = ((UIViewAnimationInfo_Vector2)animationInfo).currentValue;
		_transformRef.localScale = new Vector3(value.x, value.y, _transformRef.localScale.z);
	}

	/// <summary>
	/// Each step goes through the width setter and so rebuilds the mesh and collider.
	/// </summary>
	private void ApplyWidthAnimation(UIViewAnimationInfo animationInfo)
	{
		width = ((UIViewAnimationInfo_Float)animationInfo).currentValue;
	}

	private void ApplyHeightAnimation(UIViewAnimationInfo animationInfo)
	{
		height = ((UIViewAnimationInfo_Float)animationInfo).currentValue;
	}

	private void ApplyAlphaAnimation(UIViewAnimationInfo animationInfo)
	{
		alpha = ((UIViewAnimationInfo_Float)animationInfo).currentValue;
	}

	private void ApplyColorAnimation(UIViewAnimationInfo animationInfo)
	{
		Vector4 value = ((UIViewAnimationInfo_Vector4)animationInfo).currentValue;
		backgroundColor = new Color(value.x, value.y, value.z, value.w);
	}
	#endregion

	/// <summary>
	/// Moves at once in local space, with no animation.
	/// </summary>
	public void MovePosition(float distanceX, float distanceY, float distanceZ = 0f)
	{
		_transformRef.localPosition += new Vector3(distanceX, distanceY, distanceZ);
	}

	/// <summary>
	/// Lets calls with double values reach the float version; z stays unchanged.
	/// </summary>
	public void MovePosition(double distanceX, double distanceY)
	{
		MovePosition((float)distanceX, (float)distanceY);
	}

	#region Touch
	/// <summary>
	/// parentView is set even when the recognizer is already listed, and duplicates are not added.
	/// </summary>
	protected void AddGestureRecognizer(UIGestureRecognizer gestureRecognizer)
	{
		gestureRecognizer.parentView = this;
		if (!_gestureRecognizerList.Contains(gestureRecognizer))
			_gestureRecognizerList.Add(gestureRecognizer);
	}

	// Recognizers put on the object after Awake join at the next touch.
	private UIGestureRecognizer[] GetGestureRecognizers()
	{
		foreach (UIGestureRecognizer gestureRecognizer in GetComponents<UIGestureRecognizer>())
			AddGestureRecognizer(gestureRecognizer);
		// Unity's null test also removes recognizers whose components were destroyed.
		_gestureRecognizerList.RemoveAll(gestureRecognizer => gestureRecognizer == null);
		// A copy is handed out so handlers that add or remove recognizers do not disturb the loop;
		// a non-interactive view gets none, so touches are ignored even if the collider still
		// reports them.
		return _isUserInteractive ? _gestureRecognizerList.ToArray() : new UIGestureRecognizer[0];
	}

	/// <summary>
	/// Unity sends this when a press starts on the collider; recognizers get Input.mousePosition in
	/// screen pixels.
	/// </summary>
	public virtual void OnMouseDown()
	{
		foreach (UIGestureRecognizer gestureRecognizer in GetGestureRecognizers())
			gestureRecognizer.OnGestureDown(Input.mousePosition);
	}

	public virtual void OnMouseDrag()
	{
		foreach (UIGestureRecognizer gestureRecognizer in GetGestureRecognizers())
			gestureRecognizer.OnGestureDrag(Input.mousePosition);
	}

	public virtual void OnMouseUp()
	{
		foreach (UIGestureRecognizer gestureRecognizer in GetGestureRecognizers())
			gestureRecognizer.OnGestureUp(Input.mousePosition);
	}

	public virtual void OnMouseUpAsButton()
	{
		foreach (UIGestureRecognizer gestureRecognizer in GetGestureRecognizers())
			gestureRecognizer.OnGestureUpAsButton(Input.mousePosition);
	}

	/// <summary>
	/// Unity sends no message with this name, so it runs only when other code calls it.
	/// </summary>
	public virtual void OnMouseCancel()
	{
		foreach (UIGestureRecognizer gestureRecognizer in GetGestureRecognizers())
			gestureRecognizer.OnGestureCancel(Input.mousePosition);
	}
	#endregion

	/// <summary>
	/// The object name prefix tells which view logged the message.
	/// </summary>
	protected void PrintError(string message)
	{
		Debug.LogError(name + " : " + message);
	}

	protected void PrintWarning(string message)
	{
		Debug.LogWarning(name + " : " + message);
	}
}
