/*
 * Popup listing every crystal incentive reward ID, laid out at a fixed height of maxCellCount
 * rows. IncentiveRewardListPopupShow starts the thumbnail load, rebuilds the ID list, wires the
 * table delegates, then lays out and reloads through Init before playing the show animation.
 * Building cells also records whether any reward is already in the Clear state, which decides
 * whether a reset request is sent. Hide plays the hide animation and then calls
 * endOfItemPopupViewAnimationDelegate if one is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class IncentiveRewardListPopup : MonoBehaviour {
	[SerializeField]
	private UIView mainView;
	[SerializeField]
	private UIImageView popupThumbnailImage;
	[SerializeField]
	private UILabel titleLabel;
	[SerializeField]
	private UISlicedImageView backgroundImageView;
    [SerializeField]
    private UISlicedImageView tableViewBackgroundImageView;
    [SerializeField]
    private UISlicedImageView tableViewScrollBarBackgroundImageView;
    [SerializeField]
	private UITableView itemTableView;
	[SerializeField]
	private UIButton cancelButton;
	[SerializeField]
	private UIButton purchaseButton;
	[SerializeField]
	private UIMaskView bottomMaskView;
	[SerializeField]
	private GameObject itemTableViewCellPrefab;
	[SerializeField]
	private UILabel descLabel;

	[SerializeField]
	private float originalBackgroundHeight = 720f;
	[SerializeField]
	private int maxCellCount = 4;

	public bool isShow { get { return gameObject.activeInHierarchy; } }

	private List<int> _idList = new List<int>();

	/// <summary>
	/// Cleared by MakeCell when any built cell reports Clear; set back to true in Init just before
	/// the table reload that builds cells again.
	/// </summary>
	private bool resetPossibleFlag = true;

	public delegate void EndOfItemPopupViewAnimationDelegateMethod();
	public EndOfItemPopupViewAnimationDelegateMethod endOfItemPopupViewAnimationDelegate;
	

	void Start() {

	}

	void Update() {

	}

	public void IncentiveRewardListPopupShow() {
		// The thumbnail is assigned whenever the load callback fires, separately from the rest of
		// the setup.
		ResourceManager.Inst.LoadTexture(GameSetting.Inst.CrystalIncentiveImage, (image) => {
			popupThumbnailImage.image = image;
		});
		
		MakeData();
		itemTableView.countOfCellDelegate = CountOfCell;
		itemTableView.makeCellDelegate = MakeCell;
		Init();
		
		AnimationEffect.PopupShowAnimation(mainView, null);
	}

	private void Init() {
		resetPossibleFlag = true;

		gameObject.SetActive(true);
		
		// Starts at maxCellCount rows, so the layout keeps the same height for short lists; only
		// the scroll bar background depends on the entry count.
		int itemCellHeight = maxCellCount;
		if (_idList.Count <= maxCellCount)
		{
			tableViewScrollBarBackgroundImageView.gameObject.SetActive(false);
		}
		else
		{
			tableViewScrollBarBackgroundImageView.gameObject.SetActive(true);
		}

        int deltaHeight = 10;

        // Since itemCellHeight equals maxCellCount the subtracted term is zero: with the default
        // 720 the background becomes 730, and with four rows the table height is heightOfCell × 4
        // + 12.
        backgroundImageView.height = originalBackgroundHeight + deltaHeight - (maxCellCount - itemCellHeight) * itemTableView.heightOfCell;
		itemTableView.height = itemTableView.heightOfCell * itemCellHeight + 2f + deltaHeight;
		tableViewBackgroundImageView.height = itemTableView.height + deltaHeight;
		tableViewScrollBarBackgroundImageView.height = itemTableView.height - 28f + deltaHeight;
		// Each position below is derived from one set before it, so the table, then both buttons,
		// then the mask must be placed in this order.
		itemTableView.transform.localPosition =
			new Vector3(itemTableView.transform.localPosition.x, tableViewBackgroundImageView.transform.localPosition.y -
				tableViewBackgroundImageView.height + deltaHeight, itemTableView.transform.localPosition.z);
		cancelButton.transform.localPosition =
			new Vector3(cancelButton.transform.localPosition.x, itemTableView.transform.localPosition.y -
			cancelButton.height - 13f - deltaHeight / 2, cancelButton.transform.localPosition.z);
		purchaseButton.transform.localPosition =
			new Vector3(purchaseButton.transform.localPosition.x, itemTableView.transform.localPosition.y -
			cancelButton.height - 13f - deltaHeight / 2, purchaseButton.transform.localPosition.z);
		bottomMaskView.height = itemTableView.transform.localPosition.y + 6f - deltaHeight;
		// Comes after resetPossibleFlag is set to true, so the flag reflects only the cells built
		// by this reload.
		itemTableView.Reload(false, true);
	}

	private void MakeData() {
		_idList.Clear();
		foreach (var data in Datatable.Inst.dtCrystalIncentive) {
			_idList.Add(data.Key);
		}
    }

	private int CountOfCell(UITableView tableView) {
        return _idList.Count;
	}

	private GameObject MakeCell(UITableView tableView, int index) {
		GameObject cell = tableView.GetCellObjectInReusedPool("UITableViewItemPopupCell");
		if(cell == null) {
			cell = Instantiate(itemTableViewCellPrefab);
		}
		cell.GetComponent<UITableViewItemPopupCell>().SetIncentiveReward(_idList[index]);
		if(cell.GetComponent<UITableViewItemPopupCell>().getRewardState() == UITableViewItemPopupCell.IncentiveRewardState.Clear) {
			resetPossibleFlag = false;
		}
		return cell;
	}

	private void TouchResetButton(UIButton btn) {
		SSAlertView.ShowConfirmCancelAlertView(UIText.CRYSTALINCENTIVE_RESET_DESC, (alertView) => {
			// While any built cell was in the Clear state, the player is told to claim rewards and
			// no reset is requested.
			if (resetPossibleFlag) {
				SceneManager.Inst.ShowLoadingView(0.3f);
				LSHandler.Inst.doCrystalIncentiveReset(delegate (object callback)
				{
					SceneManager.Inst.HideLoadingView();
					// A null callback means the reset succeeded and closes the popup; otherwise
					// the callback is shown as a message string.
					if (callback == null)
					{
						Hide();
					}
					else
					{
						SSAlertView.ShowConfirmAlertView((string)callback);
					}
				});
			} else {
				SSAlertView.ShowConfirmAlertView(UIText.CRYSTALINCENTIVE_REQUEST_GETREWARD);
			}
		});
	}

	public void Hide() {
		// Calls made while an animation is playing are ignored.
		if(mainView.isAnimationPlaying) {
			return;
		}
		AnimationEffect.PopupHideAnimation(mainView, () => {
			if (endOfItemPopupViewAnimationDelegate != null) {
				endOfItemPopupViewAnimationDelegate();
			}
		});
	}

	private void TouchCancelButton(UIButton btn) {
		Hide();
	}

}
