/*
 * Extends a UIView mesh with extra coloured rectangles listed in meshDataList. Each mesh builder
 * calls the base version and appends one quad per MeshData after the base data, so the base
 * geometry stays first. Commit rebuilds the mesh by removing and remaking its data.
 * SetRendererState hides the renderer when nothing visible remains.
 */
using UnityEngine;
using System.Collections.Generic;

public class UICustomMeshView : UIView
{
	#region MeshData
	
	[System.Serializable]
	public class MeshData
	{
		public Rect position;
		public Color color = Color.white;
		
		public MeshData(Rect newPosition, Color newColor)
		{
			position = newPosition;
			color = newColor;
		}
	}
	#endregion
	
	[SerializeField]
	List<MeshData> _meshDataList = new List<MeshData>();

	/// <summary>
	/// Assigning the list commits at once; changing its items in place needs an explicit Commit.
	/// </summary>
	public List<MeshData> meshDataList
	{
		get { return _meshDataList; }
		set
		{
			_meshDataList = value;
			Commit();
		}
	}

	public override void RedrawObjectForKitMaker()
	{
		base.RedrawObjectForKitMaker();
		
		// Views of this type get a transparent background and ignore input.
		_backgroundColor = new Color(0,0,0,0);
		isUserInteractive = false;
	}
	
	public void Commit()
	{
		RemoveMeshData();
		MakeMeshData();
	}
	
	protected override Vector3[] MakeMeshVertices()
	{
		// The anchor value is split into digits: 21 gives horizontal index 0 and vertical index 1
		// into the anchor factor tables.
		int anchorHorizontalIndex = (int)_anchorPoint%10 - 1;
		int anchorVerticalIndex = (int)_anchorPoint/10 - 1;
		
		Vector3[] tempVertices = base.MakeMeshVertices();
		Vector3[] customVertices = new Vector3[4*_meshDataList.Count];
		
		// Rectangle positions are measured from this corner, which moves with the anchor.
		float minX = -width * anchorFactor[anchorHorizontalIndex];
		float minY = -height * anchorFactorInv[anchorVerticalIndex];
		
		float tempMinX, tempMinY, tempMaxX, tempMaxY;
		
		for(int i = 0; i < _meshDataList.Count; ++i)
		{
			tempMinX = minX + _meshDataList[i].position.x;
			tempMinY = minY + _meshDataList[i].position.y;
			tempMaxX = tempMinX + _meshDataList[i].position.width;
			tempMaxY = tempMinY + _meshDataList[i].position.height;	
			
			// Example: with corner (-50, -25) and a rect at (10, 5) of size 20 by 10, the quad is
			// (-40,-20), (-40+skew,-10), (-20+skew,-10), (-20,-20); skew shifts only the top edge.
			customVertices[i*4 + 0] = new Vector3(tempMinX					, tempMinY		,	_viewOffsetZ);
			customVertices[i*4 + 1] = new Vector3(tempMinX + _skew			, tempMaxY		,	_viewOffsetZ);
			customVertices[i*4 + 2] = new Vector3(tempMaxX + _skew			, tempMaxY		,	_viewOffsetZ);
			customVertices[i*4 + 3] = new Vector3(tempMaxX					, tempMinY		,	_viewOffsetZ);
		}
		
		Vector3[] vertices = new Vector3[tempVertices.Length + customVertices.Length];		
		ArrayAddArray(vertices, tempVertices, customVertices);
		
		return vertices;
	}

	protected override Vector2[] MakeMeshUVs()
	{
		Vector2[] tempUVs = base.MakeMeshUVs();
		// Each rectangle reuses the base UVs unchanged.
		Vector2[] customUVs = new Vector2[tempUVs.Length*_meshDataList.Count];
		
		for(int i = 0; i < _meshDataList.Count; ++i)
		{
			for(int u = 0; u < tempUVs.Length; ++u)
			{
				customUVs[i*tempUVs.Length + u] = tempUVs[u];
			}
		}
		
		Vector2[] uvs = new Vector2[tempUVs.Length + customUVs.Length];		
		ArrayAddArray(uvs, tempUVs, customUVs);		
		return uvs;
	}
	
	protected override Color[] MakeMeshColors()
	{
		Color[] tempColors = base.MakeMeshColors();
		Color[] customColors = new Color[4*_meshDataList.Count];
		
		for(int i = 0; i < _meshDataList.Count; ++i)
		{
			for(int c = 0; c < 4; ++c)
			{
				customColors[i*4 + c] = _meshDataList[i].color;
				// Alpha is scaled by both view alphas: a colour alpha of 0.5 with parent 1 and own
				// 0.5 gives 0.25.
				customColors[i*4 + c].a = _meshDataList[i].color.a * _parentAlpha * _alpha;
			}
		}
		
		Color[] colors = new Color[tempColors.Length + customColors.Length];		
		ArrayAddArray(colors, tempColors, customColors);
		
		return colors;
	}
	
	protected override int[] MakeMeshTriangles()
	{
		int[] tempTriangles = base.MakeMeshTriangles();
		int[] customTriangles = new int[tempTriangles.Length*_meshDataList.Count];
		
		for(int i = 0; i < _meshDataList.Count; ++i)
		{
			for(int c = 0; c < tempTriangles.Length; ++c)
			{
				// Base indices are shifted by (i+1)*4, so rectangle i points at its own four
				// vertices, which come after the four base slots and the earlier rectangles.
				customTriangles[i*tempTriangles.Length + c] = tempTriangles[c] + (i+1)*4;
			}
		}
		
		int[] triangles = new int[tempTriangles.Length + customTriangles.Length];		
		ArrayAddArray(triangles, tempTriangles, customTriangles);
		
		return triangles;
	}
	
	protected override void SetRendererState()
	{
		// An empty list counts as no colour, so visibility then rests on the background alpha.
		bool noColor = true;
		
		foreach(MeshData meshData in _meshDataList)
		{
			if(meshData.color.a != 0)
			{
				noColor = false;
				break;
			}
		}
		
		if(_alpha == 0 || _parentAlpha == 0 || (noColor && _backgroundColor.a == 0))
		{
			renderer.enabled = false;
		}
		else
		{
			renderer.enabled = true;
		}
	}
	
	/// <summary>
	/// destination must hold both sources: source1 fills the front and source2 follows it.
	/// </summary>
	private void ArrayAddArray(System.Array destination, System.Array source1, System.Array source2)
	{
		System.Array.Copy(source1, destination, source1.Length);
		System.Array.Copy(source2, 0, destination, source1.Length, source2.Length);
	}
}
