/*
 * Shows one exploration hold as a row with an icon and button sprite picked by explore state, the
 * spot name from the datatable, and a countdown to the end time. setData stores the HoldType and
 * starts a once-per-second UpdateTime timer. UpdateTime recomputes the seconds left through
 * getTime and passes them to setState, which formats the clock and, on reaching zero, moves
 * EXPLORING to EXPLORED and redraws the button.
 */
using UnityEngine;

public class ListTeamHold : MonoBehaviour
{
    [SerializeField] private UIImageLabel ExploreTimeLabel = null;
    [SerializeField] private UILabel ExploreAreaLabel = null;
    [SerializeField] private UILabel ExploreStateLabel = null;
    [SerializeField] private UIButton EditAndCancelButton = null;
    [SerializeField] private UIImageView TeamIconImage = null;
    public enum ExploreState
    {
        WAIT,
        EXPLORING,
        EXPLORED,
    }
    public class HoldType
    {
        public int index;
        public long iExploreEndTime;
        public int iSpotID;
        public bool isEnable;
        public ExploreState exploreState;
    }

    private HoldType holdType;
    public void setData(HoldType data)
    {
        // Cancelling first keeps a reused row to a single repeating timer; without it each setData
        // call would add another UpdateTime schedule.
        if (IsInvoking("UpdateTime"))
        {
            CancelInvoke("UpdateTime");
        }
        InvokeRepeating("UpdateTime", 0f, 1f);
        setIcon(data.exploreState);
        setButton(data.exploreState);
        holdType = data;
        // If the spot id has no datatable row, the area label keeps whatever text it showed
        // before.
        if (Datatable.Inst.dtSpot.ContainsKey(data.iSpotID))
        {
            ExploreAreaLabel.text = Datatable.Inst.dtSpot[data.iSpotID].Name;
        }
        // Draws the clock once straight away instead of waiting for a timer tick; getTime reads
        // holdType, so the assignment above must come first.
        setState(getTime(holdType));
        gameObject.SetActive(data.isEnable);
        // The button's marker carries the hold's index, so a handler receiving this button can
        // read which hold it belongs to.
        EditAndCancelButton.marker = data.index;
    }
    private void setIcon(ExploreState exploreState)
    {
        // WAIT gets one icon, and running and finished share another; the default covers any value
        // outside the three named states.
        switch(exploreState)
        {
            case ExploreState.WAIT:
                TeamIconImage.SetTk2dImage("class_event");
                break;
            case ExploreState.EXPLORING:
            case ExploreState.EXPLORED:
                TeamIconImage.SetTk2dImage("class_battle");
                break;
            default:
                TeamIconImage.SetTk2dImage("class_etc");
                break;
        }
    }
    private void setButton(ExploreState exploreState)
    {
        if (exploreState == ExploreState.WAIT)
        {
            EditAndCancelButton.SetSpriteName(UIControl.UIControlState.Normal, "btn_darkblue");
            EditAndCancelButton.Redraw();
        }
        else if (exploreState == ExploreState.EXPLORING)
        {
            EditAndCancelButton.SetSpriteName(UIControl.UIControlState.Normal, "btn_red");
            EditAndCancelButton.Redraw();
        }
        else if (exploreState == ExploreState.EXPLORED)
        {
            EditAndCancelButton.SetSpriteName(UIControl.UIControlState.Normal, "btn_darkblue");
            EditAndCancelButton.Redraw();
        }
    }
    private long getTime(HoldType data)
    {
        var time = LSHandler.Inst.serverTime;
        var result = data.iExploreEndTime - time;
        return result / 1000;
    }
    private void setState(long iTime)
    {
        // Zero or less counts as finished, so the clock is pinned at 00:00:00 in red.
        if (iTime <= 0)
        {
            ExploreTimeLabel.text = "00:00:00";
            ExploreTimeLabel.fontColor = new Color(1f, 0f, 0f, 1f);
            ExploreStateLabel.fontColor = new Color(1f, 223f/255f, 233f/255f, 1f);
            ExploreStateLabel.borderColor = new Color(225f / 255f, 58f / 255f, 58f / 255f, 1f);

            // Only EXPLORING advances; WAIT and EXPLORED keep their state, but the button is
            // refreshed either way.
            if(holdType.exploreState == ExploreState.EXPLORING)
            {
                holdType.exploreState = ExploreState.EXPLORED;
            }
            setButton(holdType.exploreState);
        }
        else
        {
            // Hours don't wrap at 24: 3725 s gives 01:02:05 and 90000 s gives 25:00:00.
            long iHour = iTime / 3600;
            long iMin = (iTime % 3600) / 60;
            long iSec = iTime % 60;
            string sText = string.Format("{0:00}:{1:00}:{2:00}", iHour, iMin, iSec);
            ExploreTimeLabel.text = sText;
            ExploreTimeLabel.fontColor = new Color(1f, 1f, 1f, 1f);
            ExploreStateLabel.fontColor = new Color(223f / 255f, 244f / 255f, 1f, 1f);
            ExploreStateLabel.borderColor = new Color(2f / 10f, 4f / 10f, 6f / 10f, 1f);
        }
    }
    private void UpdateTime()
    {
        // Stops the timer once time runs out but still calls setState, so the final zero state is
        // drawn.
        long result = getTime(holdType);
        if(result <= 0)
        {
            CancelInvoke("UpdateTime");
        }
        setState(result);
    }
}
