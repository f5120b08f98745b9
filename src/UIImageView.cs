/*
 * Shows one quad textured with either a plain Texture, through a material this view creates, or a
 * named sprite from a tk2d sprite collection. Commit resets the flip state and then runs
 * ApplyImage, which picks the material, sets the UV rectangle and size, and applies pixel
 * clipping, before ApplyMesh rebuilds the mesh. Every property setter and every redraw path ends
 * in Commit. Changes to the left and right clipping values made during clip animation are queued
 * as property keys whose update handler is Commit.
 */
using UnityEngine;

public class UIImageView : UIView
{
    /// <summary>
    /// Clip values seen on the previous animation update, used to detect changes so Commit runs
    /// only when a value moved.
    /// </summary>
    protected float _oldclippingRegionLeft = 0;
    protected float _oldclippingRegionRight = 0;

    protected const string KEY_PROPERTY_CLIPPINGREGIONLEFT = "key_property_clippingregionleft";
    protected const string KEY_PROPERTY_CLIPPINGREGIONRIGHT = "key_property_clippingregionright";
    	
	[SerializeField]
	private bool _isDrawWhenEmptyImage = false;
	[SerializeField]
	private Texture _image = null;
	[SerializeField]
	private Material _imageMaterial = null;
	
	[SerializeField]
	private bool _isUseClipping = false;
	[SerializeField]
	private float _clippingRegionTop = 0;
	[SerializeField]
	private float _clippingRegionBottom = 0;
	[SerializeField]
	private float _clippingRegionLeft = 0;
	[SerializeField]
	private float _clippingRegionRight = 0;
    
    [SerializeField]
	protected bool _isUseTk2dSpriteCollection = false;
	[SerializeField]
	protected tk2dSpriteCollectionData _tk2dSpriteCollectionData;
	
	[SerializeField]
	protected string _spriteName = string.Empty;
	protected tk2dSpriteDefinition.FlipMode _flipped = tk2dSpriteDefinition.FlipMode.None;
	public bool isUsingOriginalImageSize = true;
	
	protected string shaderName = "UIKit/Alpha Blended";

    protected override void AnimationAwake()
    {
        base.AnimationAwake();

        // Both keys map to Commit, so a queued clipping change rebuilds UVs and size.
        _updatePropertyDatas[KEY_PROPERTY_CLIPPINGREGIONLEFT] = new UpdatePropertyData(KEY_PROPERTY_CLIPPINGREGIONLEFT, Commit);
        _updatePropertyDatas[KEY_PROPERTY_CLIPPINGREGIONRIGHT] = new UpdatePropertyData(KEY_PROPERTY_CLIPPINGREGIONRIGHT, Commit);
    }

    protected override void ClipAnimationUpdate(float deltaTime)
    {
        base.ClipAnimationUpdate(deltaTime);

        if (_clippingRegionLeft != _oldclippingRegionLeft)
        {
            _oldclippingRegionLeft = _clippingRegionLeft;

            _needUpdateProperty.Add(KEY_PROPERTY_CLIPPINGREGIONLEFT);
        }

        if (_clippingRegionRight != _oldclippingRegionRight)
        {
            _oldclippingRegionRight = _clippingRegionRight;

            _needUpdateProperty.Add(KEY_PROPERTY_CLIPPINGREGIONRIGHT);
        }
    }
    
	public bool isDrawWhenEmptyImage
	{
		get { return _isDrawWhenEmptyImage; }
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
		get { return _image; }
		set
		{
			// There is no equality check, so assigning the same texture still commits and switches
			// the view back to plain texture mode.
			_image = value;
			_isUseTk2dSpriteCollection = false;
			Commit();
		}
	}
	
	public bool isUseClipping
	{
		get { return _isUseClipping; }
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
		get { return _clippingRegionTop; }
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
		get { return _clippingRegionBottom; }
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
		get { return _clippingRegionLeft; }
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
		get { return _clippingRegionRight; }
		set
		{
			if (_clippingRegionRight != value)
			{
				_clippingRegionRight = value;
				Commit();
			}
		}
	}
	
	public tk2dSpriteCollectionData tk2dSpriteCollectionData
	{
		get { return _tk2dSpriteCollectionData; }
	}
	
	public string spriteName
	{
		get { return _spriteName; }
	}
		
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

    public override void RedrawObjectForCamera()
    {
        base.RedrawObjectForCamera();
        CustomInit();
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
		
		// The material is destroyed only when its name equals its shader's name; a material whose
		// name differs is left alone.
		if (_imageMaterial && _imageMaterial.name == _imageMaterial.shader.name)
		{
			RemoveObject(_imageMaterial);
		}
	}
	
	public void SetTk2dImage(string spriteName, tk2dSpriteCollectionData collectionData = null)
	{
		_isUseTk2dSpriteCollection = true;
		// A null collection keeps the one already assigned, so only the sprite name changes.
		if (collectionData != null) { _tk2dSpriteCollectionData = collectionData; }
		_spriteName = spriteName;
		Commit();
	}
	
	protected override void UpdateMeshData()
	{
		Commit();
	}
	
	public virtual void Commit()
	{
		// Only the tk2d branch of ApplyImage sets the flip, so it is reset here to keep a plain
		// texture from inheriting an earlier sprite's rotation.
		_flipped = tk2dSpriteDefinition.FlipMode.None;
		ApplyImage();
		ApplyMesh();
	}
	
