/*
 * Shows a value against a maximum as a slider fraction and as "value / max" text, colouring the
 * fill green when full and blue otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderController : MonoBehaviour 
{
	[SerializeField] private Slider slider;
	[SerializeField] private STText countText;
	[SerializeField] private Image fillImage;
	
	private Color greenColor = new Color(0.33f, 0.86f, 0.25f);
	private Color blueColor = new Color(0.25f, 0.56f, 0.86f);
	private string format = "{0} / {1}";

	public void SetData(int value, int max)
	{
		// A max of zero empties the bar and clears the text instead of dividing by zero.
		if (max == 0)
		{
			slider.value = 0;
			countText.text = string.Empty;
		}
		else
		{
			// For example, 3 of 4 gives 0.75. The colour check below compares the value the Slider
			// actually stored.
			slider.value = (float)value / (float)max;
			countText.text = LSUIHandler.Inst.StringBuilderAppendFormat(format, value, max);
		}
		
		if (slider.value == 1f)
		{
			fillImage.color = greenColor;
		}
		else
		{
			fillImage.color = blueColor;
		}
	}
}
