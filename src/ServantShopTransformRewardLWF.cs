/*
 * Plays the card reveal for a servant transform. Init stores the ids and an optional item reward.
 * The first Init builds the five rarity title images, loads the card data and both LWFs and
 * registers the event handlers, while a later Init swaps textures through ChangeUID. Taps set the
 * speed to 5 until the card animation ends. After that, the first tap shows the item reward once
 * if there is one, and the next tap calls Stop, which hides the background and raises
 * endOfAnimationDelegate. A rarity index above 2 adds vibration, the share button, the rare effect
 * and a different sound.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ServantShopTransformRewardLWF : MonoBehaviour
{
	// 백그라운드 터치 뷰
	[SerializeField]
	private UIView backgroundView;

	// 보상 카드 LWF 객체
	[SerializeField]
	private SimpleLwfObject lwfRewardCard;

	// 레어 카드 먼지 LWF 객체
	[SerializeField]
	private SimpleLwfObject lwfRareEffect;

	// 아이템 보상 아이템
	[SerializeField]
	private BattleRewardItem battleRewardItem;

	[SerializeField]
	private GameObject facebookButton;

	// 등장 애니메이션 종료 델리게이트
	public ServantShopRewardLWF.EndOfAnimationDelegateMethod endOfAnimationDelegate;

	// 카드 희귀도별 텍스쳐명
	private List<string> cardRarityImageNames = new List<string>();

	// 사용 데이터
	private int idServantFrom;
	/// <summary>
	/// This servant is identified by UID, unlike the source servant, which is identified by table
	/// id.
	/// </summary>
	private long uidServantTo;

	// 카드 텍스쳐명
	private string cardImageNameFrom;
	private string cardImageNameTo;

	// 변경 결과 카드의 희귀도 인덱스
	private int curRarityIndex;
	
	// 중복 초기화 방지
	private bool isInit;
	
	// 애니 끝까지 실행 되었는지 여부
	private bool isEnd;

	private LSHandler.Reward itemReward;
	/// <summary>
	/// This makes the item reward popup appear only on the first tap after the animation ends.
	/// </summary>
	private bool isShowItemReward;

	/**
	 * 초기화
	 * @param idServantFrom
	 * @param uidServantTo
	 */
	public void Init(int idServantFrom, long uidServantTo, LSHandler.Reward itemReward)
	{
		this.idServantFrom = idServantFrom;
		this.uidServantTo = uidServantTo;
		this.itemReward = itemReward;

		// A zero id hides the card and returns before any loading, so isInit stays false and a
		// later valid Init performs the full setup.
		if (idServantFrom == 0 || uidServantTo == 0)
		{
			lwfRewardCard.gameObject.SetActive(false);

			return;
		}

		if (isInit)
		{
			ChangeUID();
		}
		else
		{
			cardRarityImageNames.Add(DatatableManager.GetUIImage(UIImageEnum.REWARD_CARD_GRADE_01));
			cardRarityImageNames.Add(DatatableManager.GetUIImage(UIImageEnum.REWARD_CARD_GRADE_02));
			cardRarityImageNames.Add(DatatableManager.GetUIImage(UIImageEnum.REWARD_CARD_GRADE_03));
			cardRarityImageNames.Add(DatatableManager.GetUIImage(UIImageEnum.REWARD_CARD_GRADE_04));
			cardRarityImageNames.Add(DatatableManager.GetUIImage(UIImageEnum.REWARD_CARD_GRADE_05));

			// LoadData must run before LoadLWF, because LWFDataCallback reads the card image names
			// and curRarityIndex while the textures load.
			LoadData();

			lwfRareEffect.LoadLWF();
			lwfRewardCard.LoadLWF();
			lwfRewardCard.AddEventHandler("rare", delegate (LWF.Movie movie, LWF.Button button)
			{
				// An index above 2 means rarity 4 or 5 after the clamp in LoadData.
				if (curRarityIndex > 2)
				{
					// 레어카드 진동 처리
					if (LSUIHandler.Inst.gameSettingData.enableGachaRareVibration)
					{
						Handheld.Vibrate();
					}

					facebookButton.SetActive(true);
					lwfRareEffect.Play(0);
				}

				// The achievement call receives the rarity value, not the index, so index 3 passes
				// 4.
				STUserPlatformService.UnlockingGetCardAchievement(curRarityIndex + 1);
			});
			lwfRewardCard.AddEventHandler("sound01", delegate (LWF.Movie movie, LWF.Button button)
			{
				SoundManager.Inst.PlayEffect(SoundEffect.BATTLE_START2, false, true);
			});
			lwfRewardCard.AddEventHandler("sound02", delegate (LWF.Movie movie, LWF.Button button)
			{
				SoundManager.Inst.PlayEffect(curRarityIndex > 2 ? SoundEffect.GATTON : SoundEffect.TOUCH, false, true);
			});

			lwfRewardCard.AddEventHandler("playvoice_get", delegate (LWF.Movie movie, LWF.Button button)
			{
				VoiceManager.Inst.PlayVoiceByUID(this.uidServantTo, VoiceType.Get);
			});

			lwfRewardCard.AddEventHandler("sort_voice", ShowVoiceSubTitle);

			isInit = true;
		}
	}

	/**
	 * 재생
	 */
	public void Play()
	{
		backgroundView.gameObject.SetActive(true);
		lwfRewardCard.Play(0);
	}

	/**
	 * 종료
	 */
	public void Stop()
	{
		backgroundView.gameObject.SetActive(false);

		lwfRewardCard.Stop(true);

		if (endOfAnimationDelegate != null)
		{
			endOfAnimationDelegate();
		}
	}

	/**
	 * 데이터 로드
	 */
	private void LoadData()
	{
		cardImageNameFrom = DatatableManager.GetServantImageNameByID(idServantFrom, ServantImageType.Card);
		cardImageNameTo = DatatableManager.GetServantImageNameByUID(uidServantTo, ServantImageType.Card);
		// Rarities 1..5 map to indexes 0..4, and the clamp keeps the index in the image list's
		// range. A rarity of 0 gives 0, and a rarity of 7 gives 4.
		curRarityIndex = DatatableManager.GetServantRarityByUID(uidServantTo) - 1;
		curRarityIndex = Mathf.Clamp(curRarityIndex, 0, cardRarityImageNames.Count - 1);
	}

	/**
	 * 서번트 변경
	 */
	private void ChangeUID()
	{
		// The title texture is replaced only when the rarity changes, because the two card
		// textures always change.
		int preRarityIndex = curRarityIndex;

		LoadData();

		lwfRewardCard.ChangeTexture("base_card_atlas", cardImageNameFrom);
		lwfRewardCard.ChangeTexture("sub_card_atlas", cardImageNameTo);

		if (preRarityIndex != curRarityIndex)
		{
			lwfRewardCard.ChangeTexture("reward_card_title_atlas", cardRarityImageNames[curRarityIndex]);
		}
	}

	#region Delegate Method
	/**
	 * LWFData 에서 텍스쳐 치환 델리게이트 메소드
	 * @param data
	 */
	private void LWFDataCallback(LWF.Data data)
	{
		foreach (LWF.Format.Texture texture in data.textures)
		{
			if (texture.filename == "base_card_atlas")
			{
				texture.filename = cardImageNameFrom;
				continue;
			}
			else if (texture.filename == "sub_card_atlas")
			{
				texture.filename = cardImageNameTo;
				continue;
			}
			else if (texture.filename == "changegacha")
			{
				texture.filename = DatatableManager.GetUIImage(UIImageEnum.SHOP_SERVANT_TRANSFORM_UI);
				continue;
			}
			else if (texture.filename == "reward_card_title_atlas")
			{
				texture.filename = cardRarityImageNames[curRarityIndex];
				continue;
			}
			else if (texture.filename == "rare_atlas")
			{
				texture.filename = DatatableManager.GetUIImage(UIImageEnum.REWARD_CARD_RARE_EFFECT);
				continue;
			}
		}
	}

	/**
	 * LWF 애니메이션 종료 처리
	 * @param lwf
	 */
	private void EndOfLwf(SimpleLwfObject lwf)
	{
		EndOfRewardCardAnimation();
	}

	private void EndOfRareLwf(SimpleLwfObject lwf)
	{
		lwfRareEffect.Stop(true);
	}

	private void TapBackgroundView(UITapGestureRecognizer tapGestureRecognizer)
	{
		// Until EndOfRewardCardAnimation sets isEnd, a tap only speeds both LWFs up to 5 and does
		// not close anything.
		if(isEnd == false)
		{
			// 스킵 처리
			lwfRewardCard.speed = 5;
			lwfRareEffect.speed = 5;
		}
		else
		{
			// The item reward is shown with an empty callback, so closing it needs another tap,
			// which then calls Stop.
			if(itemReward != null && isShowItemReward == false)
			{
				battleRewardItem.ShowReward(itemReward, delegate(){});
				isShowItemReward = true;
			}
			else
			{
				Stop();
			}
		}
	}
	
	private void TouchFacebookBragButton(UIButton button)
	{
		PopupManager.Inst.ShowSNSPopup(uidServantTo);
	}
	#endregion

	/**
	 * 보상 카드 종료시 처리
	 */
	private void EndOfRewardCardAnimation()
	{
		// RestoreSpeed sets both LWFs back to 1 only when the card LWF is not already at 1,
		// undoing a skip.
		isEnd = true;

		// 화면 터치 대기
		this.RestoreSpeed();
	}

	/**
	 * 재생 속도 원복
	 */
	private void RestoreSpeed()
	{
		if(lwfRewardCard.speed != 1)
		{
			lwfRewardCard.speed = 1;
			lwfRareEffect.speed = 1;
		}
	}

	private void ShowVoiceSubTitle(LWF.Movie moive, LWF.Button button)
	{
		// If subtitles are off or the servant has no Get voice, the card stops with false and the
		// animation is marked finished. Otherwise the name and caption text fields are filled.
		if(	LSUIHandler.Inst.gameSettingData.enableVoiceSubtitle == false
		   || DatatableManager.GetIsServantVoiceByUID( uidServantTo, VoiceType.Get ) == false )
		{
			lwfRewardCard.Stop(false);
			this.EndOfRewardCardAnimation();
			
			return;
		}
		
		lwfRewardCard.SetText("_text_charname01", DatatableManager.GetServantNameByUID(uidServantTo));
		lwfRewardCard.SetText("_text_string01", DatatableManager.GetServantVoiceCaptionByUID(uidServantTo, VoiceType.Get));
	}
}
