// Stand-in for UnityEngine.UI: the components keep what they are given; a Button's onClick is
// invoked when it is clicked (by a test, as the event system would). Nothing is drawn.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract partial class Graphic : UIBehaviour
	{
		public virtual Color color { get; set; } = Color.white;
		// With none of its own, a graphic shows the default one, shared as Unity's is.
		static readonly Material s_DefaultMaterial = new Material();
		Material _material;

		public virtual Material material { get { return _material ?? s_DefaultMaterial; } set { _material = value; } }
		public bool raycastTarget { get; set; } = true;
		public RectTransform rectTransform { get { return transform as RectTransform; } }

		public virtual void SetAllDirty() { }
		/// <summary>
		/// The alpha is set at once on color here; Unity tweens the canvas renderer's alpha over
		/// the duration and leaves color as it was.
		/// </summary>
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { Color c = color; c.a = alpha; color = c; }
	}

	public abstract partial class MaskableGraphic : Graphic { }

	public partial class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

		public Sprite sprite { get; set; }
		public Sprite overrideSprite { get; set; }
		public Type type { get; set; }
		public FillMethod fillMethod { get; set; }
		public float fillAmount { get; set; } = 1f;
		public bool preserveAspect { get; set; }

		/// <summary>
		/// Does nothing here; Unity sizes the rect to the sprite's pixel size.
		/// </summary>
		public void SetNativeSize() { }
	}

	public partial class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
	}

	public partial class Text : MaskableGraphic
	{
		public virtual string text { get; set; } = "";
		public Font font { get; set; }
		public int fontSize { get; set; } = 14;
		public FontStyle fontStyle { get; set; }
		public TextAnchor alignment { get; set; }
		public bool supportRichText { get; set; } = true;
		/// <summary>
		/// A rough length-times-size estimate here; Unity measures the text with its font.
		/// </summary>
		public float preferredWidth { get { return (text ?? "").Length * fontSize * 0.5f; } }
		public float preferredHeight { get { return fontSize; } }
	}

	public partial class Shadow : UIBehaviour
	{
		public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
		public Vector2 effectDistance { get; set; } = new Vector2(1f, -1f);
	}

	public partial class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;
		public Graphic targetGraphic { get; set; }
		public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }
	}

	public partial class Button : Selectable, IPointerClickHandler
	{
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

		/// <summary>
		/// eventData is ignored here; Unity reacts only to the left button.
		/// </summary>
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (isActiveAndEnabled && interactable) onClick.Invoke();
		}
	}

	public partial class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float> { }

		float _value;

		public float minValue { get; set; }
		public float maxValue { get; set; } = 1f;
		public bool wholeNumbers { get; set; }
		public SliderEvent onValueChanged { get; set; } = new SliderEvent();

		public float value
		{
			get { return _value; }
			set
			{
				float v = Mathf.Clamp(value, minValue, maxValue);
				if (wholeNumbers) v = Mathf.Round(v);
				if (v == _value) return;
				_value = v;
				onValueChanged.Invoke(v);
			}
		}

		public float normalizedValue
		{
			get { return maxValue == minValue ? 0f : (value - minValue) / (maxValue - minValue); }
			set { this.value = minValue + value * (maxValue - minValue); }
		}
	}

	public partial class InputField : Selectable
	{
		public class SubmitEvent : UnityEvent<string> { }
		public class OnChangeEvent : UnityEvent<string> { }

		string _text = "";

		public int characterLimit { get; set; }
		public Text textComponent { get; set; }
		public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
		public bool isFocused { get; private set; }

		public void ActivateInputField() { isFocused = true; }

		public string text
		{
			get { return _text; }
			set
			{
				string v = value ?? "";
				if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
				if (v == _text) return;
				_text = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	public partial class ScrollRect : UIBehaviour
	{
		// Serialized, as Unity's are: the scene's objects.
		[SerializeField] RectTransform m_Content;
		[SerializeField] RectTransform m_Viewport;

		public RectTransform content { get { return m_Content; } set { m_Content = value; } }
		public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
		public bool horizontal { get; set; } = true;
		public bool vertical { get; set; } = true;
		/// <summary>
		/// The three positions are separate fields here; in Unity they are read from and move the
		/// content.
		/// </summary>
		public Vector2 normalizedPosition { get; set; }
		public float horizontalNormalizedPosition { get; set; }
		public float verticalNormalizedPosition { get; set; }
		public Vector2 velocity { get; set; }

		public void StopMovement() { velocity = Vector2.zero; }
	}

	public abstract partial class LayoutGroup : UIBehaviour
	{
		public RectOffset padding { get; set; } = new RectOffset();
	}

	public partial class GridLayoutGroup : LayoutGroup
	{
		public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
		public Vector2 spacing { get; set; }
		public int constraintCount { get; set; } = 2;
	}

	public partial class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }

		public ScaleMode uiScaleMode { get; set; }
		public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
		public float matchWidthOrHeight { get; set; }
	}
}
