/*
 * Table cell for a menu button. SetData names the cell after the data's marker, copies the title
 * and marker onto the button, and shows the icon only when an icon name is given. Touches are
 * forwarded to the delegate set by SetTouchDelegate. Countdown text comes from the delegate set by
 * SetLeftTimeDelegate, which receives the button so the caller can tell cells apart by its marker.
 */
using UnityEngine;

public class UITableViewMenuButtonCell : UITableViewCell
{
    [SerializeField]
    private UIButton            _menuButton;
    [SerializeField]
    private MenuButtonLeftTime  _menuButtonLeftTime;
    [SerializeField]
    private UIImageView         _iconImageView;

    /// <summary>
    /// Both delegates may stay null because each use checks first. With no touch delegate, touches
    /// are ignored, and with no left-time delegate, the label is hidden.
    /// </summary>
    System.Action<UIButton>     _touchButtonDelegate    = null;
    System.Func<UIButton, string>   _setLeftTime        = null;
    private Data                _data;

    // ----------------------------------------------------------------------------------------------
    // tableView func START
    // ----------------------------------------------------------------------------------------------
    public void SetTouchDelegate(System.Action<UIButton> touchButtonDelegate)
    {
        _touchButtonDelegate    = touchButtonDelegate;
    }

    public void SetLeftTimeDelegate(System.Func<UIButton, string> setLeftTime)
    {
        _setLeftTime            = setLeftTime;
    }

    public void SetData(Data data)
    {
        _data           = data;

        name            = LSUIHandler.Inst.StringBuilderAppendFormat("Lesson{0}Button", _data.buttonMarker);
        _menuButton.SetTitle(UIControl.UIControlState.Normal, _data.buttonName);
        _menuButton.marker = _data.buttonMarker;        

        // Icon
        if (_data.iconName == null || _data.iconName == string.Empty)
        {
            _iconImageView.gameObject.SetActive(false);
        } else
        {
            _iconImageView.gameObject.SetActive(true);
            _iconImageView.SetTk2dImage(_data.iconName, null);
        }

        // Animation
        _menuButtonLeftTime.UpdateLeftTimeLabel();
    }

    void SetLeftTime(MenuButtonLeftTime menuButtonLeftTime)
    {
        string lefTimeString        = null;
        if (_setLeftTime != null)
        {
            lefTimeString = _setLeftTime(_menuButton);
        }

        // A null or empty string from the delegate hides the label instead of showing blank time
        // text.
        if (string.IsNullOrEmpty(lefTimeString))
        {
            menuButtonLeftTime.HideLeftTimeLabel();
        } else
        {
            menuButtonLeftTime.SetLeftTime(lefTimeString);
        }
    }
    // ----------------------------------------------------------------------------------------------
    // tableView func END
    // ----------------------------------------------------------------------------------------------

    void TouchButton(UIButton button)
    {
        if (_touchButtonDelegate != null)
        {
            _touchButtonDelegate(button);
        }
    }
    // --------------------------------------------------

    // Menu Button Data
    // -------------------------
    public struct Data
    {
        public int      buttonMarker;
        public string   buttonName;
        public string   iconName;

        public Data(int _buttonMarker, string _buttonName, string _iconName)
        {
            buttonMarker    = _buttonMarker;
            buttonName      = _buttonName;
            iconName        = _iconName;
        }
    }
}
