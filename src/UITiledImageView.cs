/*
 * Repeats the base image view's picture across a grid of _tileX by _tileY quads inside the same
 * bounds. Each Make override takes the base builder's single quad and replicates it. Vertices are
 * split into equal cells, the UVs are copied whole into every cell, triangle indices are offset
 * per cell, and colors are filled for every vertex. After base setup in Awake and on redraw,
 * isUsingOriginalImageSize is switched off.
 */
using UnityEngine;

public class UITiledImageView : UIImageView
{
    [SerializeField]
    private int _tileX = 1;

    [SerializeField]
    private int _tileY = 1;

    #region - Common -

    private void CustomInit()
    {
        isUsingOriginalImageSize = false;
    }
    #endregion

    #region - Override Function -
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
    #endregion

    #region - Override Mesh Make Function -
    protected override Vector3[] MakeMeshVertices()
    {
        Vector3[] vertices = base.MakeMeshVertices();

        // Counts below 1 are raised to 1 here and written back into the fields; the UV, color and
        // triangle builders read the fields without clamping.
        if (_tileX < 1) {
            _tileX = 1;
        }

        if (_tileY < 1) {
            _tileY = 1;
        }

        int index = 0;
        Vector3[] tileVertices = new Vector3[_tileY * _tileX * 4];
        float z = vertices[0].z; // Z

        float x = vertices[0].x; // Min x
        float y = vertices[0].y; // Min y
        float endX = vertices[2].x; // Max x
        float endY = vertices[2].y; // Max y

        // Cell size per axis. Example: bounds from x = 0 to 100 with _tileX = 4 give termX = 25,
        // so column j = 2 spans 50 to 75.
        float termX = (endX - x) / _tileX;
        float termY = (endY - y) / _tileY;

        for (int i = 0; i < _tileY; i++) {
            for (int j = 0; j < _tileX; j++) {
                index = (_tileX * i + j) * 4;

                // Each cell's corners go min x/min y, min x/max y, max x/max y, max x/min y,
                // starting at index (_tileX * row + column) * 4.
                tileVertices[index] = new Vector3(x + termX * j, y + termY * i, z);
                tileVertices[index + 1] = new Vector3(x + termX * j, y + termY * i + termY, z);
                tileVertices[index + 2] = new Vector3(x + termX * j + termX, y + termY * i + termY, z);
                tileVertices[index + 3] = new Vector3(x + termX * j + termX, y + termY * i, z);
            }
        }

        return tileVertices;
    }

    protected override Vector2[] MakeMeshUVs()
    {
        // Without a material texture the UVs stay zero, but the array still matches the vertex
        // count.
        if (easyMaterial == null || easyMaterial.mainTexture == null) {
            return new Vector2[_tileY * _tileX * 4];
        }

        int index = 0;
        Vector2[] uvs = base.MakeMeshUVs();
        Vector2[] tileUVs = new Vector2[_tileY * _tileX * 4];

        for (int i = 0; i < _tileY; i++) {
            for (int j = 0; j < _tileX; j++) {
                index = (_tileX * i + j) * 4;

                tileUVs[index] = uvs[0];
                tileUVs[index + 1] = uvs[1];
                tileUVs[index + 2] = uvs[2];
                tileUVs[index + 3] = uvs[3];
            }
        }

        return tileUVs;
    }

    protected override Color[] MakeMeshColors()
    {
        SetRendererState();

        Color[] tileColors = new Color[_tileY * _tileX * 4];

        for (int i = 0; i < tileColors.Length; i++) {
            tileColors[i] = _backgroundColor;
            // Alpha is the background alpha times the parent's alpha and the view's own alpha.
            tileColors[i].a = _backgroundColor.a * _parentAlpha * _alpha;
        }

        return tileColors;
    }

    protected override int[] MakeMeshTriangles()
    {
        int index = 0;
        int[] triangles = base.MakeMeshTriangles();
        int[] tileTriangles = new int[_tileY * _tileX * 6];

        for (int i = 0; i < _tileY; i++) {
            for (int j = 0; j < _tileX; j++) {
                index = _tileX * i + j;

                // The base indices for one quad are shifted by 4 per cell; e.g. cell 3 uses the
                // base indices plus 12.
                tileTriangles[index * 6] = index * 4 + triangles[0];
                tileTriangles[index * 6 + 1] = index * 4 + triangles[1];
                tileTriangles[index * 6 + 2] = index * 4 + triangles[2];
                tileTriangles[index * 6 + 3] = index * 4 + triangles[3];
                tileTriangles[index * 6 + 4] = index * 4 + triangles[4];
                tileTriangles[index * 6 + 5] = index * 4 + triangles[5];
            }
        }

        return tileTriangles;
    }
    #endregion
}
