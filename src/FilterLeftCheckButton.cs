using System;
using UnityEngine;
using STExtensions;
/// <summary>
/// 팝업 왼쪽 버튼(체크박스 포함).
/// </summary>
public class FilterLeftCheckButton : MonoBehaviour {

    //버튼
    [SerializeField]
    UIButton button;
    [SerializeField]
    UIImageView buttonIconImageView;
    [SerializeField]
    UIImageView checkBox;
    [SerializeField]
    UIImageView checkIcon;
    
    static Action<UIButton> _buttonAction = null;
    float buttonBorder = 2.5f;

    public float buttonWidth {
        set {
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
    //버튼의 마커
    public int marker {
        get {
            return button.marker;
        }
    }
    //버튼의 선택여부
    public bool isSelected {
        get {
            return button.isSelected;
        }
    }
    
    /// <summary>
    /// 버튼 이미지 설정.
    /// </summary>
    /// <param name="spriteName">사용할 스프라이트 이름</param>
    /// <param name="buttonIndex">버튼 마커</param>
    public void SetImageButton(string spriteName, int buttonIndex) {
        buttonIconImageView.gameObject.SetActive(true);
        button.isUsingLabel = false;
        buttonIconImageView.SetTk2dImage(spriteName);
        button.marker = buttonIndex;
    }

    /// <summary>
    /// 버튼 텍스트 설정.
    /// </summary>
    /// <param name="uiText">사용할 텍스트</param>
    /// <param name="buttonIndex">버튼 마커</param>
    public void SetTextButton(UIText uiText, int buttonIndex) {
        buttonIconImageView.gameObject.SetActive(false);
        button.isUsingLabel = true;
        button.marker = buttonIndex;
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

    /// <summary>
    /// 버튼 리사이즈, in 200705, UI 변경
    /// </summary>
    private void ButtonReSize() {
        buttonIconImageView.transform.localPosition = new Vector3(
            (button.width + checkBox.width + checkBox.transform.localPosition.x) / 2 - buttonBorder,
            buttonIconImageView.transform.localPosition.y,
            buttonIconImageView.transform.localPosition.z);
    }

    /// <summary>
    /// 체크박스 체크.
    /// </summary>
    public void SetCheckOn() {
        checkIcon.gameObject.SetActive(true);
    }

    /// <summary>
    /// 체크박스 체크 해제.
    /// </summary>
    public void SetCheckOff() {
        checkIcon.gameObject.SetActive(false);
    }

    /// <summary>
    /// 버튼이 눌렸을 때 실행할 버튼 액션.
    /// </summary>
    /// <param name="touchedButton">눌린 버튼.</param>
    private void TouchButton(UIButton touchedButton) {
        if (_buttonAction != null) {
            _buttonAction(touchedButton);
        }
        checkIcon.gameObject.SetActive(!checkIcon.gameObject.activeSelf);
    }

    /// <summary>
    /// 필터 버튼 선택 상태.
    /// </summary>
    public void SetSelective() {
        button.isSelected = true;
    }

    /// <summary>
    /// 필터 버튼 선택 상태 해제.
    /// </summary>
    public void SetNonSelective() {
        button.isSelected = false;
    }
}
