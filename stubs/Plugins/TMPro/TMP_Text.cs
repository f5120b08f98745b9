// Stand-in for TextMesh Pro's text component and colour-gradient preset: they keep the text and
// preset they are given; nothing is drawn. TMP_Text is not abstract here, so a placeholder can carry it.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_Text : MaskableGraphic
	{
		public virtual string text { get; set; } = "";
		public TMP_ColorGradient colorGradientPreset { get; set; }
	}

	public class TMP_ColorGradient : ScriptableObject
	{
	}
}
