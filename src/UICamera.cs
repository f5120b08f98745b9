/*
 * Sets up orthographic UI cameras that fit a fixed design resolution to any screen, and renders
 * one or more of them into a texture for screenshots. Each instance registers itself in a static
 * list while alive. On Start it fits its viewport and lazily creates shared helper cameras: a skin
 * camera at depth 99 and a plain clear camera at depth -100. A background camera at depth 100 is
 * created on first access. The main camera is found through Camera.main and cached. Screenshots
 * sort the given cameras by depth, render each into one shared render texture, then restore each
 * camera and redraw its views.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
	/// <summary>
	/// Holds every UICamera between its Awake and OnDestroy; the public setter can replace the
	/// whole list.
	/// </summary>
	private static List<UICamera> m_AllListList = new List<UICamera>();
	/// <summary>
	/// Invoked once per screenshot, after the render texture is created and before any camera
	/// renders into it; null means no hook.
	/// </summary>
	public static System.Action preprocessMakeScreenShotDelegate;

	#region Static Properties

	/// <summary>
	/// Lazily filled caches for the shared cameras; each Make method returns early once its field
	/// is set, so a camera is only built while its field is null.
	/// </summary>
	private static UICamera _mainCamera = null;
	private static UICamera _backgroundCamera = null;
	private static UICamera _skinCamera = null;
	private static Camera _clearCamera = null;

	public static UICamera mainCamera
	{
		get
		{
			// If no camera carries the MainCamera tag, an error is logged and the result stays
			// null.
			MakeMainCamera();

			return _mainCamera;
		}
	}

	public static UICamera backgroundCamera
	{
		get
		{
			// Creating the background camera on first read also builds its out-of-view object.
			MakeBackgroundCamera();

			return _backgroundCamera;
		}
	}

	public static UICamera skinCamera
	{
		get
		{
			MakeSkinCamera();

			return _skinCamera;
		}
	}

	#endregion

	#region Auto Generated

	/// <summary>
	/// Design resolution in UI units; Awake sets 640 by 1136 with a 40 unit horizontal margin,
	/// replacing any inspector values.
	/// </summary>
	public float width;
	public float height;
	public float xMargin;

	public GameObject outOfViewObject;
	public GameObject skinViewObject;

	#endregion

	#region Properties

	/// <summary>
	/// Looks the Camera component up on every access; RequireComponent keeps one on the object.
	/// </summary>
	public Camera camera
	{
		get
		{
			return GetComponent<Camera>();
		}
	}

	/// <summary>
	/// Shared buffer refreshed from Screen on every read; being a struct, callers receive a copy.
	/// </summary>
	private static Vector2 m_DisplaySize = new Vector2();
	public static Vector2 DisplaySize
	{
		get
		{
			m_DisplaySize.x = Screen.width;
			m_DisplaySize.y = Screen.height;

			return m_DisplaySize;
		}
	}

	public static List<UICamera> AllListList
	{
		get { return m_AllListList; }
		set { m_AllListList = value; }
	}

	#endregion

	#region Function

	protected void Awake()
	{
		m_AllListList.Add(this);

		useGUILayout = false;

		width = 640;
		height = 1136;
		xMargin = 40;
	}

	protected void Start()
	{
		camera.useOcclusionCulling = false;

		// Fitting the viewport here relies on width and height already set in Awake.
		FreeResolution();

		// Every UICamera's Start makes these calls, but the null checks keep a single skin camera
		// and a single clear camera.
		MakeSkinCamera();
		MakeClearCamera();
	}

	void OnDestroy()
	{
		m_AllListList.Remove(this);
	}

	#endregion
	
	#region Public Methods
	
	[ContextMenu("RedrawObject %w")]
	public virtual void Redraw()
	{
		// Only views marked as main objects are redrawn, including inactive ones.
		UIView[] uiViewList = GetComponentsInChildrenAsUIKitMainObject<UIView>(true);

		foreach(UIView uiView in uiViewList)
		{
			if(uiView == this)
				continue;

			uiView.Redraw();
		}
	}
		
	#endregion

	#region Static Function

	/// <summary>
	/// The caller owns the returned texture; the intermediate render texture is destroyed here.
	/// sampling scales the output, so 0.5 on a 640 by 1136 camera gives 320 by 568. The array
	/// passed in is sorted in place by depth.
	/// </summary>
	public static Texture2D MakeScreenShot(UICamera[] cameras, float sampling = 1.0f)
	{
		RenderTexture renderTexture = MakeRenderTexture(cameras, sampling);

		// RenderTexture.active is swapped only for ReadPixels, which reads from the active target,
		// and is then restored.
		RenderTexture activeTexture = RenderTexture.active;

		Texture2D texture2D = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.RGB24, false);

		RenderTexture.active = renderTexture;

		texture2D.ReadPixels(new Rect(0.0f, 0.0f, renderTexture.width, renderTexture.height), 0, 0);

		RenderTexture.active = activeTexture;
	
		DestroyImmediate(renderTexture);

		return texture2D;
	}

	public Texture2D MakeScrenShot(float sampling = 1.0f)
	{
		return MakeScreenShot(new UICamera[] {this}, sampling);
	}

	/// <summary>
	/// Filters GetComponentsInChildren down to views whose isUIKitMainObject is set; inactive views
	/// are included only when includeInactive is true.
	/// </summary>
	public typename[] GetComponentsInChildrenAsUIKitMainObject<typename>(bool includeInactive = false) where typename : UIView
	{
		typename[] uiViewList = GetComponentsInChildren<typename>(includeInactive);
		List<typename> checkedUIViewList = new List<typename>();

		for(int i = 0; i < uiViewList.Length; i++)
		{
			if(uiViewList[i].isUIKitMainObject)
				checkedUIViewList.Add(uiViewList[i]);
		}

		return checkedUIViewList.ToArray();
	}

	#endregion
	
	#region Private Methods

	private static RenderTexture MakeRenderTexture(UICamera[] cameras, float sampling = 1.0f)
	{
		if(cameras == null || cameras.Length == 0)
		{
			return new RenderTexture(0, 0, 16);
		}

		// Ascending depth order makes higher-depth cameras render later, drawing over the lower
		// ones in the shared texture.
		System.Array.Sort(cameras, delegate(UICamera camera1, UICamera camera2)
		{
			return camera1.camera.depth.CompareTo(camera2.camera.depth);
		});

		// Texture size comes from the lowest-depth camera's design size times sampling, truncated
		// to int.
		RenderTexture makedRenderTexture = new RenderTexture((int)(cameras[0].width * sampling), (int)(cameras[0].height * sampling), 16);

		if(preprocessMakeScreenShotDelegate != null)
		{
			preprocessMakeScreenShotDelegate();
		}

		foreach(UICamera uiCamera in cameras)
		{
			Camera camera = uiCamera.camera;

			if(camera == null)
				continue;

			// The viewport and target are saved and restored around Render, so the camera fills
			// the whole texture once and then draws to the screen again.
			Rect preRect = camera.rect;
			RenderTexture preRenderTexture = camera.targetTexture;

			camera.rect = new Rect(0f, 0f, 1f, 1f);
			camera.targetTexture = makedRenderTexture;
			camera.Render();
			camera.rect = preRect;
			camera.targetTexture = preRenderTexture;

			// FreeResolution recomputes the fitted rect, and RedrawAfterMakeScreenShot lets the
			// camera's main views refresh through RedrawObjectForCamera.
			uiCamera.FreeResolution();
			uiCamera.RedrawAfterMakeScreenShot();
		}

		return makedRenderTexture;
	}

	private void RedrawAfterMakeScreenShot()
	{
		UIView[] uiViewList = GetComponentsInChildrenAsUIKitMainObject<UIView>(true);

		foreach(UIView uiView in uiViewList)
		{
			if(uiView == this)
				continue;

			uiView.RedrawObjectForCamera();
		}
	}

	/// <summary>
	/// Fits the design aspect to the screen. At 640x1136 with margin 40 on a 1080x1920 screen,
	/// 0.5625 over 0.5634 gives a widthRatio of 0.998, so full width is kept and the height shrinks
	/// to 0.998, centred at y 0.0008. On 1536x2048 (ratio 0.75) the widthRatio is 1.33. The margin
	/// ratio 680/1136 = 0.599 then gives 1.253, so the viewport is 0.798 wide and centred at x
	/// 0.101.
	/// </summary>
	public void FreeResolution()
	{
		float screenWidth = DisplaySize.x;
		float screenHeight = DisplaySize.y;
		float currentRatio = width / height;
		float addMarginCurrentRatio = (width + xMargin) / height;

		float screenRatio = screenWidth / screenHeight;

		float widthRatio = screenRatio / currentRatio;
		float addMarginWidthRatio = screenRatio / addMarginCurrentRatio;

		if(widthRatio < 1)
		{
			Rect currentRect = camera.rect;

			currentRect.width = 1;
			currentRect.height = widthRatio;
			currentRect.x = 0;
			currentRect.y = (1 - widthRatio) * 0.5f;

			camera.rect = currentRect;
		}
		else
		{
			float marginX = 1 / addMarginWidthRatio;
			Rect currentRect = camera.rect;

			currentRect.width = marginX;
			currentRect.height = 1;
			currentRect.x = (1 - marginX) * 0.5f;
			currentRect.y = 0;

			camera.rect = currentRect;
		}

		// Half the design height as orthographicSize makes the view show exactly height world
		// units vertically, whatever the screen.
		camera.orthographicSize = height * 0.5f;
	}




	private static void MakeMainCamera()
	{
		if(_mainCamera != null)
			return;

		if(Camera.main == null)
		{
			Debug.LogError("Main Camera is null. Set MainCamera Tag");
			return;
		}

		_mainCamera = Camera.main.GetComponent<UICamera>();
	}

	private static void MakeBackgroundCamera()
	{
		if(_backgroundCamera != null)
			return;

		MakeMainCamera();

		// Adding UICamera also adds a Camera through RequireComponent; the new instance runs its
		// own Awake and Start, and that Start later resets orthographicSize from its own height.
		_backgroundCamera = new GameObject("UIBackgroundCamera", typeof(UICamera)).GetComponent<UICamera>();
		Camera camera = _backgroundCamera.GetComponent<Camera>();

		camera.transform.localPosition = new Vector3(0f, 0f, -20000f);
		camera.clearFlags = CameraClearFlags.Skybox;
		// Depth 100 puts it above the skin camera at 99.
		camera.depth = 100;
		camera.orthographic = true;
		camera.nearClipPlane = 0;
		camera.farClipPlane = 1000;
		camera.orthographicSize = mainCamera.height * 0.5f;

		if(mainCamera.outOfViewObject != null)
		{
			// The copy keeps its own local position after being parented under the camera.
			GameObject outOfViewView = Instantiate(mainCamera.outOfViewObject) as GameObject;

			Vector3 localPosition = outOfViewView.transform.localPosition;

			outOfViewView.transform.parent = _backgroundCamera.transform;
			outOfViewView.transform.localPosition = localPosition;
		}
	}

	private static void MakeSkinCamera()
	{
		if(_skinCamera != null)
		{
			return;
		}

		MakeMainCamera();

		_skinCamera = new GameObject("UISkinCamera", typeof(UICamera)).GetComponent<UICamera>();
		Camera camera = _skinCamera.GetComponent<Camera>();

		camera.transform.localPosition = new Vector3(0f, 0f, -10000.0f);
		camera.clearFlags = CameraClearFlags.Skybox;
		// Depth 99 draws it just below the background camera.
		camera.depth = 99;
		camera.orthographic = true;
		camera.nearClipPlane = 0;
		camera.farClipPlane = 1000;
		camera.orthographicSize = mainCamera.height * 0.5f;

		if(mainCamera.skinViewObject != null)
		{
			GameObject skinView = Instantiate(mainCamera.skinViewObject) as GameObject;

			Vector3 localPosition = skinView.transform.localPosition;

			skinView.transform.parent = _skinCamera.transform;
			skinView.transform.localPosition = localPosition;
		}
	}

	private static void MakeClearCamera()
	{
		if(_clearCamera != null)
			return;

		// A plain Camera, not a UICamera, so it is never fitted; depth -100 makes it clear the
		// screen to opaque black before the others draw.
		_clearCamera = new GameObject("ClearCamera", typeof(Camera)).GetComponent<Camera>();

		_clearCamera.transform.localPosition = new Vector3(0f, 0f, 10000.0f);
		_clearCamera.clearFlags = CameraClearFlags.SolidColor;
		_clearCamera.orthographic = true;
		_clearCamera.nearClipPlane = 0;
		_clearCamera.farClipPlane = 1;
		_clearCamera.backgroundColor = new Color(0, 0, 0, 1);
		_clearCamera.depth = -100;
		_clearCamera.useOcclusionCulling = false;
	}
	
	#endregion
}
