/*
 * Renders a string as a Unity mesh with one textured quad for each visible character, using sprite
 * definitions looked up in a UIImageFont. SetText and every Render call run Commit, which rebuilds
 * the mesh from scratch. Vertices, UVs, colors and triangles are built in separate passes that
 * skip the same characters, so quad i refers to the same glyph in every array. AlignText then
 * shifts the quads horizontally and AlignBaseline shifts them vertically. Commit does nothing
 * until SetImageFont has supplied a font, and newlines are laid out like spaces, so all text sits
 * on one row.
 */
using UnityEngine;
using System.Collections.Generic;

public class AWImageLabelRenderer : BitmapFont.Renderer {
	private Material _material;
	
	private string _text = string.Empty;
	private UIImageFont _imageFont;
	private float _width;
	private float _height;
	private Align _alignment;
	private VerticalAlign _baseLineAlignment;
	private Color _fontColor = Color.black;
	private Color _multColor = Color.white;

	/// <summary>
	/// Count of characters that are neither spaces nor newlines; it sizes the vertex, UV and color
	/// arrays at four entries per character and the triangle array at six.
	/// </summary>
	private int _realTextLength = 0;
	/// <summary>
	/// One entry per laid-out line: its total pen advance. MakeMeshVertices fills this and the list
	/// below, and AlignText reads them by the same index.
	/// </summary>
	private List<float> _widthByLineList = new List<float>();
	/// <summary>
	/// Quad count at the end of each line, so line k owns the quads from entry k-1 (or 0) up to
	/// entry k.
	/// </summary>
	private List<int> _vertexIndexByLineList = new List<int>();
	
	public AWImageLabelRenderer() {}

	public AWImageLabelRenderer( string fontName,
	                           float size,
	                           float width,
	                           float height,
	                           BitmapFont.Renderer.Align align = BitmapFont.Renderer.Align.Left,
	                           BitmapFont.Renderer.VerticalAlign verticalAlign = BitmapFont.Renderer.VerticalAlign.Top,
	                           float spaceAdvance = 0.25f,
	                           float lineSpacing = 1.0f,
	                           float letterSpacing = 0.0f,
	                           float tabSpacing = 4.0f,
	                           float leftMargin = 0.0f,
	                           float rightMargin = 0.0f ) {
		Init( fontName, size, width, height, align, verticalAlign, spaceAdvance, lineSpacing, letterSpacing, tabSpacing, leftMargin, rightMargin );
	}

	/// <summary>
	/// Only the box size and the alignments are kept; the spacing and margin arguments are not
	/// stored, and the vertical alignment is overwritten just below.
	/// </summary>
	public override void Init (string fontName, float size, float width, float height, 
	                           BitmapFont.Renderer.Align align, 
	                           BitmapFont.Renderer.VerticalAlign verticalAlign, 
	                           float spaceAdvance, float lineSpacing, 
	                           float letterSpacing, float tabSpacing, 
	                           float leftMargin, float rightMargin ) {
		_width = width;
		_height = height;
		_alignment = align;
		_baseLineAlignment = verticalAlign; 
		
		// baseLine{} 에 의존하지 않기 위해 일단은 VerticalAlign.Top으로.
		_baseLineAlignment = VerticalAlign.Top;
	}

	/// <summary>
	/// Frees the mesh object that Commit created.
	/// </summary>
	public override void Destruct() {
		GameObject.Destroy(mMesh);
	}

	/// <summary>
	/// The mesh is rebuilt at once with the new text and color, and the result is always true.
	/// </summary>
	public override bool SetText (string text, Color color) {
		_text = text;
		_fontColor = color;
		Commit();
		return true;
	}
	
	public override string GetText () {
		return _text;
	}
	
	/// <summary>
	/// Commit runs on every draw, so a new mesh is built each time this is called.
	/// </summary>
	public override void Render (Matrix4x4 matrix, Camera camera = null) {
		Commit();
		Graphics.DrawMesh( mMesh, matrix, _material, 0, camera );
	}
	
	public override void Render (Matrix4x4 matrix, Color multColor, int layer=0,Camera camera = null) {
		_multColor = multColor;
		Commit();
		Graphics.DrawMesh( mMesh, matrix, _material, layer, camera );
	}
	
	/// <summary>
	/// addColor is not used here; only the multiply color reaches the vertex colors.
	/// </summary>
	public override void Render (Matrix4x4 matrix, Color multColor, Color addColor, int layer, Camera camera) {
		_multColor = multColor;
		Commit();
		Graphics.DrawMesh( mMesh, matrix, _material, layer, camera );
	}
	
	public void SetImageFont(UIImageFont font) {
		_imageFont = font;
	}
	
