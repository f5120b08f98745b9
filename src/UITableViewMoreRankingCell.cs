/*
 * Row with an arrow and a title that forwards a touch to the delegate given in SetData.
 * RankingLogic uses it for the previous-page and next-page rows.
 */
using UnityEngine;

public class UITableViewMoreRankingCell : UITableViewCell {
    public delegate void TouchButtonDelegateMethod(UIButton button);

    [SerializeField] private UIImageView arrowImage = null;
    [SerializeField] private UILabel titleLabel = null;

    private TouchButtonDelegateMethod touchButtonDelegate;

    //--------------------------------------------------------------------------------------------

    public void SetData(TouchButtonDelegateMethod touchDelegate, UIText idText = UIText.INIT) {
        // The default UIText.INIT keeps the title already on the label.
        if (idText != UIText.INIT) {
            titleLabel.text = DatatableManager.GetUIText(idText);
        }
        // Positioning is deferred with a zero-delay Invoke rather than run here, so it happens
        // after this call and after any new title text is set.
        Invoke("SetPositionControl", 0.0f);
        this.touchButtonDelegate = touchDelegate;
    }

    private void SetPositionControl() {
        var position = arrowImage.transform.localPosition;
        // Places the arrow 5 units left of the label's local x plus its renderer bounds' minimum
        // x.
        position.x = titleLabel.transform.localPosition.x + titleLabel.renderer.bounds.min.x - 5.0f;
        arrowImage.transform.localPosition = position;
    }

    private void TouchClickButton(UIButton button) {
        // Touches are ignored before SetData or when the delegate is null.
        if (this.touchButtonDelegate != null)
            this.touchButtonDelegate(button);
    }
}
