/*
 * Renders a text string as a Unity mesh, with one quad for each visible glyph, taken from the
 * atlas of a wrapped dynamic font. Init stores the size, box width and height, spacing and
 * alignment. SetFont and SetMaterial must both be called before anything is built, because Commit
 * returns early without either. Commit rebuilds the whole mesh: it counts visible characters, lays
 * out quads with line wrapping while recording each line's width and last glyph, and fills
 * matching UV, color and triangle arrays. It then shifts each line horizontally and the whole
 * block vertically. Both Render overloads commit again before drawing, and a Font.textureRebuilt
 * subscription commits again when the atlas changes.
 */
using LWF.UnityRenderer;
using UnityEngine;
using System.Collections.Generic;

public class AWLabelRenderer : LWF.UnityRenderer.ISystemFontRenderer
{
    private Mesh _mesh;
    private Material _material;
    private AWLWFFont _font;

    private int _size;
    private FontStyle _style;

    private float _letterSpacing;
    private float _lineSpacing = 1.0f;

    private float _width;
    private float _height;

    private Align _alignment;
    private VerticalAlign _baseLineAlignment;

    private string _text = string.Empty;
    private Color _fontColor = Color.black;
    private Color _multColor = Color.white;

    /// <summary>
    /// Per-line layout filled by MakeMeshVertices. For line i, these hold its total advance width
    /// and the index just past its last glyph. AlignText reads both lists in step.
    /// </summary>
    private List<float> _widthByLineList = new List<float>();
    private List<int> _vertexIndexByLineList = new List<int>();

    /// <summary>
    /// Number of characters that get a quad; it sizes every mesh array.
    /// </summary>
    private int _realTextLength;


    public AWLabelRenderer()
    {
    }

    public AWLabelRenderer(float size, float width, float height, Style style,
        Align align = 0, VerticalAlign verticalAlign = 0, float lineSpacing = 1f, float letterSpacing = 0f, float leftMargin = 0f, float rightMargin = 0f)
        : base()
    {
        Init(size, width, height, style, align, verticalAlign, lineSpacing, letterSpacing, leftMargin, rightMargin);
    }

    public override void Init(float size, float width, float height, Style style,
        Align align = 0, VerticalAlign verticalAlign = 0, float lineSpacing = 1f, float letterSpacing = 0f, float leftMargin = 0f, float rightMargin = 0f)
    {
        // The cast truncates, so a size of 12.7 becomes 12.
        _size = (int)size;

        _lineSpacing = lineSpacing;
        _letterSpacing = letterSpacing;

        _width = width;
        _height = height;

        _alignment = align;
        _baseLineAlignment = verticalAlign;

        // Any other style value leaves the previous _style in place.
        switch (style)
        {
            case Style.REGULAR:
                _style = FontStyle.Normal;
                break;

            case Style.BOLD:
                _style = FontStyle.Bold;
                break;

            case Style.ITALIC:
                _style = FontStyle.Italic;
                break;

            case Style.BOLD_ITALIC:
                _style = FontStyle.BoldAndItalic;
                break;
        }
    }

    public override void Destruct()
    {
        // Unsubscribing here stops the static event from holding on to this renderer.
        Font.textureRebuilt -= RebuildCallback;
        Object.Destroy(_mesh);
    }

    public override bool SetText(string text, Color color)
    {
        _text = text;
        _fontColor = color;

        // Commit below runs even for empty text, which RebuildCallback skips.
        RebuildCallback();

        Commit();

        return true;
    }

    public override string GetText()
    {
        return _text;
    }

    public override void Render(Matrix4x4 matrix, int layer = 0, Camera camera = null)
    {
        // The mesh is rebuilt on every draw, so text or color changes take effect without a new
        // SetText call.
        Commit();

        Graphics.DrawMesh(_mesh, matrix, _material, layer, camera);
    }

    public override void Render(Matrix4x4 matrix, Color multColor, int layer = 0, Camera camera = null)
    {
        // Stored so that MakeMeshColors multiplies it into every vertex color.
        _multColor = multColor;

        Commit();

        Graphics.DrawMesh(_mesh, matrix, _material, layer, camera);
    }


    /// <summary>
    /// Handler for Font.textureRebuilt. An atlas rebuild moves glyphs and invalidates their UVs, so
    /// only a rebuild of this renderer's own font triggers a new commit.
    /// </summary>
    private void RebuildCallback(Font font)
    {
        if (!_font || !_font.fontFormatter || _font.fontFormatter.font != font)
        {
            return;
        }

        RebuildCallback();
    }

    private void RebuildCallback()
    {
        if (_text.Length != 0)
        {
            Commit();
        }
    }

    public void SetFont(AWLWFFont font)
    {
        _font = font;

        // Removing before adding keeps a single subscription when SetFont is called more than
        // once.
        Font.textureRebuilt -= RebuildCallback;
        Font.textureRebuilt += RebuildCallback;

        RebuildCallback();
    }

    public void SetMaterial(Material material)
    {
        _material = material;

        RebuildCallback();
    }

