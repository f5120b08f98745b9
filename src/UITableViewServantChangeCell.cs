/*
 * Renders one servant change row: the material (a specific servant, a star rarity, or the picked
 * servant), the item and currency costs, the reward servant, and whether the change button is
 * enabled. setData rebuilds a one- or two-entry cost list and lays it onto the thumbnail slots. It
 * enables the button only when a picked material is still owned and every cost is affordable.
 * Picking a material hands the row ID to the ReplaceServants scene, and tapping change passes the
 * ID to the delegate set by the owner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using static _Datatable;

public class UITableViewServantChangeCell : UITableViewCell {
	
	[SerializeField] private ServantThumbnail materialThumbnail;
	[SerializeField] private UIImageView servantImageView;
	[SerializeField] private UIImageView materialImageView;	// 원재료 이미지뷰
	[SerializeField] private UIImageView rarityImageVIew;
	[SerializeField] private UISlicedImageView conditionImageView;
	[SerializeField] private List<ItemThumbnail> itemThumbnailList;
	[SerializeField] private List<UIImageLabel> itemCountLabelList;
	[SerializeField] private List<UISlicedImageView> itemCountBoxList;
	[SerializeField] private ServantThumbnail rewardThumbnail;
	[SerializeField] private UIImageView rewardImageView;
	[SerializeField] private UILabel descLabel;
	[SerializeField] private UIButton servantChangeButton;		//서번트 변환 버튼
	[SerializeField] private UIImageView backgroundView;

	/// <summary>
	/// Label color for affordable costs; red marks a shortfall.
	/// </summary>
	private Color _brownColor = new Color(48/255f, 24/255f, 14/255f);

	private List<ServantChangeCondition> conditionList = new List<ServantChangeCondition>();

	private ServantChange _data;			// 셀 데이터
	private Action<int> _changeDelegate;	// 변환

    #region Cell Data

	public void setChangeButtonDelegate(Action<int> changeDelegate) {
		_changeDelegate = changeDelegate;
	}
    // gets set by UITableView
    public void setData(ServantChange data) {
		this._data = data;

		// 원재료
		materialThumbnail.setData(this._data.Material_Value);
		// Material_Value is either a servant id or, when not in dtServant, a star rarity, e.g. 4
		// that is not a servant id shows "star4". The placeholder image shows only in the rarity
		// case with nothing picked.
		materialImageView.gameObject.SetActive(!Datatable.Inst.dtServant.ContainsKey(this._data.Material_Value) && !LSUIHandler.Inst.dicSeletedServantChange.ContainsKey(this._data.ID));
		rarityImageVIew.gameObject.SetActive(!Datatable.Inst.dtServant.ContainsKey(this._data.Material_Value));
		if(!Datatable.Inst.dtServant.ContainsKey(this._data.Material_Value)) {
			rarityImageVIew.SetTk2dImage(LSUIHandler.Inst.StringBuilderAppendFormat("star{0}", this._data.Material_Value));
		}
		// The condition badge is hidden once a material is picked for this row.
		conditionImageView.gameObject.SetActive(!LSUIHandler.Inst.dicSeletedServantChange.ContainsKey(this._data.ID));
		
		if(LSUIHandler.Inst.dicSeletedServantChange.ContainsKey(this._data.ID)) {
			if(LSHandler.Inst.servants.ContainsKey(LSUIHandler.Inst.dicSeletedServantChange[this._data.ID])) {
				// The picked servant replaces the material thumbnail; if its uid is no longer
				// owned, the thumbnail from the table stays.
				materialThumbnail.setData(LSHandler.Inst.servants[LSUIHandler.Inst.dicSeletedServantChange[this._data.ID]].idServant);
			}

			servantImageView.alpha = 1f;
		} else {
			// Unpicked rows are dimmed to 0.7 alpha. The badge shows level max first, else fusion
			// max, else it is hidden.
			servantImageView.alpha = 0.7f;
			// 상태 이미지
			if(this._data.Condition_LevelMax == 1) {
				conditionImageView.SetTk2dImage("change_lvmax");
			} else if(this._data.Condition_fusionMax == 1){
				conditionImageView.SetTk2dImage("change_fusionmax");
			} else {
				conditionImageView.gameObject.SetActive(false);
			}

		}

		// background
		switch (this._data.IsHot) {
			// Only IsHot 1 gets the hot background; every other value uses the plain one.
			case 0:
				backgroundView.SetTk2dImage("list_servantchange");
				break;
			case 1:
				backgroundView.SetTk2dImage("list_servantchangehot");
				break;
			default:
				backgroundView.SetTk2dImage("list_servantchange");
				break;
		}
		
		// 원재료의 조건
		makeConditionList(this._data);
		setItemThumbnail();

		// 보상
		Int32 returnServantID = 0;
		// A non-numeric RWD_Value parses to 0. The reward placeholder image shows whenever the id
		// is not in dtServant.
		Int32.TryParse(_data.RWD_Value, out returnServantID);
		rewardThumbnail.setData(returnServantID);
		rewardImageView.gameObject.SetActive(!Datatable.Inst.dtServant.ContainsKey(returnServantID));
		descLabel.text = this._data.RwdDesc;
		
        // Checked last because it rebuilds conditionList from the same row.
        servantChangeButton.isDisabled = !checkServantChangeCondition();
    }
	
	void makeConditionList(ServantChange data) {
		
		// The item cost comes first when its id exists in dtItem. The price entry is always added,
		// so the list holds one or two entries.
		conditionList = new List<ServantChangeCondition>();

		ServantChangeCondition s = new ServantChangeCondition();
		
		// Item
		if(Datatable.Inst.dtItem.ContainsKey(data.MaterialItem_Id)) {
			s = new ServantChangeCondition();
			s.type = ServantChangeType.Item.ToString();
			s.id = data.MaterialItem_Id;
			s.value = data.MaterialItem_Value;
			conditionList.Add(s);
		}

		s = new ServantChangeCondition();
		s.type = data.Price_Type;
		s.value = data.Price_Value;
		conditionList.Add(s);
		
	}

	void setItemThumbnail() {
		// 조건에 알맞는 썸네일을 한 눈에 확인하는 코드
		for(int i = 0; i < itemThumbnailList.Count; i++) {
			// Slots past the cost count are hidden. The label and box lists are indexed by the
			// thumbnail count, so all three lists need the same length.
			itemThumbnailList[i].gameObject.SetActive(i < conditionList.Count);
			itemCountLabelList[i].gameObject.SetActive(i < conditionList.Count);
			itemCountBoxList[i].gameObject.SetActive(i < conditionList.Count);
			if(i < conditionList.Count) {
				switch (conditionList[i].type) {
					case "Item":
						itemThumbnailList[i].SetData(conditionList[i].id);
						// Item slots show owned/required, e.g. owning 3 of 5 gives "3/5" in red.
						// Gold and Crystal show only the required amount.
						itemCountLabelList[i].text = LSUIHandler.Inst.StringBuilderAppendFormat("{0}/{1}", LSHandler.Inst.GetItemCount(conditionList[i].id), conditionList[i].value);
						if(conditionList[i].value > LSHandler.Inst.GetItemCount(conditionList[i].id)) {
							itemCountLabelList[i].fontColor = Color.red;
						} else {
							itemCountLabelList[i].fontColor = _brownColor;
						}
						break;
					case "Gold":
						itemThumbnailList[i].SetGold();
						itemCountLabelList[i].text = conditionList[i].value.ToString();
						if(conditionList[i].value > LSHandler.Inst.user.iGold) {
							itemCountLabelList[i].fontColor = Color.red;
						} else {
							itemCountLabelList[i].fontColor = _brownColor;
						}
						break;
					case "Crystal":
						itemThumbnailList[i].SetCrystal();
						itemCountLabelList[i].text = conditionList[i].value.ToString();
						if(conditionList[i].value > LSHandler.Inst.user.iCrystal) {
							itemCountLabelList[i].fontColor = Color.red;
						} else {
							itemCountLabelList[i].fontColor = _brownColor;
						}
						break;
				}
			}
		}
	}

	/// <summary>
	/// Returns false when no material is picked, when the picked uid is not owned, or when any
	/// Item, Gold or Crystal cost exceeds what the user holds; other cost types never block.
	/// </summary>
	bool checkServantChangeCondition() {

		// 원격 서번트를 골랐나?
		if(LSUIHandler.Inst.dicSeletedServantChange.ContainsKey(_data.ID) == false) return false;
		// dictionary에서 원격을 가져왔을 떄 실제로 그 uid가 있나 확인
		if(LSHandler.Inst.servants.ContainsKey(LSUIHandler.Inst.dicSeletedServantChange[_data.ID]) == false) return false;
		
		// conditionList를 다시만든다.
		makeConditionList(_data);

		for(int i = 0; i < conditionList.Count; i++) {
			switch (conditionList[i].type) {
				case "Item":
					if(conditionList[i].value > LSHandler.Inst.GetItemCount(conditionList[i].id)) {
						return false;
					}
					break;
				case "Gold":
					if(conditionList[i].value > LSHandler.Inst.user.iGold) {
						return false;
					}
					break;
				case "Crystal":
					if(conditionList[i].value > LSHandler.Inst.user.iCrystal) {
						return false;
					}
					break;
			}
		}
		return true;
    }

    #endregion

    #region Touch Action

	private void TouchServantSelectButton (UIButton button) {
		LSUIHandler.Inst.dicSceneData.Remove("ReplaceServants");
		// The row ID is passed as a long under "ReplaceServants"; removing first keeps Add from
		// meeting an existing key.
		LSUIHandler.Inst.dicSceneData.Add("ReplaceServants", (long)this._data.ID);

		SceneManager.Inst.LoadSceneAsync(SceneManager.SceneType.ReplaceServants.ToString());
	}

	private void TouchServantChangeButton (UIButton button) {
		if(_changeDelegate != null) _changeDelegate(this._data.ID);
    }
    #endregion

	/// <summary>
	/// One cost entry: type is matched against "Item", "Gold" and "Crystal", and id is used only
	/// for Item.
	/// </summary>
	private class ServantChangeCondition {
		public string type;
		public int id;
		public int value;
	}

}
