/*
 * Draws a club bonus gauge with a current/max label, hiding both when max is not positive or
 * current is negative.
 */
using UnityEngine;

public class RenewalGuageController : MonoBehaviour
{
    [SerializeField]
    private Gauge completeGauge;
    [SerializeField]
    private UIImageLabel completeRateLabel;

    public void RedrawGauge(int currentValue, int maxValue)
    {
        // Wraps progress into the current cycle: 14000 of 6000 becomes 2000 and 12000 becomes 0,
        // but a value equal to max stays full. A zero max skips the modulo and so avoids dividing
        // by zero.
        if (maxValue != 0 && maxValue != currentValue)
        {
            currentValue = currentValue % maxValue;
        }

        if (maxValue > 0 && currentValue >= 0)
        {
            completeRateLabel.gameObject.SetActive(true);
            this.gameObject.SetActive(true);

            float completionRate = ((float)currentValue / maxValue) * 100;
            completeGauge.maxValue = maxValue;
            completeGauge.currentValue = currentValue;
            // The label shows the wrapped current value against max through the
            // CLUB_BONUSREWARD_GAUGE format text.
            completeRateLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.CLUB_BONUSREWARD_GAUGE), currentValue, maxValue);

        }
        else
        {
            this.gameObject.SetActive(false);
            completeRateLabel.gameObject.SetActive(false);
        }

    }


}
