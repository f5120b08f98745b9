/*
 * Draws a completion gauge with a count label and a "/max (percent%)" label. It hides itself and
 * both labels when the maximum is not positive or the current value is negative.
 */
using UnityEngine;

public class GuageController : MonoBehaviour
{
    [SerializeField] private Gauge completeGauge;
	[SerializeField] private UIImageLabel completeRateLeftLabel;
	[SerializeField] private UIImageLabel completeRateRightLabel;

	public void RedrawGauge(int currentValue, int maxValue)
	{
		if ((maxValue > 0) && (currentValue >= 0))
		{
			this.completeRateLeftLabel.gameObject.SetActive(true);
			this.completeRateRightLabel.gameObject.SetActive(true);
			// Reactivated here because an earlier call may have hidden this object.
			this.gameObject.SetActive(true);

			// Float division, e.g. 3 of 8 gives 37.5 and the 0.# format shows "37.5%"; 2 of 3
			// shows "66.7%".
			float completeRate = (float)currentValue/(float)maxValue*100f;
			
			this.completeGauge.maxValue = maxValue;
			this.completeGauge.currentValue = currentValue;
			this.completeRateLeftLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0}", currentValue);
			this.completeRateRightLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("/{0} ({1:0.#}%)", maxValue, completeRate);
		}
		else
		{
            this.gameObject.SetActive (false);
			this.completeRateLeftLabel.gameObject.SetActive(false);
			this.completeRateRightLabel.gameObject.SetActive(false);
		}
	}
}
