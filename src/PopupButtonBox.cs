using UnityEngine;
using STExtensions;
/// <summary>
/// 팝업 박스에 필요한 정보를 넘겨준다.
/// </summary>
public class PopupButtonBox : MonoBehaviour {

    [SerializeField]
    UISlicedImageView boxBackgroundImage;
    [SerializeField]
    UILabel titleLabel;
    [SerializeField]
    GameObject buttonsObject;
    [SerializeField]
    GameObject clearButton;

    /// <summary>
    /// 버튼 오브젝트.
    /// </summary>
    public GameObject GetButtonsObject {
        get {
            return buttonsObject;
        }
    }

    /// <summary>
    /// 팝업 배경 높이.
    /// </summary>
    public float BoxBackgroundHeight {
        get {
            return boxBackgroundImage.height;
        }
        set {
            boxBackgroundImage.height = value;
        }
    }

    /// <summary>
    /// 팝업 타이틀.
    /// </summary>
    /// <param name="uiText"></param>
    public void SetTitle(UIText uiText) {
        var labelSetter = titleLabel.GetComponent<UILocalizationSetter>();
        if (labelSetter != null) {
            labelSetter.text = uiText;
        }
    }

    /// <summary>
    /// 클리어 버튼 활성화.
    /// </summary>
    public void OnClearButton() {
        clearButton.SetActive(true);
    }

    /// <summary>
    /// 클리어 버튼 비활성화.
    /// </summary>
    public void OffClearButton() {
        clearButton.SetActive(false);
    }

    /// <summary>
    /// 클리어 버튼 액션 생성.
    /// </summary>
    /// <param name="popupView">클리어 버튼 액션을 가지고 있는 팝업</param>
    public void MakeButtonAction(BasePopup popupView) {
        UIControlAction action = clearButton.AddComponent<UIControlAction>();
        if (action != null) {
            action.target = popupView.gameObject;
            action.methodName = "TouchClearButton";
            action.eventType = UIControl.UIControlEvent.TouchUpInside;
        }
    }
}
