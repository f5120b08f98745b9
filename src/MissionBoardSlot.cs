/*
 * Displays one mission in a board slot and forwards taps to its owner through two delegates.
 * SetMissionData stores the mission, fills the title, reward thumbnail and count labels, then
 * applies the look for the mission's state; RefreshState re-applies only that look. The count step
 * chooses the short or long label pair and the state step colors the label it chose, so the count
 * step must run first.
 */
using UnityEngine;

public class MissionBoardSlot : MonoBehaviour
{
    [SerializeField]
    private UILabel _titleLabel = null;
    [SerializeField]
    private RewardThumbnail _rewardThumbnail = null;
    [SerializeField]
    private GameObject _shortCountObject = null;
    [SerializeField]
    private UILabel _shortCurrentCountLabel = null;
    [SerializeField]
    private UILabel _shortMaxCountLabel = null;
    [SerializeField]
    private GameObject _longCountObject = null;
    [SerializeField]
    private UILabel _longCurrentCountLabel = null;
    [SerializeField]
    private UILabel _longMaxCountLabel = null;
    [SerializeField]
    private StampEffectAnimation _stampEffectAnimation = null;
    [SerializeField]
    private UIImageView _timeOutImageView = null;
    [SerializeField]
    private UIButton _rewardButton = null;
    
    public System.Action<MissionBoardSlot, LSHandler.Mission> onTouchSlotDelegate;
    public System.Action<MissionBoardSlot, LSHandler.Mission> onTouchRewardDelegate;

    /// <summary>
    /// Point at either the short or the long label pair, as SetCountLabel chooses.
    /// </summary>
    private UILabel _currentCountLabel;
    private UILabel _maxCountLabel;

    private LSHandler.Mission _mission;
    /// <summary>
    /// Shown as the timeout image, but only while the mission is in progress.
    /// </summary>
    private bool _isTimeOut = true;

    public void SetMissionData(LSHandler.Mission mission, bool isTimeOut)
    {
        _mission = mission;

        // A null mission leaves the labels and state display unchanged.
        if(null == _mission)
        {
            return;
        }

        _isTimeOut = isTimeOut;

        SetTitle();
        SetRewardThumbnail();
        SetCountLabel();

        ApplyState();
    }

    public void RefreshState()
    {
        ApplyState();
    }

    public void PlayStampAnimation(System.Action endOfAnimation)
    {
        _stampEffectAnimation.PlayStampEffectAnimation(endOfAnimation);
    }

    private void SetTitle()
    {
        _titleLabel.text = _mission.title;
    }

    private void SetRewardThumbnail()
    {
        _rewardThumbnail.SetData(_mission.rewardData, false);

        _rewardThumbnail.SetOverwriteThumbnail(_mission.rewardImagePath);
    }

    private void SetCountLabel()
    {
        string format;

        // Uses the long layout when the max has more than three characters. A max of 1000 uses the
        // long pair with "{0}", while 50 uses the short pair and shows "/50".
        if (_mission.maxValue.ToString().Length > 3)
        {
            _shortCountObject.SetActive(false);
            _longCountObject.SetActive(true);

            _currentCountLabel = _longCurrentCountLabel;
            _maxCountLabel = _longMaxCountLabel;

            format = "{0}";
        }
        else
        {
            _shortCountObject.SetActive(true);
            _longCountObject.SetActive(false);

            _currentCountLabel = _shortCurrentCountLabel;
            _maxCountLabel = _shortMaxCountLabel;

            format = "/{0}";
        }

        // The current count is capped at the max: a value of 70 against a max of 50 shows 50.
        _currentCountLabel.text = Mathf.Min(_mission.iValue, _mission.maxValue).ToString();
        _maxCountLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat(format, _mission.maxValue);
    }

    private void ApplyState()
    {
        switch (_mission.state)
        {
            case MissionState.BeforeReward:
                SetBeforeReward();
                break;
            case MissionState.AfterReward:
                SetAfterReward();
                break;
            case MissionState.Ing:
                SetIngMission();
                break;
        }
    }

    private void SetIngMission()
    {
        // Both the in-progress and ready-to-claim states highlight the current count in red.
        _currentCountLabel.fontColor = Color.red;
        _rewardButton.gameObject.SetActive(false);

        _stampEffectAnimation.HideStamp();

        _timeOutImageView.gameObject.SetActive(_isTimeOut);
    }

    private void SetBeforeReward()
    {
        _currentCountLabel.fontColor = Color.red;
        _rewardButton.gameObject.SetActive(true);

        _stampEffectAnimation.HideStamp();

        _timeOutImageView.gameObject.SetActive(false);
    }

    private void SetAfterReward()
    {
        // A claimed mission drops the red highlight by copying the max label's color.
        _currentCountLabel.fontColor = _maxCountLabel.fontColor;
        _rewardButton.gameObject.SetActive(false);

        _stampEffectAnimation.ShowStamp();

        _timeOutImageView.gameObject.SetActive(false);
    }

    private void TouchSlot(UIButton button)
    {
        if(null != onTouchSlotDelegate)
        {
            onTouchSlotDelegate(this, _mission);
        }
    }

    private void TouchRewardButton(UIButton button)
    {
        // Only a mission waiting for its reward forwards the tap.
        if(null == _mission || _mission.state != MissionState.BeforeReward)
        {
            return;
        }

        if(null != onTouchRewardDelegate)
        {
            onTouchRewardDelegate(this, _mission);
        }
    }
}
