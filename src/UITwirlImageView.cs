/*
 * Draws a texture on a quad through a shader chosen by twist type, optionally cropping pixel
 * margins off each edge, and passes the twist angle and the effect's center and radius to that
 * shader. Commit rebuilds in order: ApplyImage sets the material, texture, UVs and size, ApplyMesh
 * rebuilds the mesh from those UVs, and ApplyTwirl feeds the shader parameters. The image and
 * clipping setters call Commit, while the angle and twist type setters only rerun ApplyTwirl.
 * ChangeTwirlAngleAnimation tweens _angle through a float animation info whose apply delegate
 * writes the angle back.
 */
using UnityEngine;

/// <summary>
/// 이미지를 비틀어(Vortex / Twirl) 그리는 뷰.
/// </summary>
public class UITwirlImageView : UIView
{
	public enum TwistType
	{
		Vortex = 0,
		Twirl = 1,
	}

	[SerializeField]
	private bool		_isDrawWhenEmptyImage;
	[SerializeField]
	private Texture		_image;
	[SerializeField]
	private Material	_imageMaterial;
	[SerializeField]
	private bool		_isUseClipping;
	[SerializeField]
	private float		_clippingRegionTop;
	[SerializeField]
	private float		_clippingRegionBottom;
	[SerializeField]
	private float		_clippingRegionLeft;
	[SerializeField]
	private float		_clippingRegionRight;
	[SerializeField]
	private TwistType	_twistType;
	[SerializeField]
	private float		_angle;

	public bool isUsingOriginalImageSize = true;

	/// <summary>
	/// The effect's center and radius in full-texture UV; ApplyTwirl rescales them into the clipped
	/// UV range.
	/// </summary>
	private Vector2 _radius = new Vector2(0.7f, 0.7f);
	private Vector2 _center = new Vector2(0.5f, 0.5f);

	/// <summary>
	/// The {0} placeholder is filled with the TwistType name, so Twirl gives "UIKit/Twirl Effect
	/// Shader".
	/// </summary>
	protected string shaderName = "UIKit/{0} Effect Shader";

	#region Animation

	public UIViewAnimationInfo[] ChangeTwirlAngleAnimation(float duration, float goalAngle, UIView.AnimationCurveOption animationCurveOption = UIView.AnimationCurveOption.Linear, UIViewAnimationInfo.AnimationCompleteDelegateMethod animationCompleteDelegate = null, UIViewAnimationInfo.ApplyAnimationDelegateMethod customApplyAnimationDelegate = null, int animationRepeatTime = 1)
	{
		// The tween starts from the current _angle, and each step overwrites any angle set in the
		// meantime.
		return AddAnimationInfo(new UIViewAnimationInfo[] { new UIViewAnimationInfo_Float(duration, _angle, goalAngle, ApplyTwirlAnimation, animationCurveOption, animationCompleteDelegate, customApplyAnimationDelegate, animationRepeatTime) });
	}

	protected virtual void ApplyTwirlAnimation(UIViewAnimationInfo animationInfo)
	{
		_angle = (animationInfo as UIViewAnimationInfo_Float).currentValue;
		ApplyTwirl();
	}

	#endregion Animation

	#region Property

	public bool isDrawWhenEmptyImage
	{
		get
		{
			return _isDrawWhenEmptyImage;
		}
		set
		{
			if (_isDrawWhenEmptyImage != value)
			{
				_isDrawWhenEmptyImage = value;
				Commit();
			}
		}
	}

	public Texture image
	{
		get
		{
			return _image;
		}
		set
		{
			// Unlike the other setters, assigning the same texture still recommits.
			_image = value;
			Commit();
		}
	}

	public bool isUseClipping
	{
		get
		{
			return _isUseClipping;
		}
		set
		{
			if (_isUseClipping != value)
			{
				_isUseClipping = value;
				Commit();
			}
		}
	}

	public float clippingRegionTop
	{
		get
		{
			return _clippingRegionTop;
		}
		set
		{
			if (_clippingRegionTop != value)
			{
				_clippingRegionTop = value;
				Commit();
			}
		}
	}

	public float clippingRegionBottom
	{
		get
		{
			return _clippingRegionBottom;
		}
		set
		{
			if (_clippingRegionBottom != value)
			{
				_clippingRegionBottom = value;
				Commit();
			}
		}
	}

	public float clippingRegionLeft
	{
		get
		{
			return _clippingRegionLeft;
		}
		set
		{
			if (_clippingRegionLeft != value)
			{
				_clippingRegionLeft = value;
				Commit();
			}
		}
	}

	public float clippingRegionRight
	{
		get
		{
			return _clippingRegionRight;
		}
		set
		{
			if (_clippingRegionRight != value)
			{
				_clippingRegionRight = value;
				Commit();
			}
		}
	}

	public TwistType twistType
	{
		get
		{
			return _twistType;
		}
		set
		{
			if (_twistType != value)
			{
				_twistType = value;
				// Only the shader and its parameters depend on twist type and angle, so the mesh
				// is not rebuilt.
				ApplyTwirl();
			}
		}
	}

	public float angle
	{
		get
		{
			return _angle;
		}
		set
		{
			if (_angle != value)
			{
				_angle = value;
				ApplyTwirl();
			}
		}
	}

	#endregion Property

	#region Lifecycle

	private void CustomInit()
	{
		Commit();
	}

