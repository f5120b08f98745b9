/*
 * Draws a text string as a mesh of one textured quad per visible glyph, with each glyph taken from
 * an image font's sprite atlas. Commit rebuilds the shown prefix of the text, the vertices, UVs,
 * colours and triangles, and the box collider, then shifts the vertices for horizontal and
 * vertical alignment. The two lists of line widths and vertex indices are filled by
 * MakeMeshVertices and read by AlignText, so vertices must be built before alignment runs. The
 * number and typewriter animations drive Commit on each tick by writing the text or the shown
 * length directly.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIImageLabel : UIView 
{
	[SerializeField]
	private UIImageFont _imageFont = null;
	[SerializeField]
	private UITextAlignment _alignment = UITextAlignment.Left;
	[SerializeField]
	private UIBaseLineAlignment _baseLineAlignment;
	
	[SerializeField]
	private string _text = string.Empty;
	/// <summary>
	/// Number of glyph quads, which is every shown character except spaces and newlines; "Hi you\n"
	/// gives 5, so the mesh has 20 vertices.
	/// </summary>
	private int _realTextLength = 0;
	private string _showText = null;
	/// <summary>
	/// Length of the prefix of _text that is drawn; it must not exceed _text.Length, because Commit
	/// passes it to Substring.
	/// </summary>
	private int _showLength = 0;
	
	/// <summary>
	/// Parallel per-line records: a line's width, and the quad index where that line ends, which
	/// AlignText uses as an exclusive bound.
	/// </summary>
	private List<float> _widthByLineList = new List<float>();
	private List<int> _vertexIndexByLineList = new List<int>();
	
	/// <summary>
	/// Stops any running animation, then counts linearly from startNumber to goalNumber, rewriting
	/// the text on each step through ApplyNumberAnimation.
	/// </summary>
	public UIViewAnimationInfo[] ChangeNumberAnimation(float duration, int startNumber, int goalNumber, UIViewAnimationInfo.AnimationCompleteDelegateMethod animationCompleteDelegate = null)
	{
		StopAllAnimation();
		return AddAnimationInfo(new UIViewAnimationInfo_Int(duration, startNumber, goalNumber, 
		                                                    ApplyNumberAnimation, UIView.AnimationCurveOption.Linear, animationCompleteDelegate));
	}
	
	public UIViewAnimationInfo[] ChangeNumberWithSignAnimation(float duration, int startNumber, int goalNumber, UIViewAnimationInfo.AnimationCompleteDelegateMethod animationCompleteDelegate = null)
	{
		StopAllAnimation();
		return AddAnimationInfo(new UIViewAnimationInfo_Int(duration, startNumber, goalNumber, 
		                                                    ApplyNumberWithSignAnimation, UIView.AnimationCurveOption.Linear, animationCompleteDelegate));
	}
	
	public UIViewAnimationInfo[] ShowTypeAnimation(float duration, UIViewAnimationInfo.AnimationCompleteDelegateMethod animationCompleteDelegate = null)
	{
		StopAllAnimation();
		// The duration is per character, so 0.05 with 20 characters gives a 1 second reveal;
		// spaces and newlines count toward the length.
		return AddAnimationInfo(new UIViewAnimationInfo_Int(duration * _text.Length, 0, _text.Length, 
		                                                    ApplyShowTypeAnimation, UIView.AnimationCurveOption.Linear, animationCompleteDelegate));
	}
	
	protected virtual void ApplyNumberAnimation(UIViewAnimationInfo animationInfo)
	{
		// The field is written directly rather than through text, whose setter would call
		// StopAllAnimation and end this animation on its first tick.
		_text = ((UIViewAnimationInfo_Int)animationInfo).currentValue.ToString();
		_showLength = _text.Length;
		Commit();
	}
	
	protected virtual void ApplyNumberWithSignAnimation(UIViewAnimationInfo animationInfo)
	{
		// The custom format gives 5 as "+5", -3 as "-3" and 0 as "0".
		_text = ((UIViewAnimationInfo_Int)animationInfo).currentValue.ToString("+#;-#;0");
		_showLength = _text.Length;
		Commit();
	}
	
	protected virtual void ApplyShowTypeAnimation(UIViewAnimationInfo animationInfo)
	{
		// Only the visible prefix grows; _text stays whole, so the typed characters pop in one at
		// a time.
		_showLength = ((UIViewAnimationInfo_Int)animationInfo).currentValue;
		Commit();
	}
	
	public string text 
	{
		get { return _text; }
		set
		{
			// A null value is stored as empty, and the whole new text is shown at once.
			if (_text != value)
			{
                StopAllAnimation();
				_text = value;
				if (_text == null)
				{
					_text = string.Empty;
				}
				
				_showLength = _text.Length;
				Commit();
			}
		}
	}
	
	public UIImageFont imageFont
	{
		get { return _imageFont; }
		set
		{
			if (_imageFont != value)
			{
				_imageFont = value;
				Commit();
			}
		}
	}
	
	public UITextAlignment alignment
	{
		get { return _alignment; }
		set
		{
			if (_alignment != value)
			{
				_alignment = value;
				Commit();
			}
		}
	}
	
	public UIBaseLineAlignment baseLineAlignment
	{
		get { return _baseLineAlignment; }
		set
		{
			if (_baseLineAlignment != value)
			{
				_baseLineAlignment = value;
				// Only the vertical offset changes, so the mesh is shifted in place without a
				// rebuild.
				AlignBaseline();
			}
		}
	}
	
	public Color fontColor
	{
		// The glyph tint is stored as the view's background colour, which MakeMeshColors writes
		// into every vertex.
		get { return backgroundColor; }
		set
		{
			if (backgroundColor != value)
			{
				backgroundColor = value;
			}
		}
	}
		
	private void CustomInit()
	{
		Commit();
	}

    protected new void Awake()
	{
        _isUserInteractive = false;
		
		// The shown text and glyph count are prepared before base.Awake, so that any mesh building
		// the base does during Awake sees valid counts.
		_showLength = _text.Length;
		_showText = _text.Substring(0, _showLength);
		_realTextLength =_showText.Replace('\n',' ').Replace(" ",string.Empty).Length;
		
		base.Awake();
		CustomInit();
	}
	
	[ContextMenu("RedrawObject %w")]
	public override void Redraw()
	{
        _isUserInteractive = false;
		
		_showLength = _text.Length;
		_showText = _text.Substring(0, _showLength);
		_realTextLength = _showText.Replace('\n',' ').Replace(" ",string.Empty).Length;
		
		base.Redraw();
		Commit();
	}
		
	public void Preload()
	{
		if (_imageFont == null)
		{
			return;
		}
		
		_imageFont.Preload();
	}
	
	public void Commit()
	{
		if (_imageFont == null)
		{
			return;
		}
		
		// The glyph count is recomputed from the current prefix, and every mesh array below is
		// sized by it.
		_showText = _text.Substring(0, _showLength);
		_realTextLength =_showText.Replace('\n',' ').Replace(" ",string.Empty).Length;
		
		// All glyphs share the material of the atlas's first sprite definition.
		easyMaterial = _imageFont.imageFontCollection.spriteDefinitions[0].material;
		
		_widthByLineList.Clear();
		_vertexIndexByLineList.Clear();
			
		if (_realTextLength <= 0)
		{
			// With no glyphs, the renderer is turned off and the old mesh data is left in place.
			SetRendererState();
		}
		else if (easyMesh != null && easyMesh.vertices != null && easyMesh.vertices.Length == _realTextLength * 4)
		{
			easyMesh.vertices = MakeMeshVertices();
			easyMesh.uv = MakeMeshUVs();
			easyMesh.colors = MakeMeshColors();
			easyMesh.triangles = MakeMeshTriangles();
			easyMesh.RecalculateBounds();
		}
		else
		{
			RemoveMeshData();
			MakeMeshData();
		}
		
		ChangeBoxColider();
		
		AlignText();		
		AlignBaseline();
	}
	
	protected override void ChangeBoxColider()
	{
		// The anchor enum value packs a horizontal index in its units digit and a vertical index
		// in its tens digit; for example, 23 gives indices 2 and 1.
		int temp1 = (int)_anchorPoint % 10 - 1;
		int temp2 = (int)_anchorPoint / 10 - 1;
		
		if (_boxCollider == null) { _boxCollider = GetComponent<BoxCollider>(); }
		_boxCollider.size = new Vector3(_width, _height, 1);
		_boxCollider.center = new Vector3(_width * (anchorFactorInv[temp1] - .5f), _height * (anchorFactor[temp2] - .5f));
	}
	
	protected override Vector3[] MakeMeshVertices()
	{
		if (_realTextLength == 0 || _showText.Length == 0 || _imageFont == null)
		{
			return null;
		}
		
		int index = 0;
		Vector3[] vertices = new Vector3[4 * _realTextLength];
		float i, j, k, l;
		
		
		float currentX = 0;
		float currentY = 0;
		
		for (int n=0; n < _showText.Length; n++)
		{
			// A newline advances like a space and starts no new row, so all glyphs lie on one row.
			if (_showText[n] == '\n')
			{
				currentX += _imageFont.spaceWidth + _imageFont.letterSpacing;
				continue;
			}
			
			tk2dSpriteDefinition imageData = _imageFont.GetImageData(_showText[n].ToString());
			
			if (_showText[n] == ' ' || imageData == null)
			{
				currentX += _imageFont.spaceWidth + _imageFont.letterSpacing;
				continue;
			}
			
			// The glyph size is its UV span times the atlas size times fontSize; a 0.1 span on a
			// 256 pixel texture with fontSize 1 gives 25.6 units.
			float pixelX = (imageData.uvs[3].x - imageData.uvs[0].x) * imageData.material.mainTexture.width * _imageFont.fontSize;
			float pixelY = (imageData.uvs[3].y - imageData.uvs[0].y) * imageData.material.mainTexture.height * _imageFont.fontSize;
			
			// Tk2d-flipped sprites are stored rotated in the atlas, so their UV width is the
			// on-screen height.
			if (imageData.flipped == tk2dSpriteDefinition.FlipMode.Tk2d)
			{
				var temp = pixelX;
				pixelX = pixelY;
				pixelY = temp;
			}
			
			i = currentX;
			k = currentY;
			j = i + pixelX;
			l = k + pixelY;
			
			// The corners run bottom-left, top-left, top-right, bottom-right; _skew shifts only
			// the top edge sideways, which slants the glyph.
			vertices[index * 4] = new Vector3(i, k, 0);
			vertices[index * 4 + 1] = new Vector3(i + _skew, l, 0);
			vertices[index * 4 + 2] = new Vector3(j + _skew, l, 0);
			vertices[index * 4 + 3] = new Vector3(j, k, 0);
			
			currentX += pixelX + _imageFont.letterSpacing;
			index++;
		}
		
		// One record covers the whole text, so AlignText treats it as a single line.
		_widthByLineList.Add(currentX);
		_vertexIndexByLineList.Add(index);
		
		return vertices;
	}
	
	protected override Vector2[] MakeMeshUVs()
	{
		if (_realTextLength == 0 || _showText.Length == 0 || _imageFont == null)
		{
			return null;
		}
		
		int index = 0;
		Vector2[] uvs = new Vector2[4 * _realTextLength];
		float topLeftX, topLeftY, bottomRightX, bottomRightY;

		for (int n=0; n < _showText.Length; n++)
		{
			tk2dSpriteDefinition imageData = _imageFont.GetImageData(_showText[n].ToString());
			// Characters must be skipped under the same rules as in MakeMeshVertices, so that each
			// UV quad lines up with its vertex quad.
			if (_showText[n] == '\n' || _showText[n] == ' ' || imageData == null) { continue; }

			topLeftX = imageData.uvs[0].x;
			topLeftY = imageData.uvs[0].y;
			
			bottomRightX = imageData.uvs[3].x;
			bottomRightY = imageData.uvs[3].y;
			
			// For rotated sprites, corners 1 and 3 swap UVs, which turns the atlas image back
			// upright.
			if (imageData.flipped == tk2dSpriteDefinition.FlipMode.Tk2d)
			{
				uvs[index * 4] = new Vector2(topLeftX, topLeftY);
				uvs[index * 4 + 3] = new Vector2(topLeftX, bottomRightY);
				uvs[index * 4 + 2] = new Vector2(bottomRightX, bottomRightY);
				uvs[index * 4 + 1] = new Vector2(bottomRightX, topLeftY);
			}
			else
			{
				uvs[index * 4] = new Vector2(topLeftX, topLeftY);
				uvs[index * 4 + 1] = new Vector2(topLeftX, bottomRightY);
				uvs[index * 4 + 2] = new Vector2(bottomRightX, bottomRightY);
				uvs[index * 4 + 3] = new Vector2(bottomRightX, topLeftY);
			}
			
			index++;
		}
		
		return uvs;
	}
	
	protected override Color[] MakeMeshColors()
	{
		if (_realTextLength == 0 || _showText.Length == 0 || _imageFont == null)
		{
			return null;
		}

		SetRendererState();

		Color[] colors = new Color[4 * _realTextLength];
		
		for (int n = 0; n < colors.Length; n++)
		{
			colors[n] = _backgroundColor;
			// The final alpha multiplies the colour's own alpha with the view's alpha and the
			// inherited parent alpha.
			colors[n].a = _backgroundColor.a * _parentAlpha * _alpha;
		}
		
		return colors;
	}
	
	protected override int[] MakeMeshTriangles()
	{
		if (_realTextLength == 0 || _showText.Length == 0 || _imageFont == null)
		{
			return null;
		}
		
		// The base supplies the six indices of one quad, and each glyph reuses them offset by 4
		// per quad.
		int[] indices = base.MakeMeshTriangles();
		
		int[] triangles = new int[6 * _realTextLength];
		
		for (int n = 0; n < _realTextLength; n++)
		{
			triangles[n * 6] = indices[0] + n * 4;
			triangles[n * 6 + 1] = indices[1] + n * 4;
			triangles[n * 6 + 2] = indices[2] + n * 4;
			triangles[n * 6 + 3] = indices[3] + n * 4;
			triangles[n * 6 + 4] = indices[4] + n * 4;
			triangles[n * 6 + 5] = indices[5] + n * 4;
		}
		
		return triangles;
	}
	
	protected override void SetRendererState()
	{
		// Hidden when there are no glyphs or when any of the three alpha factors is zero.
		if (_realTextLength <= 0 || _alpha == 0 || _parentAlpha == 0 || _backgroundColor.a == 0)
		{
			renderer.enabled = false;
		}
		else
		{
			renderer.enabled = true;
		}
	}
	
	private void AlignText()
	{
		if (_vertexIndexByLineList.Count == 0)
		{
			return;
		}

		Vector3[] vertices = easyMesh.vertices;
		int lastIndex = 0;
		
		for (int n = 0; n < _vertexIndexByLineList.Count; n++)
		{
			float lineWidth = _widthByLineList[n];
			float offsetX = 0;
			switch (_alignment)
			{
			    case UITextAlignment.Left: offsetX = 0; break;
				case UITextAlignment.Center: offsetX = (_width - lineWidth) * 0.5f; break;
				case UITextAlignment.Right: offsetX = (_width - lineWidth); break;
			} 

            // Offsets are measured from the collider's left edge, so text follows the
            // anchor-shifted box.
            offsetX = offsetX + _boxCollider.center.x - _boxCollider.size.x * 0.5f;
			
			for (int m = lastIndex; m < _vertexIndexByLineList[n]; m++)
			{
				for (int i = 0; i < 4; i++)
				{
					vertices[m * 4 + i].Set(vertices[m * 4 + i].x + offsetX, vertices[m * 4 + i].y, vertices[m * 4 + i].z);
				}
			}
			
			lastIndex = _vertexIndexByLineList[n];
		}
		
		easyMesh.vertices = vertices;
		easyMesh.RecalculateBounds();
	}
	
	private void AlignBaseline()
	{
		if (easyMesh.vertices.Length == 0)
		{
			return;
		}
		
		Vector3[] vertices = easyMesh.vertices;
		
		// The y of the last vertex is subtracted before the new gap is added, so repeated calls
		// from the baseLineAlignment setter replace the old shift rather than add to it.
		Vector3 lastVertex = vertices[vertices.Length - 1];
		float textHeight = easyMesh.bounds.size.y;
		
		float gap = 0;
		switch (_baseLineAlignment)
		{
		    // Top leaves the spare height below the text; with a height of 50 and text 20 high,
		    // Center gives a gap of 15.
		    case UIBaseLineAlignment.Top : gap = _height - textHeight; break;
			case UIBaseLineAlignment.Center : gap = (_height - textHeight) * 0.5f; break;
			case UIBaseLineAlignment.Bottom : gap = 0; break;
		}
		
		gap = gap - lastVertex.y + _boxCollider.center.y - _boxCollider.size.y * 0.5f;
		
		for (int i = 0; i < vertices.Length; i++)
		{
            vertices[i].Set(vertices[i].x, vertices[i].y + gap, vertices[i].z);
		}
		
		easyMesh.vertices = vertices;
		easyMesh.RecalculateBounds();
	}
}
