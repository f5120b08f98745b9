/*
 * Extends the servants list cell for the replace screen, greying out a servant and giving the
 * reason when it misses the level or fusion condition of a given servant change.
 */
using UnityEngine;

public class UITableViewReplaceServantsCell : UITableViewServantsCell {

    #region UI members

    [SerializeField] private UIView inactiveView;
    [SerializeField] private UILabel activeConditionMessageLabel;

    #endregion
    
    #region Cell Data

    // gets set by UITableView
    public void setData(ServantsInfo data,  int idServantChange) {
        setData(data);

        // The overlay shows when either check fails. If both fail, the level message wins because
        // it is tested first.
        inactiveView.gameObject.SetActive(!DatatableManager.GetCheckFusionCondition(data.cardID, idServantChange) || !DatatableManager.GetCheckLevelCondition(data.cardID, idServantChange));
		
		if(!DatatableManager.GetCheckLevelCondition(data.cardID, idServantChange)) {
			activeConditionMessageLabel.text = DatatableManager.GetUIText(UIText.SERVANT_CHANGE_NOT_ENOUGH_LEVEL_MESSAGE);
		} else if(!DatatableManager.GetCheckFusionCondition(data.cardID, idServantChange)) {
			activeConditionMessageLabel.text = DatatableManager.GetUIText(UIText.SERVANT_CHANGE_NOT_ENOUGH_FUSION_MESSAGE);
		}
    }

    #endregion

}