	protected new void Awake()
	{
		base.Awake();
		CustomInit();
	}

	public override void RedrawObjectForKitMaker()
	{
		isUserInteractive = false;
		base.RedrawObjectForKitMaker();
	}

	[ContextMenu("RedrawObject %w")]
	public override void Redraw()
	{
		base.Redraw();
		Commit();
	}

	protected override void Dealloc()
	{
		base.Dealloc();

		if (_imageMaterial && _imageMaterial.name == _imageMaterial.shader.name)
		{
			RemoveObject(_imageMaterial);
		}
	}

	#endregion Lifecycle

	#region Draw

	protected override void UpdateMeshData()
	{
		Commit();
	}

	public virtual void Commit()
	{
		ApplyImage();
		ApplyMesh();
		ApplyTwirl();
	}

	protected virtual void ApplyImage()
	{
		if (_imageMaterial == null)
		{
			// Created once, with the shader for the current twist type; later twist changes swap
			// the shader on this same material in ApplyTwirl.
			_imageMaterial = new Material(Shader.Find(string.Format(shaderName, _twistType)));
		}

		easyMaterial = _imageMaterial;
		easyMaterial.mainTexture = image;

		// With no image, the UVs and size keep their previous values.
		if (_image)
		{
			_uvBottomLeft = new Vector2(0f, 0f);
			_uvTopRight = new Vector2(1f, 1f);

			if (isUsingOriginalImageSize)
			{
				width = _image.width;
				height = _image.height;
			}
		}

		// Margins are in texture pixels. A 256-wide texture with a left margin of 16 and a right
		// margin of 32 gives UV x from 0.0625 to 0.875 and, with original sizing, a width of 208.
		if (_isUseClipping && easyMaterial != null && easyMaterial.mainTexture)
		{
			float textureWidth = easyMaterial.mainTexture.width;
			float textureHeight = easyMaterial.mainTexture.height;

			_uvBottomLeft += new Vector2(_clippingRegionLeft / textureWidth, _clippingRegionBottom / textureHeight);
			_uvTopRight -= new Vector2(_clippingRegionRight / textureWidth, _clippingRegionTop / textureHeight);

			if (isUsingOriginalImageSize)
			{
				width -= _clippingRegionLeft + _clippingRegionRight;
				height -= _clippingRegionTop + _clippingRegionBottom;
			}
		}

		SetRendererState();
	}

	protected virtual void ApplyMesh()
	{
		MakeMeshData();
	}

	protected virtual void ApplyTwirl()
	{
		if (easyMaterial != null)
		{
			easyMaterial.shader = Shader.Find(string.Format(shaderName, _twistType));
		}

		float twirlAngle = _angle;
		Vector2 uvOffset = new Vector2(0f, 0f);
		Vector2 uvScale = new Vector2(1f, 1f);

		// Without an image, the twist is set to zero.
		if (_image == null)
		{
			twirlAngle = 0f;
		}
		else if (_isUseClipping)
		{
			uvOffset.Set(_clippingRegionLeft / image.width, _clippingRegionBottom / image.height);
			// Maps the fixed center and radius into the cropped area. With the same 16 and 32
			// margins on 256 pixels, the x offset is 0.0625 and the x scale 0.8125, so center x
			// becomes 0.46875 and radius x 0.56875.
			uvScale.Set(1f - (_clippingRegionLeft + _clippingRegionRight) / image.width, 1f - (_clippingRegionTop + _clippingRegionBottom) / image.height);
		}

		// The same angle is passed both as a z-rotation matrix in degrees and as a float in
		// radians.
		Matrix4x4 rotationMatrix = Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0f, 0f, twirlAngle), Vector3.one);
		easyMaterial.SetMatrix("_RotationMatrix", rotationMatrix);
		easyMaterial.SetVector("_CenterRadius", new Vector4(uvOffset.x + _center.x * uvScale.x, uvOffset.y + _center.y * uvScale.y, _radius.x * uvScale.x, _radius.y * uvScale.y));
		easyMaterial.SetFloat("_Angle", twirlAngle * Mathf.Deg2Rad);
	}

	protected override Vector2[] MakeMeshUVs()
	{
		// Corners are in the order bottom-left, top-left, top-right, bottom-right.
		Vector2[] uvs = new Vector2[4];
		uvs[0] = new Vector2(_uvBottomLeft.x, _uvBottomLeft.y);
		uvs[1] = new Vector2(_uvBottomLeft.x, _uvTopRight.y);
		uvs[2] = new Vector2(_uvTopRight.x, _uvTopRight.y);
		uvs[3] = new Vector2(_uvTopRight.x, _uvBottomLeft.y);
		return uvs;
	}

	protected override void SetRendererState()
	{
		// The checks run in order of priority: a texture enables drawing, the draw-when-empty flag
		// forces it on, and any zero alpha, parent alpha or background alpha turns it off
		// regardless.
		if (easyMaterial == null)
		{
			renderer.enabled = false;
		}
		else
		{
			renderer.enabled = easyMaterial.mainTexture != null;
		}

		if (_isDrawWhenEmptyImage)
		{
			renderer.enabled = true;
		}

		if (_alpha == 0f || _parentAlpha == 0f || _backgroundColor.a == 0f)
		{
			renderer.enabled = false;
		}
	}

	#endregion Draw
}