	/// <summary>
	/// Order matters: the per-line lists are cleared before MakeMeshVertices refills them, and both
	/// alignment passes read the freshly assigned vertices.
	/// </summary>
	private void Commit() {
		if( _imageFont == null ) {
			return;
		}
		
		// Example: "ab c\nd" becomes "ab c d" and then "abcd", giving 4, which means 16 vertices
		// and 24 triangle indices.
		_realTextLength = _text.Replace('\n', ' ').Replace(" ", string.Empty).Length;
		// Every glyph is drawn with the material of the collection's first sprite definition.
		_material = _imageFont.imageFontCollection.spriteDefinitions[0].material;
		
		_widthByLineList.Clear();
		_vertexIndexByLineList.Clear();
		
		// The previous mesh is destroyed before it is replaced, so rebuilding each frame does not
		// accumulate meshes.
		if(mMesh) {
			GameObject.Destroy(mMesh);
		}
		
		mMesh = new Mesh ();
		mMesh.vertices = MakeMeshVertices();
		mMesh.uv = MakeMeshUVs();
		mMesh.colors = MakeMeshColors();
		mMesh.triangles = MakeMeshTriangles();
		mMesh.RecalculateNormals();
		mMesh.RecalculateBounds();
		
		// 테스트한 바로는 !!정렬을 먼저 하고 베이스라인을 잡아야 문제가 없었음!!
		AlignText();
		AlignBaseline();
	}
	
	protected Vector3[] MakeMeshVertices() {
		if( _realTextLength == 0 || _text.Length == 0 || _imageFont == null ) { 
			return null; 
		}
		
		int idx = 0;
		
		// Four corners are stored per printable character, and idx counts only the characters that
		// produce a quad.
		Vector3[] vertices = new Vector3[_realTextLength * 4];
		
		// == for print ==
		float horizon = 0f;
		float vertical = 0f;
		float x0, y0, x1, y1;
		
		for( int i=0; i<_text.Length; i++) {
			// == No printable, Separater ==
			if( _text[i] == '\n' ) {
				// A newline advances the pen like a space and does not move down a row.
				horizon = horizon + _imageFont.spaceWidth + _imageFont.letterSpacing;
				continue;
			}
			
			//=== get Character Data===
			tk2dSpriteDefinition data = _imageFont.GetImageData( _text[i].ToString() );
			
			// A character with no sprite data advances the pen like a space and emits no quad.
			if ( _text[i] == ' ' || data == null) { //space
				horizon = horizon + _imageFont.spaceWidth + _imageFont.letterSpacing;
				continue;
			}
			
			x0 = horizon;
			y0 = vertical;					
			
			// Glyph size is the UV span times the texture size in pixels times fontSize. For
			// example, a span of 0.1 on a 256-pixel texture at fontSize 0.5 gives 12.8 units.
			float width = (data.uvs[3].x - data.uvs[0].x) * data.material.mainTexture.width * _imageFont.fontSize;
			float height = (data.uvs[3].y - data.uvs[0].y) * data.material.mainTexture.height * _imageFont.fontSize;
			
			// Tk2d-flipped sprites are stored rotated in the atlas, so their measured width and
			// height are swapped.
			if (data.flipped == tk2dSpriteDefinition.FlipMode.Tk2d)
			{
				// Flip X Y 교체
				float temp = width;
				width = height;
				height = temp;
			}
			
			x1 = x0 + width;
			y1 = y0 + height;
			
			// The corners go (x0,y0), (x0,y1), (x1,y1), (x1,y0); the triangle pattern and the UV
			// order depend on this ordering.
			vertices[idx * 4] = new Vector3 (x0, y0, 0.0f);
			vertices[idx * 4 + 1] = new Vector3 (x0, y1, 0.0f);
			vertices[idx * 4 + 2] = new Vector3 (x1, y1, 0.0f);
			vertices[idx * 4 + 3] = new Vector3 (x1, y0, 0.0f);
			
			// add blank space
			horizon += width + _imageFont.letterSpacing;
			
			idx++;
		}// Char print end
		
		// == end for print
		
		// 1 line width is FINISHED
		_widthByLineList.Add( horizon );
		_vertexIndexByLineList.Add( idx );
		
		return vertices;
	}
	
	/// <summary>
	/// This pass must skip exactly the characters that MakeMeshVertices skips, or the UVs would
	/// land on the wrong quads.
	/// </summary>
	protected Vector2[] MakeMeshUVs() {
		if( _realTextLength == 0 || _text.Length == 0 || _imageFont == null ) { 
			return null; 
		}
		
		int idx=0;
		Vector2[] uvs = new Vector2[ 4 * _realTextLength ];
		
		for(int i=0; i<_text.Length; i++) {
			tk2dSpriteDefinition data = _imageFont.GetImageData( _text[i].ToString() );
			//=== No printable, Separater ===
			if( _text[i] == '\n' || _text[i] == ' ' || data == null ){
				continue;
			}
			
			// uv setting
			float left = data.uvs[0].x;
			float top = data.uvs[0].y;
			float right = data.uvs[3].x;
			float bottom = data.uvs[3].y;
			
			// For flipped sprites, corners 1 and 3 are swapped, which maps the rotated atlas
			// region back to an upright quad.
			if(data.flipped == tk2dSpriteDefinition.FlipMode.Tk2d) {
				uvs [idx * 4] = new Vector2( left, top );
				uvs[idx * 4 + 3] = new Vector2( left, bottom );
				uvs[idx * 4 + 2] = new Vector2( right, bottom );
				uvs[idx * 4 + 1] = new Vector2( right, top );
			}else {
				uvs [idx * 4] = new Vector2( left, top );
				uvs[idx * 4 + 1] = new Vector2( left, bottom );
				uvs[idx * 4 + 2] = new Vector2( right, bottom );
				uvs[idx * 4 + 3] = new Vector2( right, top );
			}
			
			idx++;
		}// Char print end
		
		
		return uvs;
	}
	
