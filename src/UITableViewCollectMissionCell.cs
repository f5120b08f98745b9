/*
 * Renders one collect-mission row and handles its reward button and reward thumbnail taps. setData
 * caches the mission and builds a map from servant type to the best owned, or book-recorded,
 * servant. That map drives the thumbnails, clear marks, level labels and bAllClear. setData also
 * restarts the repeating reward-effect and remaining-time invokes. The tap handlers and
 * UpdateRemainTime read _data, bAllClear and the delegates saved by the latest setData, so setData
 * must run first.
 */
using UnityEngine;
using System.Collections.Generic;

public class UITableViewCollectMissionCell : UITableViewCell
{
	/// <summary>
	/// Invoked with the button's marker once a successful claim's scale animation finishes.
	/// </summary>
	public delegate void TouchButtonDelegateMethod(int buttonIndex);
	/// <summary>
	/// Receives the item id of an Item or ItemFeed reward when its thumbnail is tapped.
	/// </summary>
	public delegate void TouchItemRewardThumbnailDelegateMethod(int idItem);

	[SerializeField] private UILabel TitleLabel;
	[SerializeField] private List<ServantThumbnail> servantThumbnailList;
	[SerializeField] private List<UILabel> servantLevelLabels;
	[SerializeField] private List<UIImageView> ClearImageViewList;
	[SerializeField] private UIImageView RewardParticleImageVIew;
	[SerializeField] private UIImageView RewardImage;
	[SerializeField] private UIImageLabel CountLabel;
	[SerializeField] private UIImageView GetImageView;
	[SerializeField] private UIButton GetRewardButton;
	[SerializeField] private UIImageView InactiveImageView;
	[SerializeField] private UILabel ActiveConditionLabel;
	[SerializeField] private GameObject remainTimeObject;
	[SerializeField] private UILabel remainTimeLabel;

	/// <summary>
	/// The placeholder sprite and empty count that initRewardThumbnail restores.
	/// </summary>
	private string baseRewardImageName = "reward_empty";
	private string baseRewardCount = string.Empty;

	// 보상 아이템 정보에 대한 데이터.
	private CollectMissionData _data = null;

	/// <summary>
	/// Recomputed by each setData; it picks the button look and whether a tap claims the reward or
	/// shows a hint.
	/// </summary>
	private bool bAllClear = true;
	
	private TouchButtonDelegateMethod touchButtonDelegate;
	private TouchItemRewardThumbnailDelegateMethod touchItemRewardThumbnailDelegate;

	/// <summary>
	/// Cycles 1, 2, 1, … to alternate the effect sprite.
	/// </summary>
	private int EffectIndex = 0;
	

