/*
 * Shows one level-up package row and claims its reward. setData sets the name, the thumbnail, a
 * level progress label and a reward-taken marker. The claim button is disabled while the user's
 * level is below the required level or the reward is taken, and hidden in preview mode or once
 * claimed. TouchGetButton requests the reward and, on a null result, calls setData again with
 * preview off, so the row redraws from the updated reward list.
 */
using UnityEngine;
using LitJson;
using System;

public class UITableViewLevelPackageCell : UITableViewCell {

	[SerializeField]
	private UILabel itemNameLabel;

	[SerializeField]
	private UILabel descLabel;

	[SerializeField]
	private UILabel LevelLimmitLabel;

	[SerializeField]
	UIImageView _thumbnail;

	[SerializeField]
	UnityEngine.GameObject getImage;

	[SerializeField]
	UIButton GetButton;

	public delegate void ReloadDelegateMethod();
	public ReloadDelegateMethod reloadDelegate = null;

	private int iBonus = 0;
	
	private _Datatable.LevelupPack levelupPack = null;
	
	public void setData(_Datatable.LevelupPack leveleUpPack_, bool isPreView)
	{

		levelupPack = leveleUpPack_;

		itemNameLabel.text = leveleUpPack_.Name;
//Thumbnail 로드
		ResourceManager.Inst.LoadTexture(leveleUpPack_.GoodsThumb, (texture) => {
			_thumbnail.image = texture;
		});

		bool isGotReward = false;
		// The package counts as claimed when any entry in the reward list carries its ID.
		foreach (LSHandler.LevelupPackReward levelupPackReward in LSHandler.Inst.levelupPackRewards.Values) {
			if (levelupPackReward.idLevelupPack == leveleUpPack_.ID) {
				isGotReward = true;
				break;
			}
		}
		
//레벨업패키지 수령 가능여부
		GetButton.isDisabled = (LSHandler.Inst.user.iLV < leveleUpPack_.User_Lv) || isGotReward;

		getImage.gameObject.SetActive(isGotReward);

		if(LSHandler.Inst.user.iLV < leveleUpPack_.User_Lv)
		{
			// e.g. level 12 with 20 required shows "12 / 20" with the 12 in red.
			LevelLimmitLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("<color=#ff3d38ff>{0}</color> / {1}", new System.Object[]
			{
				LSHandler.Inst.user.iLV,
				leveleUpPack_.User_Lv,
			});
		}
		else
		{
			LevelLimmitLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0} / {1}", new System.Object[]
			{
				LSHandler.Inst.user.iLV,
				leveleUpPack_.User_Lv,
			});
		}

		GetButton.gameObject.SetActive(!isPreView && !isGotReward);
		descLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.SHOP_PACKAGE_LEVEL_LIMMIT), new System.Object[]
		 {
			leveleUpPack_.User_Lv,
		});
	}

	private void TouchGetButton(UIButton button)
	{
		LSHandler.Inst.doLevelUpPackReward(levelupPack.ID, achievementResult => {
			if (achievementResult != null) {
				// Any non-null result is an error, shown with "error" appended; the row is not
				// redrawn.
				SSAlertView.ShowConfirmAlertView( achievementResult + "error" );
			} else {
			
				setData(levelupPack, false);
			}
		});

	}

}