	/// <summary>
	/// Every vertex gets the same component-wise product of the font color, the multiply color and
	/// AdditiveColor, so the text is uniformly tinted.
	/// </summary>
	protected Color[] MakeMeshColors() {
		if( _text.Length == 0 || _imageFont == null ) { 
			return null;
		}
		
		Color[] colors = new Color[ 4 * _realTextLength ];
		
		for( int i = 0; i < colors.Length; i++ ) {
			colors[i] = _fontColor * _multColor * AdditiveColor;
		}

		return colors;
	}
	
	/// <summary>
	/// Quad i uses vertices 4i to 4i+3 as two triangles. For example, i=2 gives 8,9,10 and 8,10,11.
	/// </summary>
	protected int[] MakeMeshTriangles() {
		if( _text.Length == 0 || _imageFont == null ) { 
			return null;
		}
		
		int[] triangles = new int[] { 0, 1, 2, 0, 2, 3 };
		int[] tris = new int[ 6 * _realTextLength ];

		for ( int i = 0 ; i < _realTextLength ; i++ ) {
			tris[i * 6 + 0] = triangles[0] + i * 4;
			tris[i * 6 + 1] = triangles[1] + i * 4;
			tris[i * 6 + 2] = triangles[2] + i * 4;
			tris[i * 6 + 3] = triangles[3] + i * 4;
			tris[i * 6 + 4] = triangles[4] + i * 4;
			tris[i * 6 + 5] = triangles[5] + i * 4;
		}
		return tris;
	}
	
	/// <summary>
	/// Each line's quads are shifted by an offset that depends on the box width. For example, with
	/// _width 100 and a line width of 60, Center moves them by 20 and Right by 40.
	/// </summary>
	private void AlignText() {
		if( _vertexIndexByLineList.Count == 0 ) {
			return;
		}

		Vector3[] v3 = mMesh.vertices;
		
		int currentLineVertexEndIndex = 0;
		for( int idx=0; idx<_vertexIndexByLineList.Count; idx++ ) {
			float lineWidth = _widthByLineList[idx];
			float markX = 0;
			
			switch (_alignment) { 
			case Align.Left:
				markX = 0;
				break;
			case Align.Center:
				markX = (_width - lineWidth) * 0.5f;
				break;
			case Align.Right:
				markX = (_width - lineWidth);
				break;
			}
			
			for( int vertexIndex = currentLineVertexEndIndex; vertexIndex < _vertexIndexByLineList[idx]; vertexIndex++ ) {
				for( int j = 0; j < 4; j++ ) {
					// Set works in place here because the array element is a variable, not a copy
					// returned by a property.
					v3[vertexIndex * 4 + j].Set( v3[vertexIndex * 4 + j].x + markX, v3[vertexIndex * 4 + j].y, v3[vertexIndex * 4 + j].z );
				}
			}
			
			currentLineVertexEndIndex = _vertexIndexByLineList[idx];
		}
		
		mMesh.vertices = v3;
	}

	/// <summary>
	/// The y of the last vertex is taken as the base. For example, with _height 50, text height 20
	/// and base 0, Top gives 50-20-0-50 = -20, so the text spans -20 to 0 below the local origin.
	/// </summary>
	private void AlignBaseline() {
		if( mMesh.vertices.Length == 0 ) {
			return;
		}

		Vector3[] vertice = mMesh.vertices;

		float basePosY = vertice[vertice.Length-1].y;
		// The bounds come from RecalculateBounds in Commit; the x shifts made by AlignText do not
		// change their height.
		float textLength = mMesh.bounds.size.y;
		float targetPosY = 0;

		// VerticalAlign.Bottom 이것은 BaseLine 에 의존하지 않기 때문에 출력부를 수정하지 않음
		switch (_baseLineAlignment) { 
			case VerticalAlign.Top:
				targetPosY = _height - textLength;
				break;
			case VerticalAlign.Center:
				targetPosY = (_height - textLength) * 0.5f;
				break;
			case VerticalAlign.Bottom:
				targetPosY = 0;
				break;
		}
		
		// reset Y vertice
		targetPosY -= basePosY;
		targetPosY += - _height;
		for ( int i = 0 ; i < vertice.Length ; i++ ) {
			vertice[i].Set(vertice[i].x, vertice[i].y + targetPosY , vertice[i].z);
		}
		
		mMesh.vertices = vertice;
	}
}