	public void setData(CollectMissionData data, TouchButtonDelegateMethod touchDelegate = null, TouchItemRewardThumbnailDelegateMethod touchItemRewardThumbnailDelegate = null)
	{
		// set local Data.
		this._data = data;

		TitleLabel.text = data.collectMission.MissionTitle;
		InactiveImageView.gameObject.SetActive(data.collectMissionState == CollectMissionState.INACTIVE);

		if(data.collectMissionState == CollectMissionState.INACTIVE)
		{
			// Types and values are parallel comma lists, paired by index; a missing value throws
			// IndexOutOfRangeException, and a non-numeric one throws in int.Parse.
			string[] types = data.collectMission.ActiveCond_Type.ToLower().Split(',');
			string[] values = data.collectMission.ActiveCond_Value.ToLower().Split(',');
			ActiveConditionLabel.text = string.Empty;

			for(int i = 0; i < types.Length; i++)
			{
				switch(types[i].Trim().ToLower())
				{
				case "lv":
					// Each piece is placed at {0} and the accumulated text at {1}, so later
					// conditions come out first. For example, types "lv,spot" render the spot
					// name, then ", Lv N ".
					ActiveConditionLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("Lv {0}{1}", int.Parse(values[i]), ActiveConditionLabel.text);
					break;
				case "spot":
					if(Datatable.Inst.dtSpot.ContainsKey(int.Parse(values[i])))
					{
						ActiveConditionLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0}{1}", Datatable.Inst.dtSpot[int.Parse(values[i])].Name, ActiveConditionLabel.text);
					}
					break;
				case "lesson":
					if(Datatable.Inst.dtLessonSubList.ContainsKey(int.Parse(values[i])))
					{
						ActiveConditionLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0}{1}", Datatable.Inst.dtLessonSubList[int.Parse(values[i])].SubName, ActiveConditionLabel.text);
					}

					break;
				}
				
				if(i + 1 < types.Length)
				{
					// The separator is prefixed whenever more types follow, even after an unknown
					// type that added no text.
					ActiveConditionLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat(", {0} ", ActiveConditionLabel.text);
				}
				
			}
			// The joined conditions are wrapped in the localized activation-condition template.
			ActiveConditionLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.COLLECT_MISSION_ACTIVE_CONDITION_MESSAGE), ActiveConditionLabel.text);
		}

		// Maps each mission servant type to one owned servant, keeping the highest level; ties go
		// to the one enumerated later.
		Dictionary<int, LSHandler.Servant> clearServantDic = new Dictionary<int, LSHandler.Servant>();
		
		foreach(long key in LSHandler.Inst.servants.Keys)
		{
			int uidServant = (int)key;
			
			// 모으기 대상.... 또는 당첨 리스트 데이터를 찾음.
			if(data.collectMission.ServantIDList().FindIndex( obj => 
			                                                 {
				return obj == Datatable.Inst.dtServant[LSHandler.Inst.servants[uidServant].idServant].typeID;
			}
			                                                 ) >= 0)
			{
				if(!clearServantDic.ContainsKey(Datatable.Inst.dtServant[LSHandler.Inst.servants[uidServant].idServant].typeID))
				{
					clearServantDic[Datatable.Inst.dtServant[LSHandler.Inst.servants[uidServant].idServant].typeID] = LSHandler.Inst.servants[uidServant];
				}
				else
				{
					if(clearServantDic[Datatable.Inst.dtServant[LSHandler.Inst.servants[uidServant].idServant].typeID].iLV <= LSHandler.Inst.servants[uidServant].iLV)
					{
						clearServantDic[Datatable.Inst.dtServant[LSHandler.Inst.servants[uidServant].idServant].typeID] = LSHandler.Inst.servants[uidServant];
					}
				}
			}
		}
		

		// 콜렉트 미션 데이터 포함.
		List<int> idList = data.collectMission.ServantIDList();
		for(int i = 0; i < idList.Count; i++)
		{
			int idServant = idList[i];

			// When the user's book records max level for this id, a placeholder at the required
			// level replaces the owned entry, so the requirement counts as met. dicMaxLevel must
			// contain the id or the lookup throws.
			if(LSHandler.Inst.user.CheckServantMaxLvBook(idServant) == true)
			{
				LSHandler.Servant tempServant = new LSHandler.Servant();
				tempServant.idServant = idServant;
				tempServant.iLV = (int)data.dicMaxLevel[idServant];
				clearServantDic[tempServant.servantTypeID] = tempServant;
			}

		}
		
		// 서번트 외형부터 초기화.
		for(int i = 0; i < servantThumbnailList.Count; i++)
		{
			if(i < data.collectMission.ServantIDList().Count
			   && data.collectMissionState != CollectMissionState.INACTIVE)
			{
				// The third argument is true only when the type has no entry in the map and the
				// mission is not CLEAR; spare slots and inactive missions get id 0.
				servantThumbnailList[i].setData(data.collectMission.ServantIDList()[i], false, !((clearServantDic.ContainsKey(data.collectMission.ServantIDList()[i]))
				                                || (data.collectMissionState == CollectMissionState.CLEAR)));
			}
			else
			{
				servantThumbnailList[i].setData(0, false, false);
			}
		}

		// 서번트 레벨 체크에 따라 보상 지급유무 체크.
		for(int i = 0; i < ClearImageViewList.Count; i++)
		{
			// When the mission is CLEAR, every listed servant that exists in the servant table is
			// marked; otherwise a mark appears only when the best level reaches the required
			// level.
			if(i < data.collectMission.ServantIDList().Count
			   && Datatable.Inst.dtServant.ContainsKey(data.collectMission.ServantIDList()[i])
			   && data.collectMissionState == CollectMissionState.CLEAR)
			{
				ClearImageViewList[i].gameObject.SetActive(true);
			}
			else if(i < data.collectMission.ServantIDList().Count
			        && clearServantDic.ContainsKey(data.collectMission.ServantIDList()[i])
			        && data.dicMaxLevel.ContainsKey(data.collectMission.ServantIDList()[i])
			        && data.collectMissionState != CollectMissionState.INACTIVE)
			{
				ClearImageViewList[i].gameObject.SetActive(clearServantDic[data.collectMission.ServantIDList()[i]].iLV >= data.dicMaxLevel[data.collectMission.ServantIDList()[i]]);
			}
			else
			{
				ClearImageViewList[i].gameObject.SetActive(false);
			}
		}

		// 현재 및 참조 레벨을 작성함.
		for(int i = 0; i < servantLevelLabels.Count; i++)
		{
			if(i < data.collectMission.ServantIDList().Count
			   && Datatable.Inst.dtServant.ContainsKey(data.collectMission.ServantIDList()[i])
			   && data.dicMaxLevel.ContainsKey(data.collectMission.ServantIDList()[i])
			   && data.collectMissionState == CollectMissionState.CLEAR)
			{
				servantLevelLabels[i].text = LSUIHandler.Inst.StringBuilderAppendFormat("{0}/{1}", data.dicMaxLevel[data.collectMission.ServantIDList()[i]], data.dicMaxLevel[data.collectMission.ServantIDList()[i]]);
			}
			else if(i < data.collectMission.ServantIDList().Count
			        && clearServantDic.ContainsKey(data.collectMission.ServantIDList()[i])
			        && data.dicMaxLevel.ContainsKey(data.collectMission.ServantIDList()[i])
			        && data.collectMissionState != CollectMissionState.INACTIVE)
			{
				// Below the requirement, the current level is wrapped in a red color tag, e.g.
				// level 7 of 10 shows a red 7 followed by /10; a cleared mission shows
				// required/required.
				if(clearServantDic[data.collectMission.ServantIDList()[i]].iLV < data.dicMaxLevel[data.collectMission.ServantIDList()[i]])
				{
					servantLevelLabels[i].text = LSUIHandler.Inst.StringBuilderAppendFormat("<color=#ff0000ff>{0}</color>/{1}", clearServantDic[data.collectMission.ServantIDList()[i]].iLV, data.dicMaxLevel[data.collectMission.ServantIDList()[i]]);
				}
				else
				{
					servantLevelLabels[i].text = LSUIHandler.Inst.StringBuilderAppendFormat("{0}/{1}", clearServantDic[data.collectMission.ServantIDList()[i]].iLV, data.dicMaxLevel[data.collectMission.ServantIDList()[i]]);
				}
			}
			else
			{
				servantLevelLabels[i].text = string.Empty;
			}
		}

		
		// 셋팅된 서번트 중에서만 최종 보상 체크.
		bAllClear = true;
		// Ids missing from the servant table are skipped, so an empty or fully unknown list leaves
		// bAllClear true. Every known id must also be in dicMaxLevel.
		for(int i = 0; i < data.collectMission.ServantIDList().Count; i++)
		{
			if(Datatable.Inst.dtServant.ContainsKey(data.collectMission.ServantIDList()[i]))
			{
				if(!clearServantDic.ContainsKey(data.collectMission.ServantIDList()[i]))
				{
					bAllClear = false;
					break;
				}

				if(clearServantDic[data.collectMission.ServantIDList()[i]].iLV < data.dicMaxLevel[data.collectMission.ServantIDList()[i]])
				{
					bAllClear = false;
					break;
				}
			}
		}
		
		RewardParticleImageVIew.gameObject.SetActive(bAllClear == true && data.collectMissionState == CollectMissionState.ACTIVE);
		
		// Cancelled before restarting so a reused cell never stacks two repeating effects.
		if(IsInvoking("ShowRewardEffect") == true)
		{
			CancelInvoke("ShowRewardEffect");
		}
		
		if(bAllClear == true && data.collectMissionState == CollectMissionState.ACTIVE)
		{
			InvokeRepeating("ShowRewardEffect", 0.0f, 1.0f);
		}

		// 클리어 보상 데이터를 설정합니다.
		setClearReward(ref data);
		
		GetImageView.gameObject.SetActive(data.collectMissionState == CollectMissionState.CLEAR);
		GetRewardButton.gameObject.SetActive(data.collectMissionState == CollectMissionState.ACTIVE);
		if(bAllClear == true)
		{
			GetRewardButton.SetSpriteName(UIControl.UIControlState.Normal, "button_red");
			// Both titles fall back to literal English when the UI text key is absent.
			GetRewardButton.SetTitle(UIControl.UIControlState.Normal, Datatable.Inst.dtUIText.ContainsKey(5702) ? Datatable.Inst.dtUIText[5702].Text : "Get Reward");
		}
		else
		{
			GetRewardButton.SetSpriteName(UIControl.UIControlState.Normal, "button_brown");
			GetRewardButton.SetTitle(UIControl.UIControlState.Normal, Datatable.Inst.dtUIText.ContainsKey(5703) ? Datatable.Inst.dtUIText[5703].Text : "Show\nCondition");
		}

		// 남은 시간 셋팅.
		CancelInvoke("UpdateRemainTime");
		// The per-second timer runs only for event missions; the preceding CancelInvoke stops a
		// timer left from an earlier setData.
		if (data.collectMissionEvent != null)
		{
			remainTimeObject.SetActive(true);
			InvokeRepeating("UpdateRemainTime", 0, 1);
		}
		else
		{
			remainTimeObject.SetActive(false);
		}

		// Stored last; the touch handlers read these.
		this.touchButtonDelegate = touchDelegate;
		this.touchItemRewardThumbnailDelegate = touchItemRewardThumbnailDelegate;
	}
	
	private void ShowRewardEffect()
	{
		// 0 becomes 1, 1 becomes 2 and 2 becomes 1, and {0:000} turns them into get_001 and
		// get_002.
		EffectIndex = EffectIndex % 2 + 1;
		
		RewardParticleImageVIew.SetTk2dImage(LSUIHandler.Inst.StringBuilderAppendFormat("get_{0:000}", EffectIndex));
		// Fades in over 0.4 s, then out over 0.4 s, finishing inside the 1-second repeat interval.
		RewardParticleImageVIew.ChangeAlphaAnimation(0.4f, 1.0f, UIView.AnimationCurveOption.Linear, delegate(){
			RewardParticleImageVIew.ChangeAlphaAnimation(0.4f, 0f, UIView.AnimationCurveOption.Linear, delegate(){});
		});
	}

	// 클리어 보상 정보를 셋팅합니다.
	private void setClearReward(ref CollectMissionData data) 
	{
		// Item types read "id,count" and load the item image. Servant types use the id to look up
		// the servant thumbnail. Other types show the whole value as the count and look up the
		// type string in the reward-type table. A null texture resets to the placeholder.
		switch(data.collectMission.ClearRwd_Type) 
		{
		case "Item":
		case "ItemFeed":
			var tempString = data.collectMission.ClearRwd_Value.Split(',');
			// With no count part, CountLabel keeps its previous text.
			if(tempString.Length >= 2)
			{
				CountLabel.text = tempString[1];
			}
			ResourceManager.Inst.LoadTexture(DatatableManager.GetItemImageName(int.Parse(tempString[0])), delegate(Texture obj) {
                // 설정된 thumbnailPath에 있는 이미지를 출력한다.
                if (obj == null)
                {
                    initRewardThumbnail();
                }
                else
                {
                    RewardImage.image = obj;
                }
            });
			break;
		case "Servant":
		case "ServantFeed":
			var tempString2 = data.collectMission.ClearRwd_Value.Split(',');
			if(tempString2.Length >= 2)
			{
				CountLabel.text = tempString2[1];
			}
			ResourceManager.Inst.LoadTexture(Datatable.Inst.dtServant[int.Parse(tempString2[0])].ThumbImage, delegate(Texture obj) {
                // 설정된 thumbnailPath에 있는 이미지를 출력한다.
                if (obj == null)
                {
                    initRewardThumbnail();
                }
                else
                {
					RewardImage.image = obj;
                }
            });
			break;
		default:
			CountLabel.text = data.collectMission.ClearRwd_Value;

			// 이미지 로딩.
            ResourceManager.Inst.LoadTexture(Datatable.Inst.dtRewardType[data.collectMission.ClearRwd_Type].ThumbImage, delegate(Texture obj) {
                // 설정된 thumbnailPath에 있는 이미지를 출력한다.
                if (obj == null)
                {
                    initRewardThumbnail();
                }
                else
                {
                    RewardImage.image = obj;
                }
            });
			break;
		}
		
		int tempCount = 0;
		
		// set Hidden... 
		// 인큐 개수가 0 이면 Hidden.	
		if(int.TryParse(CountLabel.text, out tempCount) == true)
		{
			if(tempCount <= 0)
            {
				initRewardThumbnail();
			}
			
			
		}
		else
			CountLabel.text = baseRewardCount;
	}

	private void initRewardThumbnail() 
	{
		RewardImage.SetTk2dImage(baseRewardImageName);
		CountLabel.text = baseRewardCount;
	}

	private void TouchGetRewardButton(UIButton button)
	{
		// With all requirements met, the claim goes to the server; a null callback result is
		// success, and anything else is shown as an error string.
		if(bAllClear == true)
		{
			SceneManager.Inst.ShowLoadingView(0.3f);
            // 콜렉션 미션 보상 받기.......
			LSHandler.Inst.doCollectClear(_data.collectMission.ID, delegate(object obj)
			{
				SceneManager.Inst.HideLoadingView();
				if(obj == null)
				{
					LSUIHandler.Inst.rewards.Clear();
					// The UI reward list becomes a fresh copy of LSHandler's list.
					LSUIHandler.Inst.rewards = new System.Collections.Generic.List<LSHandler.Reward>(LSHandler.Inst.rewards);
					SoundManager.Inst.PlayEffect(SoundEffect.N_MISSION_COMPLETE);
					
					// 엔딩.
					for(int i = 0; i < Mathf.Min(servantThumbnailList.Count, _data.collectMission.ServantIDList().Count); i++)
					{
						if(Datatable.Inst.dtServant.ContainsKey(_data.collectMission.ServantIDList()[i]))
						{
							servantThumbnailList[i].ShowEffect(i * 0.3f);							
						}
					}
					
					GetImageView.gameObject.SetActive(true);					
					// Grows to 2.5 over 0.3 s, shrinks back to 1 over 0.3 s, then calls the
					// delegate.
					GetImageView.ChangeScaleAnimation(0.3f, 2.5f, 2.5f, UIView.AnimationCurveOption.Linear, delegate() {
						
						GetImageView.ChangeScaleAnimation(0.3f, 1.0f, 1.0f, UIView.AnimationCurveOption.Linear, delegate() {
							
							if(touchButtonDelegate != null)
							{
								touchButtonDelegate(button.marker);
							}
							
						});
						
					});					
					
				}
				else
					SSAlertView.ShowConfirmAlertView((string)obj);
				
			});
		}
		else
		{
			// The default hint uses text 5707; a listed known servant whose level label is empty
			// switches it to text 5706.
			string messageText = Datatable.Inst.dtUIText[5707].Text;
			
			for(int i = 0; i < _data.collectMission.ServantIDList().Count; i++)
			{
				if(Datatable.Inst.dtServant.ContainsKey(_data.collectMission.ServantIDList()[i])
				   && servantLevelLabels[i].text.Length <= 0)
				{
					messageText = Datatable.Inst.dtUIText[5706].Text;
					break;
				}
			}
			SSAlertView.ShowConfirmAlertView(messageText);
		}
	}
	
	private void TouchRewardThumbnail(UITapGestureRecognizer tapGestureRecognizer)
	{
		// check delegate.
		if(touchItemRewardThumbnailDelegate == null
		   || _data == null)
			return;
		
		// Only Item and ItemFeed rewards are forwarded, using the id before the first comma.
		if(_data.collectMission.ClearRwd_Type =="Item" || _data.collectMission.ClearRwd_Type =="ItemFeed")
		{
			int idItem = int.Parse(_data.collectMission.ClearRwd_Value.Split(',')[0]);
			touchItemRewardThumbnailDelegate(idItem);
		}
	}

	// 남은 시간 업데이트.
	void UpdateRemainTime()
	{
        if (_data.collectMissionEvent == null)
        {
            return;
        }

		// 남은 시간 체크 시작.
		long remainByte = _data.collectMissionEvent.endTime - LSHandler.Inst.serverOffsetTime;
		System.TimeSpan t = System.TimeSpan.FromMilliseconds(remainByte > 0 ? remainByte : 0);

		// 남은시간 문자열.
		if(t.Days >= 1)
		{
			remainTimeLabel.text = string.Format(DatatableManager.GetUIText(UIText.COLLECT_MISSION_REMAINTIME_DAYS)
		                                               , t.Days, t.Hours);
		}
		else
		{
			remainTimeLabel.text = string.Format(DatatableManager.GetUIText(UIText.COLLECT_MISSION_REMAINTIME_TIMES)
		                                               , t.Hours, t.Minutes);
		}
	}

}