	protected virtual void ApplyImage()
	{
		if (!_isUseTk2dSpriteCollection)
		{
			if (_imageMaterial == null)
			{
				// Created once and then reused; only its mainTexture changes on later commits.
				_imageMaterial = new Material(Shader.Find(shaderName));
			}
			
			easyMaterial = _imageMaterial;
			easyMaterial.mainTexture = image;
		}
		
		if (_isUseTk2dSpriteCollection && _tk2dSpriteCollectionData && _spriteName != null && _spriteName != string.Empty)
		{
			bool isEqual = false;
			tk2dSpriteDefinition[] spriteDefs = _tk2dSpriteCollectionData.spriteDefinitions;
			// Linear search by name; the first matching definition wins.
			for (int i=0; i < spriteDefs.Length; i++)
			{
				if (spriteDefs[i].name == _spriteName)
				{
					easyMaterial = spriteDefs[i].material;
					_flipped = spriteDefs[i].flipped;
					
					// Pixel size is the UV span times the texture size, rounded; a span of 0.25 on
					// a 512 texture gives 128.
					int pixelWidth = Mathf.RoundToInt((spriteDefs[i].uvs[3].x - spriteDefs[i].uvs[0].x) * spriteDefs[i].material.mainTexture.width);
					int pixelHeight = Mathf.RoundToInt((spriteDefs[i].uvs[3].y - spriteDefs[i].uvs[0].y) * spriteDefs[i].material.mainTexture.height);
					
					_uvBottomLeft = spriteDefs[i].uvs[0];
					_uvTopRight = spriteDefs[i].uvs[3];
					
					if (isUsingOriginalImageSize)
					{
						// Rotated sprites swap width and height to restore their upright size.
						width = (_flipped == tk2dSpriteDefinition.FlipMode.Tk2d) ? pixelHeight : pixelWidth;
						height = (_flipped == tk2dSpriteDefinition.FlipMode.Tk2d) ? pixelWidth : pixelHeight;
					}
					
					isEqual = true;
					break;
				}
			}
			
			// An unknown name only logs a warning, and easyMaterial and the UVs keep their
			// previous values.
			if ( !isEqual && _spriteName != string.Empty)
			{
				PrintWarning("SpriteName<" + _spriteName + "> is incorrect");
			}
		}
		else if (_image)
		{
			// A plain texture uses its full UV range, and its size in pixels when
			// isUsingOriginalImageSize is set.
			_uvBottomLeft = new Vector2(0,0);
			_uvTopRight = new Vector2(1,1);
			
			if (isUsingOriginalImageSize) 
			{
				width = _image.width;
				height = _image.height;
			}
		}
		
		if (_isUseClipping && easyMaterial != null && easyMaterial.mainTexture)
		{
			float textureWidth = easyMaterial.mainTexture.width;
			float textureHeight = easyMaterial.mainTexture.height;
			
			if (_flipped == tk2dSpriteDefinition.FlipMode.Tk2d)
			{
				// For rotated sprites the texture axes are swapped, so the bottom and top clips
				// move u while the left and right clips move v.
				_uvBottomLeft += new Vector2(_clippingRegionBottom / textureWidth, _clippingRegionLeft / textureHeight);
				_uvTopRight -= new Vector2(_clippingRegionTop / textureWidth, _clippingRegionRight / textureHeight);
			}
			else
			{
				// Pixel insets become UV offsets; a left clip of 32 on a texture 256 wide raises u
				// by 0.125.
				_uvBottomLeft += new Vector2(_clippingRegionLeft / textureWidth, _clippingRegionBottom / textureHeight);
				_uvTopRight -= new Vector2(_clippingRegionRight / textureWidth, _clippingRegionTop / textureHeight);
			}
			
			if (isUsingOriginalImageSize)
			{
				// The size shrinks by the clipped pixels only when it follows the image, so that
				// the displayed scale stays 1:1.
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
	
	protected override Vector2[] MakeMeshUVs()
	{
		Vector2[] uvs = new Vector2[4];
		
		// Corners 1 and 3 swap for rotated sprites, which matches the label's glyph mapping.
		if (_flipped == tk2dSpriteDefinition.FlipMode.Tk2d)
		{
			uvs[0] = new Vector2(_uvBottomLeft.x, _uvBottomLeft.y);
			uvs[3] = new Vector2(_uvBottomLeft.x, _uvTopRight.y);
			uvs[2] = new Vector2(_uvTopRight.x, _uvTopRight.y);
			uvs[1] = new Vector2(_uvTopRight.x, _uvBottomLeft.y);
		}
		else
		{
			uvs[0] = new Vector2(_uvBottomLeft.x, _uvBottomLeft.y);
			uvs[1] = new Vector2(_uvBottomLeft.x, _uvTopRight.y);
			uvs[2] = new Vector2(_uvTopRight.x, _uvTopRight.y);
			uvs[3] = new Vector2(_uvTopRight.x, _uvBottomLeft.y);
		}
		
		return uvs;
	}
	
	protected override void SetRendererState()
	{
		if (easyMaterial == null)
		{
			renderer.enabled = false;
		}
		else
		{
			// Shown only when the material has a texture, unless isDrawWhenEmptyImage forces the
			// renderer on.
			renderer.enabled = easyMaterial.mainTexture != null;
		}
		
		if (_isDrawWhenEmptyImage) 
		{
			renderer.enabled = true;
		}
		
		// A zero alpha factor hides the view even when isDrawWhenEmptyImage is set.
		if (_alpha == 0 || _parentAlpha == 0 || _backgroundColor.a == 0)
		{
			renderer.enabled = false;
		}
	}
}
