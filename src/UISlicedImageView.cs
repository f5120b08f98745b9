/*
 * Turns the base image's four-corner quad into a nine-slice mesh of 16 vertices and 18 triangles,
 * so the border strips keep a fixed size while the centre stretches. MakeMeshVertices copies each
 * base corner into four slots and pushes the copies inward by the top, bottom, left and right
 * margins. MakeMeshUVs repeats the same moves in texture space, dividing each margin by the
 * texture's height or width. The UV pass reads the margin snapshot taken by the vertex pass, so
 * vertices must be built before UVs. Changing any margin through its property calls Commit.
 */
using UnityEngine;

public class UISlicedImageView : UIImageView
{
    /// <summary>
    /// Border margins in mesh units; the same numbers divided by texture size give the UV inset, so
    /// a margin of m units maps to m texels of border.
    /// </summary>
    [SerializeField] private float _fixedRegionTop;
    [SerializeField] private float _fixedRegionBottom;
    [SerializeField] private float _fixedRegionLeft;
    [SerializeField] private float _fixedRegionRight;

    /// <summary>
    /// Margins captured by the last MakeMeshVertices call; MakeMeshUVs uses these rather than the
    /// public properties so its insets match the vertices already built.
    /// </summary>
    private float _clippedFixedRegionTop;
    private float _clippedFixedRegionBottom;
    private float _clippedFixedRegionLeft;
    private float _clippedFixedRegionRight;

    public float fixedRegionTop
    {
        get { return _fixedRegionTop; }
        set
        {
            // Commit runs only when the value really changes (exact float comparison), so
            // assigning the current value again skips it; the other three margin setters follow
            // the same rule.
            if (_fixedRegionTop == value)
                return;

            _fixedRegionTop = value;
            Commit();
        }
    }

    public float fixedRegionBottom
    {
        get { return _fixedRegionBottom; }
        set
        {
            if (_fixedRegionBottom == value)
                return;

            _fixedRegionBottom = value;
            Commit();
        }
    }

    public float fixedRegionLeft
    {
        get { return _fixedRegionLeft; }
        set
        {
            if (_fixedRegionLeft == value)
                return;

            _fixedRegionLeft = value;
            Commit();
        }
    }

    public float fixedRegionRight
    {
        get { return _fixedRegionRight; }
        set
        {
            if (_fixedRegionRight == value)
                return;

            _fixedRegionRight = value;
            Commit();
        }
    }

    /// <summary>
    /// Runs after the base call in both Awake and RedrawObjectForCamera, so the flag ends false
    /// whatever the base code set.
    /// </summary>
    private void CustomInit()
    {
        isUsingOriginalImageSize = false;
    }

    protected void Awake()
    {
        base.Awake();
        CustomInit();
    }

    public override void RedrawObjectForCamera()
    {
        base.RedrawObjectForCamera();
        CustomInit();
    }

    /// <summary>
    /// Slots 0-3 become the inner corners, each moved in on both axes; slots 4-15 form the outer
    /// ring in order around the perimeter, starting from base corner 0. Ring slots 4, 7, 10 and 13
    /// stay on the base corners and the others move along one edge. For example, with left and
    /// bottom margins of 8, slot 0 ends 8 along +x and 8 along +y from base corner 0.
    /// </summary>
    protected override Vector3[] MakeMeshVertices()
    {
        var final = base.MakeMeshVertices();
        var vertices = new Vector3[16];

        _clippedFixedRegionTop = fixedRegionTop;
        _clippedFixedRegionBottom = fixedRegionBottom;
        _clippedFixedRegionLeft = fixedRegionLeft;
        _clippedFixedRegionRight = fixedRegionRight;

        //row 1
        vertices[0] = vertices[4] = vertices[5] = vertices[15] = final[0];
        vertices[1] = vertices[6] = vertices[7] = vertices[8] = final[1];
        vertices[2] = vertices[9] = vertices[10] = vertices[11] = final[2];
        vertices[3] = vertices[12] = vertices[13] = vertices[14] = final[3];

        //row 2
        VertexOffset(ref vertices[6], 0, -_clippedFixedRegionTop, 0);
        VertexOffset(ref vertices[1], 0, -_clippedFixedRegionTop, 0);
        VertexOffset(ref vertices[2], 0, -_clippedFixedRegionTop, 0);
        VertexOffset(ref vertices[11], 0, -_clippedFixedRegionTop, 0);

        //row 3
        VertexOffset(ref vertices[5], 0, _clippedFixedRegionBottom, 0);
        VertexOffset(ref vertices[0], 0, _clippedFixedRegionBottom, 0);
        VertexOffset(ref vertices[3], 0, _clippedFixedRegionBottom, 0);
        VertexOffset(ref vertices[12], 0, _clippedFixedRegionBottom, 0);

        //column 1
        VertexOffset(ref vertices[8], _clippedFixedRegionLeft, 0, 0);
        // Slots 1 and 0 were already moved vertically above; this horizontal move completes their
        // inner-corner position, and column 2 does the same for slots 2 and 3.
        VertexOffset(ref vertices[1], _clippedFixedRegionLeft, 0, 0);
        VertexOffset(ref vertices[0], _clippedFixedRegionLeft, 0, 0);
        VertexOffset(ref vertices[15], _clippedFixedRegionLeft, 0, 0);

        //column 2
        VertexOffset(ref vertices[9], -_clippedFixedRegionRight, 0, 0);
        VertexOffset(ref vertices[2], -_clippedFixedRegionRight, 0, 0);
        VertexOffset(ref vertices[3], -_clippedFixedRegionRight, 0, 0);
        VertexOffset(ref vertices[14], -_clippedFixedRegionRight, 0, 0);

        return vertices;
    }