    private void Commit()
    {
        if (_font == null)
        {
            return;
        }

        if (_material == null)
        {
            return;
        }

        // Spaces and newlines get no quad, so they are excluded: "ab c\nd" counts 4.
        _realTextLength = _text.Replace('\n', ' ').Replace(" ", string.Empty).Length;

        // The material samples the font's atlas directly, so the glyph UVs built below index into
        // it.
        _material.mainTexture = _font.fontFormatter.font.material.mainTexture;
        // Asks the font to place the glyphs in its atlas before GetCharacterInfo reads them; this
        // call can itself rebuild the texture.
        _font.RequestCharactersInTexture(_text, _size, _style);

        _widthByLineList.Clear();
        _vertexIndexByLineList.Clear();

        // The old mesh is destroyed rather than reused, so each Commit allocates a fresh one.
        if (_mesh) Object.Destroy(_mesh);
        _mesh = new Mesh();
        // Vertices are built first because that step fills the per-line lists that AlignText
        // reads.
        _mesh.vertices = MakeMeshVertices();
        _mesh.uv = MakeMeshUVs();
        _mesh.colors = MakeMeshColors();
        _mesh.triangles = MakeMeshTriangles();
        _mesh.RecalculateNormals();
        _mesh.RecalculateBounds();

        // Horizontal alignment runs before vertical. AlignText moves only x, so the bounds height
        // that AlignBaseline reads still holds.
        AlignText();
        AlignBaseline();
    }

    protected Vector3[] MakeMeshVertices()
    {
        if (_text.Length == 0 || _font == null)
        {
            return null;
        }

        CharacterInfo info;

        var vertexIndex = 0;
        // Each visible glyph owns four consecutive slots, starting at vertexIndex*4.
        var vertices = new Vector3[4 * _realTextLength];
        float left;
        float right;
        float bottom;
        float top;
        var width = 0f;
        var height = 0f;
        var scale = 1f;


        for (var i = 0; i < _text.Length; i++)
        {
            scale = _font.AdjustFontSize(_size);

            _font.GetCharacterInfo(_text[i], _size, _style, out info);

            // A space advances the pen but never wraps and adds no quad.
            if (_text[i] == ' ')
            {
                width += info.advance * scale + _letterSpacing;
                continue;
            }

            // A line ends at a newline, or when this glyph's advance would pass the box width. For
            // example, with width 100, the pen at 90 and an advance of 12, the total is 102 > 100:
            // line width 90 is recorded and the glyph starts the next line.
            if (_text[i] == '\n' || width + info.advance * scale + _letterSpacing > _width)
            {
                _widthByLineList.Add(width);
                _vertexIndexByLineList.Add(vertexIndex);

                // Lines stack downward from y 0. With size 20 and line spacing 1.2, each new line
                // sits 24 lower.
                height -= _size * _lineSpacing;
                width = 0f;

                if (_text[i] == '\n')
                {
                    continue;
                }
            }

            // Glyph metrics are relative to the pen. The quad spans from pen plus minX to pen plus
            // maxX, and from the line's y plus minY to plus maxY.
            left = width + info.minX * scale;
            bottom = height + info.minY * scale;
            right = width + info.maxX * scale;
            top = height + info.maxY * scale;

            // Corner order is bottom-left, top-left, top-right, bottom-right; the UV and triangle
            // builders match this order.
            vertices[vertexIndex * 4 + 0] = new Vector3(left, bottom, 0f);
            vertices[vertexIndex * 4 + 1] = new Vector3(left, top, 0f);
            vertices[vertexIndex * 4 + 2] = new Vector3(right, top, 0f);
            vertices[vertexIndex * 4 + 3] = new Vector3(right, bottom, 0f);

            width += info.advance * scale + _letterSpacing;
            vertexIndex++;
        }

        // The last line is recorded after the loop, so the lists always hold one more entry than
        // there were line breaks.
        _widthByLineList.Add(width);
        _vertexIndexByLineList.Add(vertexIndex);

        return vertices;
    }

