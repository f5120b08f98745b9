/*
 * Turns a string into a mesh of one textured quad per visible character. Commit strips colour
 * markup into per-character colour ranges and loads the glyphs. It then either rewrites the
 * existing mesh arrays or rebuilds the mesh through the base class, which calls back into the
 * MakeMesh overrides. Layout wraps words at the view width and records each line's width and end
 * glyph, so AlignText can shift lines sideways. AlignBaseline then moves the whole mesh
 * vertically, and CombineAttributeMesh merges in shadow and outline copies. Spaces and newlines
 * get no quad, so the vertex, UV, colour and triangle arrays are all sized from _realTextLength.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

public class UILabel : UIView {
	// text
	[SerializeField]private UIFont			_fontData = null;
	[SerializeField]private string			_text = string.Empty;
	[SerializeField]private Color			_fontColor = Color.black;
	[SerializeField]private bool			_isRichText = true;
	[SerializeField]private UILineBreakMode	_lineBreakMode = UILineBreakMode.WithoutWordBreak;
	[SerializeField]private UITextAlignment	_alignment = UITextAlignment.Left;
	[SerializeField]private UIBaseLineAlignment _baseLineAlignment = UIBaseLineAlignment.Top;
	[SerializeField]private bool			_isShadow = false;
	[SerializeField]private Color			_shadowColor = Color.gray;
	[SerializeField]private float			_shadowOffsetX = 3f;
	[SerializeField]private float			_shadowOffsetY = -3f;
	[SerializeField]private bool			_isBorder = false;
	[SerializeField]private Color			_borderColor = Color.white;
	[SerializeField]private bool			_isAdjustsFontSize = false;
	[SerializeField]private int				_minimumFontSize = 1;
	/// <summary>
	/// When set, the text setter stores one asterisk per character instead of the given text.
	/// </summary>
	[SerializeField]private bool			_isPasscord = false;

	// temporal value
	private List<UITextAttribute<Color>>	_colorAttributeList = new List<UITextAttribute<Color>>();
	
	/// <summary>
	/// The first _showLength characters of _text, with markup removed once MakeAttributeData has
	/// parsed it.
	/// </summary>
	private string							_showText = string.Empty;
	/// <summary>
	/// Text of each laid-out line, filled by layout and read by GetTrimTexts; lines that end at an
	/// explicit newline or a word-wrap rewind keep a trailing '\n'.
	/// </summary>
	private List<string>					_textByLineList = new List<string>();
	/// <summary>
	/// Bounding box of all glyph quads from the last layout, measured from an origin at 0, so the
	/// box always includes the origin.
	/// </summary>
	private float							_fitWidth = 0f;
	private float							_fitHeight = 0f;
	/// <summary>
	/// Font size used for the current layout; MakeMeshVertices lowers it one step at a time while
	/// shrink-to-fit needs less height.
	/// </summary>
	private int								_realFontSize = 0;
	/// <summary>
	/// Pen x position at the end of each laid-out line, read by AlignText to centre or right-align
	/// that line.
	/// </summary>
	private List<float>						_lineWidthList = new List<float>();
	/// <summary>
	/// Glyph (quad) index just past each line's last glyph; AlignText uses it as an exclusive
	/// bound, so consecutive entries give each line's quad range.
	/// </summary>
	private List<int>						_lineLastVertexIndexList = new List<int>();
	/// <summary>
	/// Number of quads: characters in _showText other than spaces and newlines, e.g. "ab c\nd"
	/// gives 4.
	/// </summary>
	private int								_realTextLength = 0;
	/// <summary>
	/// How many characters of _text are shown; the typewriter animation raises it from 0, and most
	/// other paths reset it to the full length.
	/// </summary>
	private int								_showLength = 0;
	
#region ----- define animation method -----
	/// <summary>
	/// Stops every running animation, then counts linearly from startNumber to goalNumber, writing
	/// each step as decimal text.
	/// </summary>
	public UIViewAnimationInfo[] ChangeNumberAnimation(float duration, int startNumber, int goalNumber, UIViewAnimationInfo.AnimationCompleteDelegateMethod animationCompleteDelegate = null)
	{
		StopAllAnimation(true);
		return AddAnimationInfo(new UIViewAnimationInfo_Int( duration, startNumber, goalNumber, ApplyNumberAnimation, AnimationCurveOption.Linear, animationCompleteDelegate) );
	}
	/// <summary>
	/// The duration is per character, so the total time is duration times the raw text length; 0.05
	/// with 20 characters reveals 0 to 20 characters over one second.
	/// </summary>
	public UIViewAnimationInfo[] ShowTypeAnimation(float duration, UIViewAnimationInfo.AnimationCompleteDelegateMethod animationCompleteDelegate = null)
	{
		StopAllAnimation(true);
		return AddAnimationInfo(new UIViewAnimationInfo_Int( duration * (float)(_text.Length), 0, _text.Length, ApplyShowTypeAnimation, AnimationCurveOption.Linear, animationCompleteDelegate) );
	}
	/// <summary>
	/// Colours are packed into Vector4 so the generic vector animation can interpolate all four
	/// channels; unlike the number and typing animations, running animations are not stopped first.
	/// </summary>
	public UIViewAnimationInfo[] ChangeFontColorAnimation(float duration, Color goalColor, AnimationCurveOption animationCurveOption = AnimationCurveOption.Linear, UIViewAnimationInfo.AnimationCompleteDelegateMethod animationCompleteDelegate = null, UIViewAnimationInfo.ApplyAnimationDelegateMethod customApplyAnimationDelegate = null, int animationRepeatTime = 1)
	{
		Vector4 cur = new Vector4(_fontColor.r, _fontColor.g, _fontColor.b, _fontColor.a);
		Vector4 goal = new Vector4(goalColor.r, goalColor.g, goalColor.b, goalColor.a);
		return AddAnimationInfo(new UIViewAnimationInfo_Vector4( duration, cur, goal, ApplyFontColorAnimation, animationCurveOption, animationCompleteDelegate, customApplyAnimationDelegate, animationRepeatTime) );
	}
	public UIViewAnimationInfo[] ChangeShadowColorAnimation(float duration, Color goalColor, AnimationCurveOption animationCurveOption = AnimationCurveOption.Linear, UIViewAnimationInfo.AnimationCompleteDelegateMethod animationCompleteDelegate = null, UIViewAnimationInfo.ApplyAnimationDelegateMethod customApplyAnimationDelegate = null, int animationRepeatTime = 1)
	{
		Vector4 cur = new Vector4(_shadowColor.r, _shadowColor.g, _shadowColor.b, _shadowColor.a);
		Vector4 goal = new Vector4(goalColor.r, goalColor.g, goalColor.b, goalColor.a);
		return AddAnimationInfo(new UIViewAnimationInfo_Vector4( duration, cur, goal, ApplyShadowColorAnimation, animationCurveOption, animationCompleteDelegate, customApplyAnimationDelegate, animationRepeatTime) );
	}
	public UIViewAnimationInfo[] ChangeBorderColorAnimation(float duration, Color goalColor, AnimationCurveOption animationCurveOption = AnimationCurveOption.Linear, UIViewAnimationInfo.AnimationCompleteDelegateMethod animationCompleteDelegate = null, UIViewAnimationInfo.ApplyAnimationDelegateMethod customApplyAnimationDelegate = null, int animationRepeatTime = 1)
	{
		Vector4 cur = new Vector4(_borderColor.r, _borderColor.g, _borderColor.b, _borderColor.a);
		Vector4 goal = new Vector4(goalColor.r, goalColor.g, goalColor.b, goalColor.a);
		return AddAnimationInfo(new UIViewAnimationInfo_Vector4( duration, cur, goal, ApplyBorderColorAnimation, animationCurveOption, animationCompleteDelegate, customApplyAnimationDelegate, animationRepeatTime) );
	}
	/// <summary>
	/// Writes the fields directly rather than through the text setter, because the setter calls
	/// StopAllAnimation and would end this animation on its first step.
	/// </summary>
	protected virtual void ApplyNumberAnimation(UIViewAnimationInfo animationInfo)
	{
		_text = (int)(((UIViewAnimationInfo_Int)animationInfo).currentValue) + "";
		_showLength = _text.Length;
		Commit();
	}
	protected virtual void ApplyShowTypeAnimation(UIViewAnimationInfo animationInfo)
	{
		// Reveals the first N characters of _text; Commit cuts _showText to that length.
		_showLength = (int)(((UIViewAnimationInfo_Int)animationInfo).currentValue);
		Commit();
	}
	protected virtual void ApplyFontColorAnimation(UIViewAnimationInfo animationInfo)
	{
		Vector4 val = ((UIViewAnimationInfo_Vector4)animationInfo).currentValue;
		// Goes through the property, so ChangeColor runs only when the interpolated colour
		// actually differs.
		fontColor = new Color(val.x, val.y, val.z, val.w);
	}
	protected virtual void ApplyShadowColorAnimation(UIViewAnimationInfo animationInfo)
	{
		Vector4 val = ((UIViewAnimationInfo_Vector4)animationInfo).currentValue;
		shadowColor = new Color(val.x, val.y, val.z, val.w);
	}
	protected virtual void ApplyBorderColorAnimation(UIViewAnimationInfo animationInfo)
	{
		Vector4 val = ((UIViewAnimationInfo_Vector4)animationInfo).currentValue;
		borderColor = new Color(val.x, val.y, val.z, val.w);
	}
#endregion

#region -------------------- property --------------------
#region ------- data form --------
	// font attribute.
	public UIFont fontData
	{
		get { return _fontData; }
		set
		{
			if (_fontData != value)
			{
				_fontData = value;
				Commit();
			}
		}
	}
	// text.
	public string text
	{
		get { return _text; }
		set
		{
			// Commit runs only when the stored text changes, which avoids a rebuild when the same
			// text is set again.
			bool isChange = false;

			// In password mode only the length is compared: "abc" followed by "xyz" stays "***"
			// and does not recommit.
			if (_isPasscord)
			{
				// Null clears the text; an already empty text is left alone.
				if (value == null)
				{
					if (_text.Length != 0)
					{
						_text = string.Empty;
						isChange = true;
					}
				}
				else if (_text.Length != value.Length)
				{
					string passcord = string.Empty;
					for (int i = 0 ; i < value.Length ; ++i)
						passcord += "*";
					
					_text = passcord;
					isChange = true;
				}
			}
			else
			{
				// Outside password mode null is stored as the empty string, so _text.Length is
				// safe everywhere else.
				if (_text != value)
				{
					_text = value;
					
					if (_text == null)
						_text = string.Empty;
					
					isChange = true;
				}
			}

			if (isChange)
			{
				// Any real change ends running animations and shows the whole new text.
				StopAllAnimation(true);
				_showLength = _text.Length;
				Commit();
			}
		}
	}
	public UILineBreakMode lineBreakMode
	{
		get { return _lineBreakMode; }
		set
		{
			if (_lineBreakMode != value)
			{
				_lineBreakMode = value;
				Commit();
			}
		}
	}
	// font color.
	public Color fontColor
	{
		get { return _fontColor; }
		set
		{
			if (_fontColor != value)
			{
				_fontColor = value;
				// Colour changes call ChangeColor rather than Commit, so the layout is not
				// recomputed.
				ChangeColor();
			}
		}
	}
	public Color borderColor
	{
		get { return _borderColor; }
		set
		{
			if (_borderColor != value)
			{
				_borderColor = value;
				ChangeColor();
			}
		}
	}
	public Color shadowColor
	{
		get { return _shadowColor; }
		set
		{
			if (_shadowColor != value)
			{
				_shadowColor = value;
				ChangeColor();
			}
		}
	}
	// text alignment.
	public UITextAlignment alignment
	{
		get { return _alignment; }
		set
		{
			if (_alignment != value)
			{
				_alignment = value;
				// Commit lays the text out again, so alignment is applied to fresh vertices.
				Commit();
			}
		}
	}
	// baseline alignment;
	public UIBaseLineAlignment baseLineAlignment
	{
		get { return _baseLineAlignment; }
		set
		{
			if (_baseLineAlignment != value)
			{
				_baseLineAlignment = value;
				// Only AlignBaseline runs, which moves the existing mesh vertically.
				AlignBaseline();
			}
		}
	}
	
	// shadow.
	public bool isShadow
	{
		get { return _isShadow; }
		set
		{
			if (_isShadow != value)
			{
				_isShadow = value;
				// Shadow and border need Commit, because CombineAttributeMesh merges their extra
				// copies into the mesh itself.
				Commit();
			}
		}
	}

	public bool isBorder
	{
		get { return _isBorder; }
		set
		{
			if(_isBorder != value)
			{
				_isBorder = value;
				Commit();
			}
		}
	}

	// size to fit.
	public Vector2 fitSize
	{
		// Valid only after a layout; it reads the bounding box saved by CheckAndMakeMeshVertices.
		get { return new Vector2(_fitWidth, _fitHeight); }
	}
#endregion

	// custom initialize.
	private void CustomInit()
	{
		// Removing the handler before adding it keeps exactly one subscription, even if this runs
		// more than once.
		if (_fontData != null)
		{
			Font.textureRebuilt -= RebuildCallback;
			Font.textureRebuilt += RebuildCallback;
		}
		
		Commit();
	}

#region ------- life cycle ------
	/// <summary>
	/// Sets up the font material and shader, computes the initial shown text and quad count, runs
	/// the base wake-up, then registers for font texture rebuilds and commits.
	/// </summary>
	protected void Awake()
	{
		if (_fontData == null)
			PrintError("Font Data is Null");
		else
		{
			// set font material shader.
			_fontData.fontFormatter.font.material.shader = Shader.Find("UIKit/Text");
			
			// set easy material.
			easyMaterial = _fontData.fontFormatter.font.material;
		}
		
		// set temporal value.
		_showLength = _text.Length;
		_showText = _text.Substring(0, _showLength);
		// Newlines become spaces and all spaces are removed, which leaves only the characters that
		// get quads.
		_realTextLength = _showText.Replace('\n', ' ').Replace(" ", string.Empty).Length;

		// base class call.
		base.Awake();

		// set rich text default.
		if (_isRichText == false)
			_isRichText = true;
		
		// custom init.
		CustomInit();
	}

	/// <summary>
	/// After the base redraw, labels are set to ignore user interaction.
	/// </summary>
	public override void RedrawObjectForKitMaker ()
	{
		base.RedrawObjectForKitMaker();

		// set user interactive false;
		isUserInteractive = false;
	}
	
	/// <summary>
	/// Does a full refresh: shows the whole text again, redoes markup parsing, material and glyph
	/// requests, runs the base redraw, then commits.
	/// </summary>
	[ContextMenu("RedrawObject %w")]
	public override void Redraw()
	{
		if (_fontData == null)
		{
			PrintError("Font Data is Null");
			return;
		}
		
		// set temporal value.
		_showLength = _text.Length;
		_showText = _text.Substring(0, _showLength);
		
		// clear and make attribute data.
		ClearAttributeData();
		
		if (_isRichText)
			MakeAttributeData();
		
		// set temporal value.
		_realTextLength = _showText.Replace('\n', ' ').Replace(" ", string.Empty).Length;

		// set material.
		easyMaterial = _fontData.fontFormatter.font.material;
		easyMaterial.mainTexture = _fontData.fontFormatter.font.material.mainTexture;
		
		// request character in texture.
		_fontData.RequestCharactersInTexture(_showText);
		
		// clear width, index array.
		_lineWidthList.Clear();
		_lineLastVertexIndexList.Clear();

		// base class call.
		base.Redraw();

		// commit text.
		Commit();
	}
	
	/// <summary>
	/// Unsubscribes so that font texture rebuilds no longer reach this label once it is released.
	/// </summary>
	protected override void Dealloc()
	{
		// base class call.
		base.Dealloc();
		
		Font.textureRebuilt -= RebuildCallback;
	}
#endregion

#region ------- public ------
	// commit text.
	public void Commit()
	{
		// Without a font nothing is rebuilt and the current mesh stays as it is.
		if (_fontData == null)
			return;
		
		// set temporal value.
		_showText = _text.Substring(0, _showLength);
		
		// clear and make attribute data.
		ClearAttributeData();
		
		// Parsing may shorten _showText by removing markup, so the quad count below must be
		// computed after it.
		if (_isRichText)
			MakeAttributeData();
		
		_realTextLength = _showText.Replace('\n', ' ').Replace(" ", string.Empty).Length;

		// set material.
		easyMaterial = _fontData.fontFormatter.font.material;
		easyMaterial.mainTexture = _fontData.fontFormatter.font.material.mainTexture;
	
		// request character in texture.
		_fontData.RequestCharactersInTexture(_showText);
		
		// clear width, index array.
		_lineWidthList.Clear();
		_lineLastVertexIndexList.Clear();
		
		// set renderer state.
		if (_realTextLength <= 0) {
			SetRendererState();
		}
		// set mesh vertices, uv, colors.
		else if (easyMesh != null && easyMesh.vertices != null && easyMesh.vertices.Length == _realTextLength * 4) {
			easyMesh.vertices = MakeMeshVertices();
			easyMesh.uv = MakeMeshUVs();
			easyMesh.colors = MakeMeshColors();
			easyMesh.triangles = MakeMeshTriangles();
			easyMesh.RecalculateBounds();
			
			// align text.
			AlignText();

			// align baseline.
			AlignBaseline();

			// combine attribute mesh.
			CombineAttributeMesh();
		} else {
			// Otherwise the mesh is rebuilt through the overridden MakeMeshData, which also aligns
			// the text and merges the attribute meshes.
			RemoveMeshData();
			MakeMeshData();
		}
	}
	
	// size to fit
	public void SizeToFit(bool fixedWidth = false, bool fixedHeight = false)
	{
		// Each axis that is not fixed takes the size measured by the last layout.
		if(fixedWidth == false)
			width = fitSize.x;
		
		if (fixedHeight == false)
			height = fitSize.y;
	}
	
	/// <summary>
	/// Splits the laid-out lines into pages whose line count fits the view height, joining each
	/// page's lines into one string.
	/// </summary>
	public void GetTrimTexts(ref List<string> resTexts)
	{
		resTexts.Clear();
		if (_showText.Length == 0 || _fontData == null)
			return;
		
		System.Func<int, int, string> CreateTrim = delegate(int start, int end) {
			string text = string.Empty;

			for (int i = start; i < end; ++i)
			{
				text += _textByLineList[i];
			}

			return text;
		};

		// One line spacing is added to the height before dividing; height 100, spaceHeight 10,
		// lineSpacing 1 and lineHeight 30 give 110/30, so 3 lines per page.
		float spaceHeight = height + _fontData.spaceHeight * _fontData.lineSpacing;
		// A view shorter than one line still gets one line per page, which keeps the step above
		// zero.
		int linePerOneStep = (spaceHeight < _fontData.lineHeight ? 1 :
			(int)(spaceHeight / fontData.lineHeight));
		// Rounds the line count up to a whole number of pages: 7 lines at 3 per page gives 9, so
		// steps 0, 3 and 6.
		int maxStep = Mathf.CeilToInt((float)(_textByLineList.Count) / linePerOneStep) * linePerOneStep;

		for (int step = 0; step < maxStep; step += linePerOneStep)
		{
			int end = step + linePerOneStep;

			if (end < _textByLineList.Count)
			{
				resTexts.Add(CreateTrim(step, end));
			}
			else
			{
				resTexts.Add(CreateTrim(step, _textByLineList.Count));
			}
		}
	}
#endregion

#region ------- private -------
	/// <summary>
	/// The base class builds the mesh through the overrides below; alignment and the attribute
	/// meshes must come after it because they read and rewrite that mesh.
	/// </summary>
	protected override void MakeMeshData()
	{
		// base class call.
		base.MakeMeshData();
		
		// align text.
		AlignText();

		// align baseline.
		AlignBaseline();

		// combine attribute mesh.
		CombineAttributeMesh();
	}
	
	protected override Vector3[] MakeMeshVertices()
	{
		if (_realTextLength == 0 || _showText.Length == 0 || _fontData == null)
			return null;
		
		// Parsing can make _showText shorter than _showLength, so the cut uses whichever is
		// smaller.
		string[][] textSet = MakeTextSet(_showText.Substring(0, (_showText.Length < _showLength) ? _showText.Length : _showLength));

		Vector3[] resMeshVertices = null;
		// Layout starts at the font's full size; each failed attempt lowers the size by one and
		// requests glyphs at the new size.
		_realFontSize = _fontData.fontSize;
		// make mesh vertices have _isAdjustsFontSize option.
		while(!CheckAndMakeMeshVertices(textSet, out resMeshVertices))
		{
			_realFontSize--;
			_fontData.RequestCharactersInTexture(_showText, _realFontSize);
		}
		return resMeshVertices;
	}
	private bool CheckAndMakeMeshVertices(string[][] textSet, out Vector3[] meshVertices)
	{
		// line break mode.
		UILineBreakMode lineBreakMode = _lineBreakMode;
		// A global setting, when present, overrides this label's line break mode.
		if (UIViewGlobalSetting.ContainOption(UIViewGlobalSettingOption.Label_LineBreakMode))
			lineBreakMode = (UILineBreakMode)UIViewGlobalSetting.GetOption(UIViewGlobalSettingOption.Label_LineBreakMode);
		
		StringBuilder strBuilder = new StringBuilder();
		int index = 0;
		// Spaces and newlines advance the pen but write no quad, so four vertices per counted
		// glyph are enough.
		meshVertices = new Vector3[4 * _realTextLength];
		float startPositionX = 0f;
		float startPositionY = 0f;

		CharacterInfo characterInfo;
		float maxX, maxY, minX, minY;
		float characterWidth, characterSize;
		float spaceSize = 0f;
		float spaceWidth = 0f;
		float lineWidth = 0f;
		float wordWidth = 0f;
		float originMinX, originMaxX, originMinY, originMaxY;
		
		originMinX = originMinY = 0f;
		originMaxX = originMaxY = 0f;
		_fitWidth = 0f;
		_fitHeight = 0f;
		_lineWidthList.Clear();
		_lineLastVertexIndexList.Clear();
		_textByLineList.Clear();

		// Ends the current line. It records its width and end glyph index, moves the pen down by
		// lineHeight scaled by realFontSize/fontSize, and saves the line text. For example,
		// lineHeight 30 at size 15 of 20 gives a step of 22.5.
		System.Action<StringBuilder> MakeNextLine = delegate(StringBuilder stringBuilder) {
			_lineWidthList.Add(startPositionX);
			_lineLastVertexIndexList.Add(index);
			startPositionX = 0f;
			startPositionY -= _fontData.lineHeight * ((float)_realFontSize / (float)_fontData.fontSize);
			_textByLineList.Add(stringBuilder.ToString());
			stringBuilder.Remove(0, stringBuilder.Length);
			lineWidth = 0f;
			wordWidth = 0f;
		};
		
		for (int j = 0 ; j < textSet.Length ; ++j)
		{
			// Each newline-separated paragraph after the first starts a new line, and the '\n' is
			// kept in the saved line text.
			if (j != 0)
			{
				strBuilder.Append( '\n' );
				MakeNextLine(strBuilder);
			}
			
			lineWidth = spaceWidth = 0f;
			for (int i = 0 ; i < textSet[j].Length ; ++i)
			{
				bool isWordBreak = false;
				// The first word of a paragraph gets no leading space; it only measures the space
				// width (advance plus the font's extra space width) for the words that follow.
				if (i == 0)
				{
					ApplyTextData(' ', out characterInfo, out spaceSize, out characterSize);
					spaceWidth = spaceSize + _fontData.spaceWidth;
				}
				else
				{
					// A space that would cross the view width wraps before it is placed.
					if (startPositionX + spaceWidth > _width)
					{
						MakeNextLine(strBuilder);
					}
					
					strBuilder.Append( ' ' );
					startPositionX += spaceWidth;
					lineWidth += spaceWidth;
				}
				
				wordWidth = 0f;
				for (int k = 0 ; k < textSet[j][i].Length ; ++k)
				{
					ApplyTextData( textSet[j][i][k], out characterInfo, out characterWidth, out characterSize );
					
					if (startPositionX + characterWidth > _width)
					{
						// In WithoutWordBreak mode, the first overflow inside a word moves the
						// whole word to a new line. The glyph index is rewound by k so the word's
						// quads are rewritten, and setting k to -1 restarts the word at its first
						// character. The line keeps the width it had before this word. isWordBreak
						// allows this only once per word, so a word wider than the view falls back
						// to breaking between characters.
						if (lineBreakMode == UILineBreakMode.WithoutWordBreak && isWordBreak == false && lineWidth > spaceWidth)
						{
							isWordBreak = true;
							index -= k;
							// Trims the characters of this word already appended, plus the one
							// before them, from the line text.
							int start = System.Math.Max(0, strBuilder.Length - (k + 1));
							int end = System.Math.Min(strBuilder.Length, k + 1);

							strBuilder.Remove( start, end); 
							strBuilder.Append( '\n' );

							startPositionX = lineWidth;
							MakeNextLine(strBuilder);								
							k = -1;
							continue;
						}
						else
						{
							// Otherwise the line breaks between characters.
							MakeNextLine(strBuilder);
						}
					}
					
					strBuilder.Append( textSet[j][i][k] );
					// Quad corners come from the glyph bounds scaled by characterSize. The order
					// is bottom-left, top-left, top-right, bottom-right, and the top corners are
					// shifted by _skew to slant the glyph.
					minX = startPositionX + (characterInfo.minX * characterSize);
					minY = startPositionY + (characterInfo.minY * characterSize);
					maxX = startPositionX + (characterInfo.maxX * characterSize);
					maxY = startPositionY + (characterInfo.maxY * characterSize);
					meshVertices[index * 4] = new Vector3(minX, minY, 0f);
					meshVertices[index * 4 + 1] = new Vector3(minX + _skew, maxY, 0f);
					meshVertices[index * 4 + 2] = new Vector3(maxX + _skew, maxY, 0f);
					meshVertices[index * 4 + 3] = new Vector3(maxX, minY, 0f);
					startPositionX += characterWidth + _fontData.letterSpacing;
					wordWidth += (characterWidth + _fontData.letterSpacing);
					index++;
					
					// The box starts at 0 and only widens, so fit size includes the origin.
					if(originMinX > minX) originMinX = minX;
					if(originMaxX < maxX) originMaxX = maxX;
					if(originMinY > minY) originMinY = minY;
					if(originMaxY < maxY) originMaxY = maxY;
					// Fails when the current line's depth plus this glyph's height exceeds the
					// view height. For example, a line at y -60 with a glyph 25 tall gives 85,
					// which is more than a height of 80, so the layout retries one size smaller.
					if(_isAdjustsFontSize && _realFontSize > _minimumFontSize &&
						(-startPositionY + (maxY - minY) > height))
					{
						return false;
					}
				}
				lineWidth += wordWidth;
			}
		}

		// for textByLine.
		MakeNextLine(strBuilder);

		_fitWidth = originMaxX - originMinX;
		_fitHeight = originMaxY - originMinY;
		return true;
	}
	
	protected override Vector2[] MakeMeshUVs()
	{
		if (_realTextLength == 0 || _showText.Length == 0 || _fontData == null)
			return null;
		
		int j = 0;
		Vector2[] meshUVs = new Vector2[4 * _realTextLength];

		CharacterInfo characterInfo;
		float minU, maxU, minV, maxV;
		for (int i = 0 ; i < _showText.Length ; ++i)
		{
			// UV quad j matches vertex quad j because both skip spaces and newlines in text order.
			if(_showText[i] == '\n' || _showText[i] == ' ') continue;

			_fontData.GetCharacterInfo(_showText[i], out characterInfo, _realFontSize);
			minU = Mathf.Min(characterInfo.uvTopLeft.x, characterInfo.uvBottomRight.x);
			maxU = Mathf.Max(characterInfo.uvTopLeft.x, characterInfo.uvBottomRight.x);
			minV = Mathf.Min(characterInfo.uvTopLeft.y, characterInfo.uvBottomRight.y);
			maxV = Mathf.Max(characterInfo.uvTopLeft.y, characterInfo.uvBottomRight.y);
			
			// When the top edge has no width in U, the glyph lies turned in the texture, so
			// corners 1 and 3 trade UVs.
			if ( characterInfo.uvTopLeft.x == characterInfo.uvTopRight.x )
			{
				meshUVs[j * 4] = new Vector2(minU, maxV);
				meshUVs[j * 4 + 3] = new Vector2(minU, minV);
				meshUVs[j * 4 + 2] = new Vector2(maxU, minV);
				meshUVs[j * 4 + 1] = new Vector2(maxU, maxV);
			}
			else
			{
				meshUVs[j * 4] = new Vector2(minU, maxV);
				meshUVs[j * 4 + 1] = new Vector2(minU, minV);
				meshUVs[j * 4 + 2] = new Vector2(maxU, minV);
				meshUVs[j * 4 + 3] = new Vector2(maxU, maxV);
			}
			j++;
		}
		
		return meshUVs;
	}
	
	protected override Color[] MakeMeshColors()
	{
		if (_realTextLength == 0 || _showText.Length == 0 || _fontData == null)
			return null;

		// Renderer visibility is refreshed here too, since colour and alpha decide it.
		SetRendererState();
		
		Color[] meshColors = new Color[4 * _realTextLength];
		for (int i = 0 ; i < meshColors.Length ; ++i)
		{
			// i / 4 turns a vertex index into its glyph index, so all four corners of a quad share
			// one colour.
			Color col = GetFontColor(i / 4);
			meshColors[i] = col;
			// Alpha is multiplied by the parent's and the view's alpha; 1 × 0.5 × 0.8 gives 0.4.
			meshColors[i].a = col.a * _parentAlpha * _alpha;
		}
		return meshColors;
	}
	
	protected override int[] MakeMeshTriangles()
	{
		if (_realTextLength == 0 || _showText.Length == 0 || _fontData == null)
			return null;
		
		// The base class supplies the six indices of one quad; each glyph adds 4, so glyph 2's
		// indices are offset by 8.
		int[] firstTraingle = base.MakeMeshTriangles();
		int[] meshTriangle = new int [6 * _realTextLength];
		for (int i = 0 ; i < _realTextLength ; ++i)
		{
			meshTriangle[i * 6] = firstTraingle[0] + i * 4;
			meshTriangle[i * 6 + 1] = firstTraingle[1] + i * 4;
			meshTriangle[i * 6 + 2] = firstTraingle[2] + i * 4;
			meshTriangle[i * 6 + 3] = firstTraingle[3] + + i * 4;
			meshTriangle[i * 6 + 4] = firstTraingle[4] + i * 4;
			meshTriangle[i * 6 + 5] = firstTraingle[5] + i * 4;
		}
		return meshTriangle;
	}
	
	protected override void ChangeBoxColider()
	{
		// The anchor point value holds two digits: the tens digit is the vertical position and the
		// ones digit the horizontal, each 1-based. For example, 23 gives horizontal index 2 and
		// vertical index 1.
		int tempHorizontal = (int)_anchorPoint % 10 - 1;
		int tempVertical = (int)_anchorPoint / 10 - 1;
		
		if (_boxCollider == null)
			_boxCollider = GetComponent<BoxCollider>();
		
		// The collider matches the view size, and its centre is offset from the anchor; AlignText
		// and AlignBaseline use its left and bottom edges as the text origin.
		_boxCollider.size = new Vector3(_width, _height, 1f);
		_boxCollider.center = new Vector3(
			_width * ( anchorFactorInv[tempHorizontal] - 0.5f ),
			_height * ( anchorFactor[tempVertical] - 0.5f ));
	}

	/// <summary>
	/// Wrapping depends on _width, so a size change needs a full relayout.
	/// </summary>
	protected override void ChangeViewSize()
	{
		base.ChangeViewSize();

		// commit.
		Commit();
	}

	protected override void SetRendererState ()
	{
		// The renderer is hidden when nothing is visible: no glyphs, zero view or parent alpha, or
		// a fully transparent font colour.
		if(_realTextLength <= 0 || _alpha == 0f || _parentAlpha == 0f || _fontColor.a == 0)
		{
			renderer.enabled = false;
		}
		else
		{
			renderer.enabled = true;
		}
	}
	
	/* 주어진 position에 해당하는 color를 얻는다. */
	private Color GetFontColor(int position)
	{
		// The first colour range whose inclusive bounds contain the glyph index wins; a glyph
		// outside every range uses _fontColor.
		if (_isRichText)
		{
			foreach(UITextAttribute<Color> attr in _colorAttributeList)
			{
				if(attr.startPosition <= position && position <= attr.endPosition)
				{
					return attr.value;
				}
			}
		}
		return _fontColor;
	}
	
	/// <summary>
	/// Splits the text into paragraphs, then words. Consecutive spaces give empty words, e.g. "a
	/// b" gives "a", "", "b", and each empty word still adds a space width.
	/// </summary>
	private string[][] MakeTextSet(string text)
	{
		List<string[]> resValue = new List<string[]>();
		string[] textPart = text.Split('\n');
		for (int i = 0 ; i < textPart.Length ; ++i)
		{
			resValue.Add(textPart[i].Split(' '));
		}
		return resValue.ToArray();
	}
	
	private void ApplyTextData(char character, out CharacterInfo characterInfo, out float characterWidth, out float characterSize)
	{
		_fontData.GetCharacterInfo( character, out characterInfo, _realFontSize );
		// The scale depends only on the font, not the character; the width is the glyph's advance
		// times that scale.
		characterSize = _fontData.characterSize * 0.1f * _fontData.adjustFontSize;
		characterWidth = characterInfo.advance * characterSize;
	}

	/// <summary>
	/// Merges shadow and outline copies under the text. Slot 0 holds the shadow, the border copies
	/// fill the slots just before the last, and the text goes last. With both on there are 6 slots:
	/// shadow 0, borders 1 to 4, text 5.
	/// </summary>
	private void CombineAttributeMesh()
	{
		int meshCount = 0;
		if (_isShadow) meshCount++;
		if (_isBorder) meshCount += 4;
		if (meshCount <= 0) return;
		
		// The text is copied into a temporary mesh first, because CombineMeshes overwrites
		// easyMesh.
		Mesh tempMesh = new Mesh();
		tempMesh.vertices = easyMesh.vertices;
		tempMesh.uv = easyMesh.uv;
		tempMesh.colors = easyMesh.colors;
		tempMesh.triangles = easyMesh.triangles;

		CombineInstance[] combine = new CombineInstance[meshCount + 1];	// create shadow & border text mesh.
		combine[ combine.Length - 1 ].mesh = tempMesh;

		if (_isShadow)
			CreateShadowMesh( ref combine );
		
		if (_isBorder)
			CreateBorderMesh( ref combine );
		
		easyMesh.CombineMeshes(combine, true, false);
		
		// CombineMeshes copies the data into easyMesh, so the temporary meshes can be destroyed
		// afterwards.
		for (int i = 0 ; i < combine.Length ; ++i)
			DestroyImmediate( combine[i].mesh );
	}

	private void CreateShadowMesh(ref CombineInstance[] combine)
	{
		int vertexCount = easyMesh.vertices.Length;
		Vector3[] tempVertices = new Vector3 [vertexCount];
		Color[] tempColors = new Color [vertexCount];
		
		for (int i = 0 ; i < vertexCount ; ++i)
		{
			// The shadow is moved by its offset and given the largest z offset (0.0002), compared
			// with the border's 0.0001 and the text's 0.
			tempVertices[i] = new Vector3(
				easyMesh.vertices[i].x + _shadowOffsetX,
				easyMesh.vertices[i].y + _shadowOffsetY,
				easyMesh.vertices[i].z + 0.0002f);
			
			tempColors[i] = _shadowColor;
			tempColors[i].a = _shadowColor.a * _parentAlpha * _alpha;
		}
		
		Mesh tempMesh = new Mesh();
		tempMesh.vertices = tempVertices;
		tempMesh.uv = easyMesh.uv;
		tempMesh.colors = tempColors;
		tempMesh.triangles = easyMesh.triangles;

		combine[0].mesh = tempMesh;
	}

	private void CreateBorderMesh(ref CombineInstance[] combine)
	{
		float width = 1f;
		float height = 1f;

		float x = 0f;
		float y = 0f;

		int vertexCount = easyMesh.vertices.Length;
		Vector3[] tempVertices = new Vector3 [vertexCount];
		Color[] tempColors = new Color [vertexCount];
		
		// Makes four copies, each shifted one unit diagonally (up-left, up-right, down-left,
		// down-right), to draw the outline. Copy i goes into slot length − (i + 2).
		for (int i = 0 ; i < 4 ; ++i)
		{
			for (int j = 0 ; j < vertexCount ; ++j)
			{
				tempColors[j] = _borderColor;
				tempColors[j].a = _borderColor.a * _parentAlpha * _alpha;
				x = easyMesh.vertices[j].x;
				y = easyMesh.vertices[j].y;
				
				switch(i)
				{
				case 0:
					x -= width;
					y += height;
					break;
				case 1:
					x += width;
					y += height;
					break;
				case 2:
					x -= width;
					y -= height;
					break;
				case 3:
					x += width;
					y -= height;
					break;
				}

				tempVertices[j] = new Vector3(x, y, easyMesh.vertices[j].z + 0.0001f);
			}
			
			Mesh tempMesh = new Mesh();
			tempMesh.vertices = tempVertices;
			tempMesh.uv = easyMesh.uv;
			tempMesh.colors = tempColors;
			tempMesh.triangles = easyMesh.triangles;

			combine[combine.Length - (i + 2)].mesh = tempMesh;
		}
	}
	
	private void AlignText()
	{
		// Runs only after a layout has filled the line lists.
		if(_lineLastVertexIndexList.Count == 0) return;
		
		UITextAlignment alignment = _alignment;
		Vector3[] tempVertices = easyMesh.vertices;
		int _lineLastVertexIndex = 0;
		
		float marginX = 0f;
		float lineWidth = 0f;

		for (int j = 0 ; j < _lineLastVertexIndexList.Count ; ++j)
		{
			lineWidth = _lineWidthList[j];
			marginX = 0;

			switch (alignment)
			{
            case UITextAlignment.Left:
                marginX = 0;
                break;
            case UITextAlignment.Center:
                // Centring uses the free width: view width 200 with a line of 120 gives a margin
                // of 40.
                marginX = (_width - lineWidth) * 0.5f;
                break;
            case UITextAlignment.Right:
                marginX = _width - lineWidth;
                break;
			}

			// Moves the text origin to the collider's left edge, so alignment follows the anchor
			// point.
			marginX += _boxCollider.center.x - _boxCollider.size.x * .5f;

			for (int i = _lineLastVertexIndex ; i < _lineLastVertexIndexList[j] ; ++i)
			{
				for (int k = 0 ; k < 4 ; ++k)
				{
					tempVertices[i * 4 + k].Set(tempVertices[i * 4 + k].x + marginX,
						tempVertices[i * 4 + k].y, tempVertices[i * 4 + k].z);
				}
			}

			// The next line's quads start where this line's quads ended.
			_lineLastVertexIndex = _lineLastVertexIndexList[j];
		}
		
		easyMesh.vertices = tempVertices;
		easyMesh.RecalculateBounds();
	}

	private void AlignBaseline()
	{ 	
		if(easyMesh.vertices.Length == 0) return;

		Vector3[] tempVertices = easyMesh.vertices;
		
		// Measured before the shadow and border copies are merged, so only the text's own height
		// counts.
		float meshHeight = easyMesh.bounds.size.y;
		float marginY = 0;
		
		switch (_baseLineAlignment)
		{
        case UIBaseLineAlignment.Top:
            // Top places the mesh's top at the view top: height 100 and a mesh 40 tall give a
            // margin of 60.
            marginY = _height - meshHeight;
            break;
        case UIBaseLineAlignment.Center:
            marginY = (_height - meshHeight) * 0.5f;
            break;
        case UIBaseLineAlignment.Bottom:
            marginY = 0;
            break;
        }

		// Subtracting bounds.min.y first brings the mesh bottom to 0, so the margin is measured
		// from there.
		marginY -= easyMesh.bounds.min.y;
		marginY += _boxCollider.center.y - _boxCollider.size.y * .5f;

		for (int i = 0 ; i < tempVertices.Length ; ++i)
		{
			tempVertices[i].Set(tempVertices[i].x, tempVertices[i].y + marginY, tempVertices[i].z);
		}

		easyMesh.vertices = tempVertices;
		easyMesh.RecalculateBounds();
	}
	
	// attribute data.
	// apply clear.
	private void ClearAttributeData()
	{
		_colorAttributeList.Clear();
	}
	
	// make attribute data.
	private void MakeAttributeData()
	{
		string text = null;
		Dictionary<string,object> attrDictionary = null;
		
		// On a successful parse, _showText is replaced by the text without markup, and any colour
		// ranges are collected.
		if(UITextParser.Parse(_showText, out text, out attrDictionary))
		{	
			_showText = text;

			// color.
			if (attrDictionary.ContainsKey("Color"))
				_colorAttributeList.AddRange( attrDictionary["Color"] as List<UITextAttribute<Color>>);
		}
	}
	
	// rebuild callback.
	private void RebuildCallback(Font font)
	{
		// The font event fires for every font; Unity's object-to-bool conversion is false for
		// destroyed objects, so only a live font formatter whose font matches this label triggers
		// a rebuild.
		if (true == _fontData &&
			true == _fontData.fontFormatter &&
			 font == _fontData.fontFormatter.font)
		{
			RebuildCallback();
		}
	}
	
	private void RebuildCallback()
	{
		// Empty text has nothing to redraw after a font texture rebuild.
		if (_text.Length != 0)
		{
			// font formatter rebuild callback.
			Commit();
		}
	}
#endregion
#endregion
}