    protected override Vector2[] MakeMeshUVs()
    {
        // With no texture there is nothing to divide by, so 16 zero UVs are returned, keeping the
        // array the same length as the vertices.
        if (easyMaterial == null || easyMaterial.mainTexture == null)
            return new Vector2[16];

        var texWidth = (float)easyMaterial.mainTexture.width;
        var texHeight = (float)easyMaterial.mainTexture.height;

        // Here the width and height are swapped and UvOffset swaps the axes, so a vertical margin
        // becomes a u shift divided by the texture width and a horizontal margin a v shift divided
        // by the height.
        if (_flipped == tk2dSpriteDefinition.FlipMode.Tk2d)
        {
            var temp = texWidth;
            texWidth = texHeight;
            texHeight = temp;
        }

        var final = base.MakeMeshUVs();
        var uvs = new Vector2[16];

        // Example: a top margin of 16 on a texture 128 texels high gives 0.125, so the top inner
        // UVs move 0.125 lower in v.
        var TEXTURE_COORD_TOP_VALUE = _clippedFixedRegionTop / texHeight;
        var TEXTURE_COORD_BOTTOM_VALUE = _clippedFixedRegionBottom / texHeight;
        var TEXTURE_COORD_LEFT_VALUE = _clippedFixedRegionLeft / texWidth;
        var TEXTURE_COORD_RIGHT_VALUE = _clippedFixedRegionRight / texWidth;

        //row 1
        uvs[0] = uvs[4] = uvs[5] = uvs[15] = final[0];
        uvs[1] = uvs[6] = uvs[7] = uvs[8] = final[1];
        uvs[2] = uvs[9] = uvs[10] = uvs[11] = final[2];
        uvs[3] = uvs[12] = uvs[13] = uvs[14] = final[3];

        //row 2
        UvOffset(ref uvs[6], 0, -TEXTURE_COORD_TOP_VALUE);
        UvOffset(ref uvs[1], 0, -TEXTURE_COORD_TOP_VALUE);
        UvOffset(ref uvs[2], 0, -TEXTURE_COORD_TOP_VALUE);
        UvOffset(ref uvs[11], 0, -TEXTURE_COORD_TOP_VALUE);

        //row 3
        UvOffset(ref uvs[5], 0, TEXTURE_COORD_BOTTOM_VALUE);
        UvOffset(ref uvs[0], 0, TEXTURE_COORD_BOTTOM_VALUE);
        UvOffset(ref uvs[3], 0, TEXTURE_COORD_BOTTOM_VALUE);
        UvOffset(ref uvs[12], 0, TEXTURE_COORD_BOTTOM_VALUE);

        //column 1
        UvOffset(ref uvs[8], TEXTURE_COORD_LEFT_VALUE, 0);
        UvOffset(ref uvs[1], TEXTURE_COORD_LEFT_VALUE, 0);
        UvOffset(ref uvs[0], TEXTURE_COORD_LEFT_VALUE, 0);
        UvOffset(ref uvs[15], TEXTURE_COORD_LEFT_VALUE, 0);

        //column 2
        UvOffset(ref uvs[9], -TEXTURE_COORD_RIGHT_VALUE, 0);
        UvOffset(ref uvs[2], -TEXTURE_COORD_RIGHT_VALUE, 0);
        UvOffset(ref uvs[3], -TEXTURE_COORD_RIGHT_VALUE, 0);
        UvOffset(ref uvs[14], -TEXTURE_COORD_RIGHT_VALUE, 0);
        return uvs;
    }

    protected override Color[] MakeMeshColors()
    {
        SetRendererState();

        // Every vertex gets the same colour; alpha is the product of three factors, so 0.8
        // background alpha with parent and own alpha at 0.5 gives 0.2.
        var colors = new Color[16];

        for (var i = 0; i < colors.Length; i++)
        {
            colors[i] = _backgroundColor;
            colors[i].a = _backgroundColor.a * _parentAlpha * _alpha;
        }

        return colors;
    }

    protected override int[] MakeMeshTriangles()
    {
        // Six triangles per row of three quads; each quad pairs slots from adjacent rings, e.g. 6,
        // 7, 8 and 1 form the corner patch at base corner 1 with slot 1 as its inner corner.
        return new int[] {
            6, 7, 8, 6, 8, 1, 1, 8, 9, 1, 9, 2, 2, 9, 10, 2, 10, 11,               // top row
            5, 6, 1, 5, 1, 0, 0, 1, 2, 0, 2, 3, 3, 2, 11, 3, 11, 12,               // middle row
            4, 5, 0, 4, 0, 15, 15, 0, 3, 15, 3, 14, 14, 3, 12, 14, 12, 13          // bottom row
        };
    }


    private void VertexOffset(ref Vector3 vertex, float dX = 0f, float dY = 0f, float dZ = 0f)
    {
        vertex.Set(vertex.x + dX, vertex.y + dY, vertex.z + dZ);
    }

    private void UvOffset(ref Vector2 uv, float dX = 0f, float dY = 0f)
    {
        // The axis swap here matches the swapped width and height in MakeMeshUVs.
        if (_flipped == tk2dSpriteDefinition.FlipMode.Tk2d)
            uv.Set(uv.x + dY, uv.y + dX);
        else
            uv.Set(uv.x + dX, uv.y + dY);
    }
}
