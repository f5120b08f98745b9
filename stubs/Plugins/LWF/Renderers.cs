// Stand-in for LWF's text renderer bases: LWF.UnityRenderer.ISystemFontRenderer (system-font text)
// and BitmapFont.Renderer (bitmap-font text). The game derives its own renderers from them and
// registers a constructor; the stand-in keeps the constructor and draws no text, so it makes none.
using System;
using UnityEngine;

namespace LWF.UnityRenderer
{
	public abstract class ISystemFontRenderer
	{
		public enum Style { REGULAR, BOLD, ITALIC, BOLD_ITALIC }
		public enum Align { LEFT, CENTER, RIGHT }
		public enum VerticalAlign { TOP, MIDDLE, BOTTOM }

		internal static Func<ISystemFontRenderer> constructor { get; private set; }

		public static void SetConstructor(Func<ISystemFontRenderer> constructor)
		{
			ISystemFontRenderer.constructor = constructor;
		}

		public Color AdditiveColor { get; set; } = Color.white;

		public abstract void Init(float size, float width, float height, Style style,
			Align align = 0, VerticalAlign verticalAlign = 0, float lineSpacing = 1f, float letterSpacing = 0f, float leftMargin = 0f, float rightMargin = 0f);
		public abstract void Destruct();
		public abstract bool SetText(string text, Color color);
		public abstract string GetText();
		public abstract void Render(Matrix4x4 matrix, int layer = 0, Camera camera = null);
		public abstract void Render(Matrix4x4 matrix, Color multColor, int layer = 0, Camera camera = null);
	}
}

namespace BitmapFont
{
	public abstract class Renderer
	{
		public enum Align { Left, Center, Right }
		public enum VerticalAlign { Top, Center, Bottom }

		internal static Func<Renderer> constructor { get; private set; }

		public static void SetConstructor(Func<Renderer> constructor)
		{
			Renderer.constructor = constructor;
		}

		protected Mesh mMesh;

		public Color AdditiveColor { get; set; } = Color.white;

		public abstract void Init(string fontName, float size, float width, float height, Align align, VerticalAlign verticalAlign,
			float spaceAdvance, float lineSpacing, float letterSpacing, float tabSpacing, float leftMargin, float rightMargin);
		public abstract void Destruct();
		public abstract bool SetText(string text, Color color);
		public abstract string GetText();
		public abstract void Render(Matrix4x4 matrix, Camera camera = null);
		public abstract void Render(Matrix4x4 matrix, Color multColor, int layer = 0, Camera camera = null);
		public abstract void Render(Matrix4x4 matrix, Color multColor, Color addColor, int layer, Camera camera);
	}
}
