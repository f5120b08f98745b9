// Stand-in for Unity's rendering types: they keep the values they are given and draw nothing.
// A texture has the size it was made with; missing art loads as a blank placeholder.
using System;

namespace UnityEngine
{
	public partial class Texture : Object
	{
		public virtual int width { get; set; } = 2;
		public virtual int height { get; set; } = 2;
		public FilterMode filterMode { get; set; }
		public TextureWrapMode wrapMode { get; set; }
	}

	public enum FilterMode { Point, Bilinear, Trilinear }

	public enum TextureWrapMode { Repeat, Clamp }

	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public partial class Texture2D : Texture
	{
		Color[] _pixels;

		public Texture2D() : this(2, 2) { }

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

		// Blank (clear) until pixels are set; the array is made on first use.
		Color[] Pixels { get { return _pixels ?? (_pixels = new Color[width * height]); } }

		public void SetPixels(Color[] colors) { _pixels = (Color[])colors.Clone(); }
		public Color[] GetPixels() { return (Color[])Pixels.Clone(); }
		/// <summary>
		/// The row-major index is clamped as a whole, not per axis: on a 4-wide texture, (4, 0)
		/// reads pixel 4, the first of row 1, whereas Unity clamps or wraps each coordinate.
		/// </summary>
		public Color GetPixel(int x, int y) { return Pixels[Math.Max(0, Math.Min(Pixels.Length - 1, y * width + x))]; }
		public void Apply() { }
		/// <summary>
		/// No decoding: any non-empty data gives true and the size stays as it was; Unity decodes
		/// the image, resizes the texture and returns false for bad data.
		/// </summary>
		public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
		public void ReadPixels(Rect source, int destX, int destY) { }
		/// <summary>
		/// Always an empty array here; Unity returns PNG-encoded pixels.
		/// </summary>
		public byte[] EncodeToPNG() { return new byte[0]; }
	}

	public partial class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
		}
	}

	public partial class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "" };
		}
	}

	public partial class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader; Unity returns null when no shader has that name.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public partial class Material : Object
	{
		internal Material() { shader = Shader.Find("Standard"); }
		public Material(Shader shader) { this.shader = shader; }
		/// <summary>
		/// Only the shader, main texture and color are copied, not the properties set by SetFloat,
		/// SetVector or SetMatrix, nor renderQueue; Unity copies them all.
		/// </summary>
		public Material(Material source) { shader = source.shader; mainTexture = source.mainTexture; color = source.color; }

		public Shader shader { get; set; }
		public Texture mainTexture { get; set; }
		public Color color { get; set; } = Color.white;
		public int renderQueue { get; set; }

		readonly System.Collections.Generic.Dictionary<string, object> _props = new System.Collections.Generic.Dictionary<string, object>();

		public void SetFloat(string name, float value) { _props[name] = value; }
		public float GetFloat(string name) { return _props.TryGetValue(name, out object v) && v is float f ? f : 0f; }
		public void SetVector(string name, Vector4 value) { _props[name] = value; }
		public void SetMatrix(string name, Matrix4x4 value) { _props[name] = value; }
	}

	public partial struct Bounds
	{
		public Vector3 center, extents;

		public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }

		public Vector3 size { get { return extents * 2f; } set { extents = value * 0.5f; } }
		public Vector3 min { get { return center - extents; } set { SetMinMax(value, max); } }
		public Vector3 max { get { return center + extents; } set { SetMinMax(min, value); } }

		public void SetMinMax(Vector3 min, Vector3 max) { extents = (max - min) * 0.5f; center = min + extents; }
	}

	public sealed partial class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public int[] triangles { get; set; } = new int[0];
		public Bounds bounds { get; set; }

		public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; triangles = new int[0]; }

		public void RecalculateBounds()
		{
			if (vertices.Length == 0) { bounds = new Bounds(); return; }
			Vector3 min = vertices[0], max = vertices[0];
			foreach (Vector3 v in vertices)
			{
				min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
				max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
			}
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}

		public void RecalculateNormals() { }
	}

	public partial class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		/// <summary>
		/// Returns the shared material itself; Unity's getter makes a per-renderer copy on first
		/// access.
		/// </summary>
		public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
		public Material sharedMaterial { get; set; }
		public Material[] materials { get { return sharedMaterials; } set { sharedMaterials = value; } }
		public Material[] sharedMaterials { get; set; } = new Material[0];
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public Bounds bounds { get; set; }
	}

	public partial class MeshRenderer : Renderer { }

	public sealed partial class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
		public Mesh sharedMesh { get { return mesh; } set { mesh = value; } }
	}

	public sealed partial class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public sealed partial class Camera : Behaviour
	{
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public bool useOcclusionCulling { get; set; } = true;
		public void Render() { }

		public static Camera main
		{
			get
			{
				foreach (Camera c in FindObjectsOfType<Camera>())
					if (c.enabled && c.gameObject.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		public int eventMask { get; set; } = -1;
		public float orthographicSize { get; set; } = 5f;
		public bool orthographic { get; set; } = true;
		public float aspect { get; set; } = 640f / 1136f;
		public int cullingMask { get; set; } = -1;
		public float depth { get; set; }
		public Color backgroundColor { get; set; }
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
		public RenderTexture targetTexture { get; set; }

		/// <summary>
		/// Only a change into the camera's local space, with no projection; Unity returns pixel
		/// coordinates.
		/// </summary>
		public Vector3 WorldToScreenPoint(Vector3 p) { return transform.InverseTransformPoint(p); }
		public Vector3 ScreenToWorldPoint(Vector3 p) { return transform.TransformPoint(p); }
	}

	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public partial struct CharacterInfo
	{
		public int advance;
		public int glyphWidth;
		public int glyphHeight;
		public int size;
		public FontStyle style;
		public int minX, maxX, minY, maxY;
		public Vector2 uvTopLeft, uvTopRight, uvBottomLeft, uvBottomRight;
	}

	public sealed partial class Font : Object
	{
		public Font() { material = new Material { mainTexture = new Texture2D(256, 256) }; }

		public static event Action<Font> textureRebuilt;

		public Material material { get; set; }
		public bool dynamic { get { return true; } }
		public int fontSize { get; set; } = 16;

		public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }

		// Each character is as wide as half the font size: the stand-in has no glyphs.
		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
		{
			int s = size <= 0 ? fontSize : size;
			info = new CharacterInfo { advance = ch == '\n' ? 0 : Math.Max(1, s / 2), glyphWidth = s / 2, glyphHeight = s, size = s, style = style,
				minX = 0, maxX = s / 2, minY = 0, maxY = s };
			return true;
		}
	}

	public sealed partial class TextMesh : Component
	{
		public string text { get; set; }
		public Color color { get; set; } = Color.white;
		public Font font { get; set; }
		public int fontSize { get; set; }
	}
}
