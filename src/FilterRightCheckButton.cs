/*
 * Drives one sort-option button in the popup's right column, which shows one of three states:
 * unsorted, ascending or descending. Each state sets the check icon's visibility and sprite, the
 * label color and the button's selected flag together. The owning popup forces a state through
 * SetSelected, for example None when it resets. A tap advances the state on its own and then
 * reports the tapped button through a callback that all instances share.
 */
using System;
using UnityEngine;
using STExtensions;
/// <summary>
/// 팝업 오른쪽 버튼.
/// </summary>
public class FilterRightCheckButton : MonoBehaviour {

    //버튼
    [SerializeField]
    UIButton button;
    [SerializeField]
    UIImageView buttonIconImageView;
    [SerializeField]
    UIImageView checkBox;
    [SerializeField]
    UIImageView checkIcon;

    /// <summary>
    /// Starts as None, the enum's default. Every state helper writes it, and GetButtonState reports
    /// it.
    /// </summary>
    CheckBoxState checkBoxState;

    /// <summary>
    /// Static, so one callback serves every instance, and a SetButtonAction call on any button
    /// replaces it for all of them.
    /// </summary>
    static Action<UIButton> _buttonAction = null;

    #region Select Button State String
    /// <summary>
    /// 팝업 오른쪽 버튼 상태.
    /// </summary>
    public enum CheckBoxState {
        None,
        Asc,
        Des,
    }

    /// <summary>
    /// Label color while unsorted. The state helpers switch between this color and white.
    /// </summary>
    static Color32 nomalColor = new Color32(197, 152, 139, 0xFF);
    static Color selectColor = Color.white;

    /// <summary>
    /// Descending uses the high sprite and ascending uses the low sprite.
    /// </summary>
    static string ICON_HIGH = "check_high";
    static string ICON_LOW = "check_low";
    #endregion Select Button State String

    /// <summary>
    /// Gap kept between the checkbox and the button's right edge when resizing.
    /// </summary>
    float checkBoxRightInterval = 5f;

    public float buttonWidth {
        set {
            // Skips the reposition when the width is unchanged.
            if (button.width == value) {
                return;
            }
            button.width = value;
            ButtonReSize();
        }
        get {
            return button.width;
        }
    }
    //팝업 전역에서 사용할 마커값
    public int marker {
        get {
            return button.marker;
        }
    }

    /// <summary>
    /// 버튼 이미지 설정.
    /// </summary>
    /// <param name="spriteName">사용할 스프라이트 이름</param>
    /// <param name="buttonIndex">사용하는 sorter enum값</param>
    public void SetImageButton(string spriteName, int buttonIndex) {
        buttonIconImageView.SetTk2dImage(spriteName);
        buttonIconImageView.gameObject.SetActive(true);
        button.marker = buttonIndex;
    }

    /// <summary>
    /// 버튼 텍스트 설정.
    /// </summary>
    /// <param name="uiText">사용할 텍스트</param>
    /// <param name="sortType">사용하는 sorter enum값</param>
    public void SetTextButton(UIText uiText, int sortType) {
        button.isUsingLabel = true;
        buttonIconImageView.gameObject.SetActive(false);
        button.marker = sortType;
        var textSetter = button.gameObject.AddComponent<UILocalizationSetter>();
        if (textSetter == null) {
            return;
        }
        textSetter.text = uiText;
    }

    /// <summary>
    /// 버튼 액션 설정
    /// </summary>
    public void SetButtonAction(Action<UIButton> action) {
        _buttonAction = action;
    }

    #region ButtonState
    /// <summary>
    /// 버튼 상태 설정.
    /// </summary>
    public void SetSelected(CheckBoxState checkBoxState) {
        // A value that matches no case changes nothing visible, but it is still stored below.
        switch (checkBoxState) {
            case CheckBoxState.None:
                SetNoneButton();
                break;
            case CheckBoxState.Asc:
                SetAscButton();
                break;
            case CheckBoxState.Des:
                SetDesButton();
                break;
        }
        this.checkBoxState = checkBoxState;
    }

    /// <summary>
    /// 체크박스 상태 반환
    /// </summary>
    public CheckBoxState GetButtonState() {
        return checkBoxState;
    }

    /// <summary>
    /// 낮은순 버튼.
    /// </summary>
    private void SetAscButton() {
        checkBoxState = CheckBoxState.Asc;
        checkIcon.SetTk2dImage(ICON_LOW);
        button.SetFontColor(UIControl.UIControlState.Normal, selectColor);
        checkIcon.gameObject.SetActive(true);
        button.isSelected = true;
    }

    /// <summary>
    /// 높은순 버튼.
    /// </summary>
    private void SetDesButton() {
        checkBoxState = CheckBoxState.Des;
        checkIcon.SetTk2dImage(ICON_HIGH);
        checkIcon.gameObject.SetActive(true);
        button.SetFontColor(UIControl.UIControlState.Normal, selectColor);
        button.isSelected = true;
    }

    /// <summary>
    /// 정렬 없음.
    /// </summary>
    private void SetNoneButton() {
        checkBoxState = CheckBoxState.None;
        checkIcon.gameObject.SetActive(false);
        button.isSelected = false;
        button.SetFontColor(UIControl.UIControlState.Normal, nomalColor);
    }
    #endregion ButtonState

    /// <summary>
    /// 버튼 리사이즈, in 200705, UI 변경
    /// </summary>
    private void ButtonReSize() {
        // Example: with a width of 200 the checkbox goes to x = 195, and with a check icon 30 wide
        // the icon image is centred at x = (200 - 30) / 2 = 85.
        checkBox.transform.localPosition = new Vector3(
            button.width - checkBoxRightInterval, checkBox.transform.localPosition.y, checkBox.transform.localPosition.z);
        buttonIconImageView.transform.localPosition = new Vector3(
            (button.width - checkIcon.width) / 2,
            buttonIconImageView.transform.localPosition.y,
            buttonIconImageView.transform.localPosition.z);
    }

    /// <summary>
    /// 버튼이 눌렸을 때 실행할 버튼 액션.
    /// </summary>
    /// <param name="touchedButton">눌린 버튼.</param>
    private void TouchButton(UIButton touchedButton) {
        // Cycles None to Des, Des to Asc and Asc to Des. The first tap selects descending, and
        // later taps toggle the direction without returning to None.
        switch (checkBoxState) {
            case CheckBoxState.None:
                SetDesButton();
                break;
            case CheckBoxState.Asc:
                SetDesButton();
                break;
            case CheckBoxState.Des:
                SetAscButton();
                break;
        }

        // Runs after the state change, so a handler such as the popup's TouchSorterButton reads
        // the new direction through GetButtonState.
        if (_buttonAction != null) {
            _buttonAction(touchedButton);
        }
    }
}
