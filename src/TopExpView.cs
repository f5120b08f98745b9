/*
 * Shows and hides a top-bar panel listing the user's level, experience and remaining experience,
 * using scale animations on the serialized UIView.
 */
using UnityEngine;
using UnityEngine.UI;

public class TopExpView : MonoBehaviour {

    [SerializeField]
    private UIView thisView;
    [SerializeField]
    private UILabel levelLabel;
    [SerializeField]
    private UILabel currentExpLabel;
    [SerializeField]
    private UILabel remainExpLabel;

    public void Show () {
        Vector3 originScale = thisView.transform.localScale;
        float difference = 1 - originScale.x;
        // Each label is a localized title, a colon and the user value read now, so later changes
        // appear only when Show runs again.
        levelLabel.text = string.Format("{0}:{1}", DatatableManager.GetUIText(UIText.TOP_BAR_LEVEL_TITLE), LSHandler.Inst.user.iLV);
        currentExpLabel.text = string.Format("{0}:{1}", DatatableManager.GetUIText(UIText.TOP_BAR_EXP_TITLE), LSHandler.Inst.user.iEXP);
        remainExpLabel.text = string.Format("{0}:{1}", DatatableManager.GetUIText(UIText.TOP_BAR_REMAIN_EXP_TITLE), LSHandler.Inst.user.iExpRemain);

        thisView.StopAllAnimation(true);

        gameObject.SetActive(true);
        thisView.transform.localPosition = new Vector3(514, thisView.transform.localPosition.y, thisView.transform.localPosition.z);
        // The first argument shrinks as the x scale nears 1; from an x scale of 0.5 it is 0.08 ×
        // 0.5 = 0.04.
        thisView.ChangeScaleAnimation(0.08f * difference, 1f, 1f, UIView.AnimationCurveOption.EaseOut, null, null, 1);
       
    }

    public void Hide () {
        Vector3 originScale = thisView.transform.localScale;
        float difference = originScale.x;        
        thisView.StopAllAnimation(true);
        // Here the first argument follows the x scale itself, and the object is deactivated only
        // in the completion callback.
        thisView.ChangeScaleAnimation(0.08f * difference, 0.2f, 0.2f, UIView.AnimationCurveOption.EaseOut, () => {
            gameObject.SetActive(false);
        }, null, 1);
    }

    public void Move(float distance) {
    }
}
