/*
 * Shows one album entry, chosen by the int stored under the scene-data key "AlbumDetail".
 * CustomInit builds servantTypeList, which holds the awakening stages of that entry's type sorted
 * by ArousalID. It then unlocks bookmark buttons up to the last stage in the user's book, loads
 * card textures and fills the info panels. Swipes and bookmark taps slide PageList pages and
 * InformationView between x 0 and -640, and pass the selected bookmark's marker to
 * SetServantBattleImage and SetAlbumDetailInformation as a stage index. Every handler except
 * CustomInit reads the key directly, so it must stay present until TouchBackButton removes it.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;

public class AlbumDetailLogic : LSSceneLogic 
{
	#region
	[SerializeField]
	UIView mainView;
	[SerializeField]
	List<UIView> PageList;
	[SerializeField]
	List<UIImageView> ServantCardImageList;
	[SerializeField]
	UIImageView ServantBattleImage;
	[SerializeField]
	UIView InformationView;
	[SerializeField]
	AlbumDetailDetailInfo albumDetailInfo;
	[SerializeField]
	ServantDetailCharacterInfo servantCharacterInfo;
	[SerializeField]
	AlbumDetailSkillInfo servantSkillInfo;
	[SerializeField]
	ServantDetailIllustraterInfo illustraterInfo;
	[SerializeField]
	ServantDetailVoiceInfo servantVoiceInfo;
	[SerializeField]
	List<UIButton> bookmarkButtonList;
	[SerializeField]
	UIButton voiceButton;
	/// <summary>
	/// Stages for the current type, in ascending ArousalID order. A bookmark's marker, a card page
	/// and a stage index all refer to the same position here. The list stays empty when CustomInit
	/// returns early.
	/// </summary>
	List<_Datatable.ServantArousal> servantTypeList = new List<_Datatable.ServantArousal>();
	// 서번트 보이스 자막 콘트롤
	[SerializeField]
	UIView subTitleView;
	[SerializeField]
	UILabel subTitleLabel;
	/// <summary>
	/// The first tap on the voice button plays the Get voice, and later taps play a random one.
	/// </summary>
	bool isFirstVoice = true;
	/// <summary>
	/// The subtitle panel starts this far above its spot and slides down into place.
	/// </summary>
	float moveIntervalY = 50f;
	#endregion
	
	protected override void SceneInit() 
	{
		base.SceneInit ();
		
		SceneManager.Inst.SetDefaultBackbuttonDelegate ();
		
		CustomInit ();
		
		// CustomInit runs first, then the view is made invisible so that ShowAnimation can fade it
		// in from 0.
		mainView.alpha = 0f;
	}
	
	protected override void ShowAnimation (Action endOfShowAnimation, Action endedShowAnimationEvent) 
	{
		mainView.ChangeAlphaAnimation(0.3f, 1f, UIView.AnimationCurveOption.EaseOut, delegate() {
			endOfShowAnimation();
		});
	}
	
	protected override void HideAnimationAfterLodeNewScene (Action endOfHideAnimation) 
	{
		// Fades out over 0.3 s, then hides the view and the subtitle before handing control back
		// through the callback.
		mainView.ChangeAlphaAnimation(0.3f, 0f, UIView.AnimationCurveOption.EaseOut, delegate() {
			mainView.gameObject.SetActive(false);
			// 자막 비활성화
			subTitleView.gameObject.SetActive(false);
			
			endOfHideAnimation();
		});
	}
	
	/// <summary>
	/// Exits early if the key is missing or names no entry in dtServantType, leaving the inspector
	/// defaults untouched.
	/// </summary>
	void CustomInit()
	{
		// 해금 안 된 버튼들 비활서오하
		if (!LSUIHandler.Inst.dicSceneData.ContainsKey("AlbumDetail")) 
		{
			return;
		}
		
		if (!Datatable.Inst.dtServantType.ContainsKey((int)LSUIHandler.Inst.dicSceneData["AlbumDetail"])) 
		{
			return;
		}
		
		
		servantTypeList = new List<_Datatable.ServantArousal>(Datatable.Inst.dtServantArousal.Values);
		servantTypeList = servantTypeList.FindAll(delegate(_Datatable.ServantArousal obj)
		{
			return obj.TypeID == Datatable.Inst.dtServantType[(int)LSUIHandler.Inst.dicSceneData["AlbumDetail"]].TypeID && 
				obj.Type == Datatable.Inst.dtServantType[(int)LSUIHandler.Inst.dicSceneData["AlbumDetail"]].Type;
		});
		
		// Sorts ascending, so index 0 is the base stage and higher indices are later stages.
		servantTypeList.Sort(delegate(_Datatable.ServantArousal x, _Datatable.ServantArousal y) 
		{
			if (x.ArousalID > y.ArousalID)
			{
				return 1;
			}
			else if (x.ArousalID < y.ArousalID)
			{
				return -1;
			}
			
			return 0;
		});
		
		// The index of the last stage the user has recorded, or -1 if none. Everything up to this
		// index is unlocked, even stages that are not recorded themselves.
		int lastBookMark = servantTypeList.FindLastIndex(delegate(_Datatable.ServantArousal oneServantType) 
		{
			return LSHandler.Inst.user.CheckServantBook(oneServantType.ID);
		});
		
		
		for (int i = 0; i < bookmarkButtonList.Count; ++i)
		{
			// For types of 2 or higher, only the first bookmark stays visible.
			if (Datatable.Inst.dtServantType[(int)LSUIHandler.Inst.dicSceneData["AlbumDetail"]].Type >= 2 && i > 0 )
			{
				bookmarkButtonList[i].gameObject.SetActive(false);
			}
			else if (i < servantTypeList.Count)
			{
				// With lastBookMark = 1, buttons 0 and 1 are enabled and button 2 is disabled.
				// With -1, every button is disabled.
				bookmarkButtonList[i].isDisabled = !(i <= lastBookMark);
				
				// Starts with the first stage selected, but only when it is unlocked.
				if (!bookmarkButtonList[0].isDisabled && i == 0)
				{
					bookmarkButtonList[0].isSelected = true;
				}
			}
			else
			{
				// Buttons past the end of the stage list have no stage to show.
				bookmarkButtonList[i].isDisabled = true;
			}
			
			bookmarkButtonList[i].Redraw();
		}
		
		// 보이스 없는 애들은 버튼 안나옴.
		voiceButton.gameObject.SetActive(DatatableManager.GetIsServantVoiceByID((int)LSUIHandler.Inst.dicSceneData["AlbumDetail"], VoiceType.Get));

		
		// Each card image's marker picks its stage. A texture is requested only where the bookmark
		// at the same position is enabled, so locked cards keep their default image.
		for (int i = 0; i < ServantCardImageList.Count && i < bookmarkButtonList.Count; ++i)
		{
			if (ServantCardImageList[i].marker < servantTypeList.Count &&
				!bookmarkButtonList[i].isDisabled)
			{
				ResourceManager.Inst.LoadTexture(servantTypeList[ServantCardImageList[i].marker].CardImage, delegate(Texture obj) 
				{
					ServantCardImageList[ServantCardImageList[i].marker].image = obj;
				});
			}
		}
		
		// The base stage is shown first, matching the bookmark selected above.
		SetServantBattleImage(0);
		SetAlbumDetailInformation(0);
		
		servantCharacterInfo.setData((int)LSUIHandler.Inst.dicSceneData["AlbumDetail"]);
		servantSkillInfo.setData((int)LSUIHandler.Inst.dicSceneData["AlbumDetail"]);
		illustraterInfo.setData((int)LSUIHandler.Inst.dicSceneData["AlbumDetail"]);
		servantVoiceInfo.setData((int)LSUIHandler.Inst.dicSceneData["AlbumDetail"]);
		
		// With no voice actor, the voice panel is hidden and the illustrator panel moves up to y
		// 262 to fill its place. Otherwise it sits at y 296.
		if (DatatableManager.GetServantVoiceActorByID((int)LSUIHandler.Inst.dicSceneData["AlbumDetail"]) == string.Empty)
		{
			
			illustraterInfo.transform.localPosition = new Vector3(illustraterInfo.transform.localPosition.x, 262f, illustraterInfo.transform.localPosition.z);
			servantVoiceInfo.gameObject.SetActive(false);
		}
		else
		{
			illustraterInfo.transform.localPosition = new Vector3(illustraterInfo.transform.localPosition.x, 296f, illustraterInfo.transform.localPosition.z);
			servantVoiceInfo.gameObject.SetActive(true);
		}
		
	}
	
	void TouchBackButton()
	{
		// The key is removed before leaving, so the next visit has to store it again.
		LSUIHandler.Inst.dicSceneData.Remove("AlbumDetail");
		SceneManager.Inst.BackSceneAsync(1, true);
	}
	
	void TouchMoreButton(UIButton button) 
	{
		// x below 0 means the panel is slid off to the left, so it is brought back to 0. Otherwise
		// it is pushed out to -640.
		if (InformationView.transform.localPosition.x < 0f) //현재 가운데
		{
			InformationView.ChangePositionAnimation(0.3f, 0f, InformationView.transform.localPosition.y, UIView.AnimationCurveOption.EaseOut);
		}
		else 
		{
			InformationView.ChangePositionAnimation(0.3f, -640f, InformationView.transform.localPosition.y, UIView.AnimationCurveOption.EaseOut);
		}
	}
	
	void TouchVoiceButton(UIButton button)
	{
		// Stops any voice still playing so that two voices never overlap.
		VoiceManager.Inst.StopAllVoice();

		if (!subTitleView.gameObject.activeSelf)
		{
			subTitleView.gameObject.SetActive(true);
			// If the panel last rested at y 136, it reappears at y 186 and slides to (10, 136)
			// over 0.25 s.
			subTitleView.transform.localPosition = 
				new Vector3(subTitleView.transform.localPosition.x, subTitleView.transform.localPosition.y + moveIntervalY,
				            subTitleView.transform.localPosition.z);
			subTitleView.ChangePositionAnimation(0.25f, 10f, 136f, UIView.AnimationCurveOption.Linear);
		}
		
		if (isFirstVoice)
		{
			// The label shows the caption of whichever clip was just started.
			subTitleLabel.text = VoiceManager.Inst.PlayVoiceByID((int)LSUIHandler.Inst.dicSceneData["AlbumDetail"], VoiceType.Get).Caption;
			isFirstVoice = false;
		}
		else
		{
			subTitleLabel.text = VoiceManager.Inst.PlayRandomVoice((int)LSUIHandler.Inst.dicSceneData["AlbumDetail"]).Caption;	
		}
	}
	
	void TouchCloseSubtitle()
	{
		subTitleView.gameObject.SetActive(false);
	}
	
	void SwipeLeft(UISwipeGestureRecognizer swipeGestureRecognizer)
	{
		// An open information panel is closed first. Only a swipe made while it is closed turns
		// the page.
		if (InformationView.transform.localPosition.x >= 0f) 
		{
			InformationView.ChangePositionAnimation(0.3f, -640f, InformationView.transform.localPosition.y, UIView.AnimationCurveOption.EaseOut);
		}
		else 
		{
			// The visible page is the first one still at x ≥ 0. Sliding it to -640 shows page i+1.
			// For example, with pages 0 and 1 at -640 and page 2 at 0, the swipe slides page 2 out
			// and selects marker 3.
			for (int i = 0; i < PageList.Count - 1; ++i) 
			{
				// The swipe stops when a bookmark for page i+1, found at a list position above 0,
				// is hidden or disabled, so locked stages are not reached by swiping.
				if (bookmarkButtonList.FindIndex(delegate(UIButton obj) 
				                                 {
					return obj.marker == i + 1 && (obj.gameObject.activeSelf == false || obj.isDisabled == true);
				}) > 0)
				{
					break;
				}
				
				if (PageList [i].transform.localPosition.x >= 0f) 
				{
					PageList [i].ChangePositionAnimation(0.3f, -640f, PageList [i].transform.localPosition.y, UIView.AnimationCurveOption.EaseOut);
					foreach (UIButton button in bookmarkButtonList) 
					{
						if (i + 1 == button.marker && !button.isDisabled)
						{
							button.isSelected = true;
							SetServantBattleImage(button.marker);
							SetAlbumDetailInformation(button.marker);
						} 
						else
						{
							button.isSelected = false;
						}
					}
					
					break;
				}
			}
		}
	}
	
	void SwipeRight(UISwipeGestureRecognizer swipeGestureRecognizer)
	{
		// Scans from the last page down to find the most recent page slid off, and brings it back
		// to 0. Marker i then becomes selected, and the swipe is blocked if marker i-1's bookmark
		// is hidden or disabled.
		if (PageList [0].transform.localPosition.x < 0f) 
		{
			for (int i = PageList.Count - 1; i >= 0; --i) 
			{
				if (bookmarkButtonList.FindIndex(delegate(UIButton obj) 
				                                 {
					return obj.marker == i - 1 && (obj.gameObject.activeSelf == false || obj.isDisabled == true);
				}) > 0)
				{
					break;
				}
				
				if (PageList [i].transform.localPosition.x < 0f) 
				{
					PageList [i].ChangePositionAnimation(0.3f, 0f, PageList [i].transform.localPosition.y, UIView.AnimationCurveOption.EaseOut);
					foreach (UIButton button in bookmarkButtonList) 
					{
						if (i == button.marker && !button.isDisabled)
						{
							button.isSelected = true;
							SetServantBattleImage(button.marker);
							SetAlbumDetailInformation(button.marker);
						} 
						else
						{
							button.isSelected = false;
						}
					}
					
					break;
				}
			}
		} 
		else 
		{
			// When page 0 is already in place, a right swipe opens the information panel instead.
			InformationView.ChangePositionAnimation(0.3f, 0f, InformationView.transform.localPosition.y, UIView.AnimationCurveOption.EaseOut);
		}
	}
	
	/// <summary>
	/// Pages before index go to -640 and pages from index on come to 0. Only pages not already in
	/// place are animated. With three pages and index 2, pages 0 and 1 slide out.
	/// </summary>
	void MoveServantCardImagePage(int index)
	{
		for (int i = 0; i < PageList.Count; ++i) 
		{
			if (PageList [i].transform.localPosition.x >= 0f && i < index) 
			{
				PageList [i].ChangePositionAnimation(0.3f, -640f, PageList [i].transform.localPosition.y, UIView.AnimationCurveOption.EaseOut);
			}
			else if (PageList [i].transform.localPosition.x < 0f && i >= index) 
			{
				PageList [i].ChangePositionAnimation(0.3f, 0f, PageList [i].transform.localPosition.y, UIView.AnimationCurveOption.EaseOut);
			}
		}
	}
	
	void TouchBookMark(UIButton button)
	{
		foreach(UIButton bookmarkButton in bookmarkButtonList) 
		{
			// Only an enabled button matching the tapped marker is selected. Tapping a disabled
			// one leaves every bookmark deselected and the page unchanged.
			if (button.marker == bookmarkButton.marker && !bookmarkButton.isDisabled) 
			{
				bookmarkButton.isSelected = true;
				SetServantBattleImage(button.marker);
				SetAlbumDetailInformation(button.marker);
				MoveServantCardImagePage(button.marker);
				
				
			}
			else
			{
				bookmarkButton.isSelected = false;
			}
		}
		

		// Choosing a stage also closes the information panel so the card is visible.
		if (InformationView.transform.localPosition.x >= 0f) 
		{
			InformationView.ChangePositionAnimation(0.3f, -640f, InformationView.transform.localPosition.y, UIView.AnimationCurveOption.EaseOut);
		}
	}
	
	void SetAlbumDetailInformation(int arousal)
	{
		if (!Datatable.Inst.dtServantType.ContainsKey((int)LSUIHandler.Inst.dicSceneData["AlbumDetail"])) 
		{
			return;
		}
		
		// Stage 0 shows level 1. Stage 1 shows LevelMax of the last ServantLV row with the same
		// rarity and ReqCard 1. Stage 2 shows LevelMax of the last row with that rarity regardless
		// of ReqCard. Any other value leaves the panel unchanged.
		switch(arousal)
		{
		case 0:
			albumDetailInfo.setData((int)LSUIHandler.Inst.dicSceneData["AlbumDetail"], 1);
			break;
		case 1:
		{
			_Datatable.ServantLV servantLV = Datatable.Inst.dtServantLV.FindLast(delegate(_Datatable.ServantLV obj)
			                                                             {
				return obj.Rarity == Datatable.Inst.dtServantType[(int)LSUIHandler.Inst.dicSceneData["AlbumDetail"]].Card_Rarity && obj.ReqCard == 1;
			});
			
			albumDetailInfo.setData((int)LSUIHandler.Inst.dicSceneData["AlbumDetail"], servantLV.LevelMax);
		}
			break;
		case 2:
		{
			_Datatable.ServantLV servantLV = Datatable.Inst.dtServantLV.FindLast(delegate(_Datatable.ServantLV obj)
			                                                             {
				return obj.Rarity == Datatable.Inst.dtServantType[(int)LSUIHandler.Inst.dicSceneData["AlbumDetail"]].Card_Rarity;
			}
			                                                             );
			
			albumDetailInfo.setData((int)LSUIHandler.Inst.dicSceneData["AlbumDetail"], servantLV.LevelMax);
		}
			
			break;
		default:
			break;
		}
	}
	
	void SetServantBattleImage(int arousal)
	{
		if (!Datatable.Inst.dtServantType.ContainsKey((int)LSUIHandler.Inst.dicSceneData["AlbumDetail"])) 
		{
			return;
		}
		
		// An index past the list keeps the current image. For example, with two stages an arousal
		// of 2 returns here.
		if (servantTypeList.Count <= arousal)
		{
			return;
		}
		
		ResourceManager.Inst.LoadTexture(servantTypeList[arousal].BattleImage, 
		                                 delegate(Texture obj){ 
			ServantBattleImage.image = obj;
		});
	}
}