    protected Vector2[] MakeMeshUVs()
    {
        if (_text.Length == 0 || _font == null)
        {
            return null;
        }

        CharacterInfo info;

        var vertexIndex = 0;
        var uvs = new Vector2[4 * _realTextLength];
        float left;
        float right;
        float bottom;
        float top;

        for (var i = 0; i < _text.Length; i++)
        {
            // Skips exactly the characters that the vertex builder gives no quad, so quad k lines
            // up across all arrays.
            if (_text[i] == '\n' || _text[i] == ' ')
            {
                continue;
            }

            _font.GetCharacterInfo(_text[i], _size, _style, out info);

            // Min and max put the rectangle in a standard form whatever the glyph's orientation in
            // the atlas.
            left = Mathf.Min(info.uvTopLeft.x, info.uvBottomRight.x);
            right = Mathf.Max(info.uvTopLeft.x, info.uvBottomRight.x);
            bottom = Mathf.Min(info.uvTopLeft.y, info.uvBottomRight.y);
            top = Mathf.Max(info.uvTopLeft.y, info.uvBottomRight.y);

            // When top-left and top-right share an x, the glyph lies rotated in the atlas, so
            // corners 1 and 3 swap to keep the quad's texture upright.
            if (info.uvTopLeft.x == info.uvTopRight.x)
            {
                uvs[vertexIndex * 4 + 0] = new Vector2(left, top);
                uvs[vertexIndex * 4 + 3] = new Vector2(left, bottom);
                uvs[vertexIndex * 4 + 2] = new Vector2(right, bottom);
                uvs[vertexIndex * 4 + 1] = new Vector2(right, top);
            }
            else
            {
                uvs[vertexIndex * 4 + 0] = new Vector2(left, top);
                uvs[vertexIndex * 4 + 1] = new Vector2(left, bottom);
                uvs[vertexIndex * 4 + 2] = new Vector2(right, bottom);
                uvs[vertexIndex * 4 + 3] = new Vector2(right, top);
            }

            vertexIndex++;
        }

        return uvs;
    }

    protected Color[] MakeMeshColors()
    {
        if (_text.Length == 0 || _font == null)
        {
            return null;
        }

        // Every vertex shares one color: the product of the text color, the multiply color from
        // Render, and AdditiveColor.
        var addColor = _fontColor * _multColor * AdditiveColor;
        var colors = new Color[4 * _realTextLength];

        for (var i = 0; i < colors.Length; i++)
        {
            colors[i] = addColor;
        }

        return colors;
    }

    protected int[] MakeMeshTriangles()
    {
        if (_text.Length == 0 || _font == null)
        {
            return null;
        }

        // Each quad gets two triangles that share the bottom-left to top-right diagonal; quad 2
        // becomes 8,9,10,8,10,11.
        var _triangles = new int[] { 0, 1, 2, 0, 2, 3 };
        var triangles = new int[6 * _realTextLength];

        for (var i = 0; i < _realTextLength; i++)
        {
            triangles[i * 6 + 0] = _triangles[0] + i * 4;
            triangles[i * 6 + 1] = _triangles[1] + i * 4;
            triangles[i * 6 + 2] = _triangles[2] + i * 4;
            triangles[i * 6 + 3] = _triangles[3] + i * 4;
            triangles[i * 6 + 4] = _triangles[4] + i * 4;
            triangles[i * 6 + 5] = _triangles[5] + i * 4;
        }

        return triangles;
    }

    private void AlignText()
    {
        // The lists are empty when MakeMeshVertices returned early for empty text or a missing
        // font.
        if (_vertexIndexByLineList.Count == 0)
        {
            return;
        }

        var vertices = _mesh.vertices;
        var prevIndex = 0;

        for (var i = 0; i < _vertexIndexByLineList.Count; i++)
        {
            var width = _widthByLineList[i];
            var offsetX = 0f;
            switch (_alignment)
            {
                case Align.LEFT:
                    offsetX = 0f;
                    break;

                case Align.CENTER:
                    // Centering splits the spare width: a box of 100 and a line of 60 shifts the
                    // line right by 20.
                    offsetX = (_width - width) * 0.5f;
                    break;

                case Align.RIGHT:
                    offsetX = _width - width;
                    break;
            }

            // Line i owns the glyphs from the previous line's end index up to its own end index.
            for (var j = prevIndex; j < _vertexIndexByLineList[i]; j++)
            {
                for (var k = 0; k < 4; k++)
                {
                    vertices[j * 4 + k].Set(vertices[j * 4 + k].x + offsetX, vertices[j * 4 + k].y, vertices[j * 4 + k].z);
                }
            }

            prevIndex = _vertexIndexByLineList[i];
        }

        _mesh.vertices = vertices;
    }

    private void AlignBaseline()
    {
        if (_mesh.vertices.Length == 0)
        {
            return;
        }

        var vertices = _mesh.vertices;

        // The last vertex is the bottom-right corner of the final glyph, so its y is the bottom of
        // the last line and serves as the baseline.
        var baseline = vertices[vertices.Length - 1].y;
        var height = _mesh.bounds.size.y;

        var offsetY = 0f;

        switch (_baseLineAlignment)
        {
            case VerticalAlign.TOP:
                // Offsets are worked out in a space where the block's bottom sits at zero. TOP
                // lifts the block by the box height minus the text height, and MIDDLE by half of
                // that; a box of 50 and text of 30 gives 10.
                offsetY = (_height - height);
                break;

            case VerticalAlign.MIDDLE:
                offsetY = (_height - height) * 0.5f;
                break;

            case VerticalAlign.BOTTOM:
                offsetY = 0f;
                break;
        }

        // Subtracting the baseline places the last glyph's bottom exactly at the chosen offset.
        offsetY -= baseline;
        offsetY += (-_height); // 左上基準に

        for (var i = 0; i < vertices.Length; i++)
        {
            vertices[i].Set(vertices[i].x, vertices[i].y + offsetY, vertices[i].z);
        }

        _mesh.vertices = vertices;
    }
}
