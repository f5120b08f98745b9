/*
 * Drives the reveal animation for servants obtained from the shop, showing one card per tap and
 * then an optional item reward. Init does the heavy setup only on its first call: it picks the
 * cloud image, builds the rarity image list, loads the LWF objects and registers the event
 * handlers. Later calls only swap the card's textures and texts through ChangeUID. LoadData fills
 * the cur* fields from uidServants[curIndex], and ChangeUID, LWFDataCallback and the handlers all
 * read those fields. Background taps speed up the running card, advance to the next card, show the
 * item reward once, then resume the tutorial or call Stop.
 */
using LWF;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class ServantShopRewardLWF : MonoBehaviour
{
	public delegate void EndOfAnimationDelegateMethod();

	[SerializeField]
	private UIView backgroundView;

	[SerializeField]
	private SimpleLwfObject lwfRewardCard;

	/// <summary>
	/// Cloud image whose name replaces the "cloud01_atlas" texture; Init chooses it on its first
	/// call only.
	/// </summary>
	private UIImageEnum lwfUIImage = UIImageEnum.SHOP_SERVANT_CLOUD_00;

	[SerializeField]
	private SimpleLwfObject lwfRareEffect;

	[SerializeField]
	private BattleRewardItem battleRewardItem;

	[SerializeField]
	private GameObject facebookButton;

	/// <summary>
	/// Invoked by Stop once the whole reward sequence is dismissed.
	/// </summary>
	public ServantShopRewardLWF.EndOfAnimationDelegateMethod endOfAnimationDelegate;

	private List<long> uidServants;

	/// <summary>
	/// Index into uidServants of the card being shown.
	/// </summary>
	private int curIndex;

	private long curUIDServant;

	private string curCardImageName;

	/// <summary>
	/// Zero-based rarity, clamped to the range of cardRarityImageNames.
	/// </summary>
	private int curRarityIndex;

	private List<string> cardRarityImageNames = new List<string>();

	private bool isInit;

	/// <summary>
	/// Set when the current card's animation has finished; it decides whether a background tap
	/// speeds up the card or advances.
	/// </summary>
	private bool isEnd;

	private LSHandler.Reward itemReward;

	/// <summary>
	/// Lets the item reward appear on one tap only, so the next tap moves on.
	/// </summary>
	private bool isShowItemReward;

	public void Init(List<long> uidServants, LSHandler.Reward itemReward)
	{
		this.uidServants = uidServants;
		this.itemReward = itemReward;
		// With no servants the card is hidden and nothing is loaded; curIndex and isInit keep
		// their previous values.
		if (uidServants.Count == 0)
		{
			this.lwfRewardCard.gameObject.SetActive(false);
			return;
		}
		this.curIndex = 0;
		// Handlers are registered only on the first call; registering again would run every
		// handler twice per event.
		if (this.isInit)
		{
			this.ChangeUID();
		}
		else
		{
			switch (LSUIHandler.Inst.servantShopData.type)
			{
			case LSUIHandler.ServantShopData.Type.Altar:
			{
				// Energy picks one of three cloud images: below AltarFull2 gives 01, below
				// AltarFull3 gives 02, otherwise 03. For example, with thresholds of 50 and 100,
				// energy 70 yields CLOUD_02.
				int energyBeforeSummon = LSUIHandler.Inst.altar.energyBeforeSummon;
				if (energyBeforeSummon < GameSetting.Inst.AltarFull2)
				{
					this.lwfUIImage = UIImageEnum.SHOP_SERVANT_CLOUD_01;
				}
				else if (energyBeforeSummon < GameSetting.Inst.AltarFull3)
				{
					this.lwfUIImage = UIImageEnum.SHOP_SERVANT_CLOUD_02;
				}
				else
				{
					this.lwfUIImage = UIImageEnum.SHOP_SERVANT_CLOUD_03;
				}
				break;
			}
			case LSUIHandler.ServantShopData.Type.Normal:
				this.lwfUIImage = UIImageEnum.SHOP_SERVANT_CLOUD_00;
				break;
			}
			// Five grade images in ascending order, so index i matches rarity i + 1.
			this.cardRarityImageNames.Add(DatatableManager.GetUIImage(UIImageEnum.REWARD_CARD_GRADE_01));
			this.cardRarityImageNames.Add(DatatableManager.GetUIImage(UIImageEnum.REWARD_CARD_GRADE_02));
			this.cardRarityImageNames.Add(DatatableManager.GetUIImage(UIImageEnum.REWARD_CARD_GRADE_03));
			this.cardRarityImageNames.Add(DatatableManager.GetUIImage(UIImageEnum.REWARD_CARD_GRADE_04));
			this.cardRarityImageNames.Add(DatatableManager.GetUIImage(UIImageEnum.REWARD_CARD_GRADE_05));
			// Must run after the grade names are added, because LoadData clamps against their
			// count, and before LoadLWF so the texture callback sees the first servant's image and
			// rarity.
			this.LoadData();
			this.lwfRareEffect.LoadLWF();
			this.lwfRewardCard.LoadLWF();
			this.lwfRewardCard.AddEventHandler("rare", delegate(Movie movie, LWF.Button button)
			{
				// An index above 2 means rarity 4 or 5 after clamping; only those get vibration,
				// the brag button and the rare effect.
				if (this.curRarityIndex > 2)
				{
					if (LSUIHandler.Inst.gameSettingData.enableGachaRareVibration)
					{
						Handheld.Vibrate();
					}
					if (!TutorialManager.isProgress)
					{
						this.facebookButton.SetActive(true);
					}
					this.lwfRareEffect.Play(0);
				}
				// The achievement receives the clamped rarity (index plus one); a platform
				// exception is logged as a warning instead of escaping the handler.
				try
				{
					STUserPlatformService.UnlockingGetCardAchievement(this.curRarityIndex + 1);
				}
				catch
				{
					Debug.LogWarning("GameCenter Error");
				}
			});
			this.lwfRewardCard.AddEventHandler("gatcha_01_sound", delegate(Movie movie, LWF.Button button)
			{
				SoundManager.Inst.PlayEffect(SoundEffect.CARD_GATCHA_1, false, true);
			});
			this.lwfRewardCard.AddEventHandler("gatcha_02_sound", delegate(Movie movie, LWF.Button button)
			{
				SoundManager.Inst.PlayEffect(SoundEffect.CARD_GATCHA_2, false, true);
			});
			this.lwfRewardCard.AddEventHandler("gatcha_03_sound", delegate(Movie movie, LWF.Button button)
			{
				SoundManager.Inst.PlayEffect(SoundEffect.CARD_GATCHA_3, false, true);
			});
			this.lwfRewardCard.AddEventHandler("playvoice_get", delegate(Movie movie, LWF.Button button)
			{
				this.PlayServantVoice();
			});
			this.lwfRewardCard.AddEventHandler("voice_sort", delegate(Movie movie, LWF.Button button)
			{
				// Ends the card early when no subtitle will be shown, either because subtitles are
				// off or because the servant has no Get voice.
				if (!LSUIHandler.Inst.gameSettingData.enableVoiceSubtitle || !DatatableManager.GetIsServantVoiceByUID(this.curUIDServant, VoiceType.Get, new VoiceType[0]))
				{
					this.lwfRewardCard.Stop(false);
					this.EndOfRewardCardAnimation();
				}
			});
			// Texts for the first servant; later servants get theirs in ChangeUID.
			this.lwfRewardCard.SetText("_text_charname01", DatatableManager.GetServantNameByUID(this.curUIDServant));
			this.lwfRewardCard.SetText("_text_string01", DatatableManager.GetServantVoiceCaptionByUID(this.curUIDServant, VoiceType.Get));
			this.isInit = true;
		}
	}

	public void Play(bool isCrystal)
	{
		this.backgroundView.gameObject.SetActive(true);
		this.lwfRewardCard.Play(isCrystal ? 0 : 107);
	}

	public void Stop()
	{
		// Stops any playing voice before hiding, so it does not continue after the reward screen
		// closes.
		VoiceManager.Inst.StopAllVoice();
		this.backgroundView.gameObject.SetActive(false);
		this.lwfRewardCard.Stop(true);
		if (this.endOfAnimationDelegate != null)
		{
			this.endOfAnimationDelegate();
		}
	}

	private void LoadData()
	{
		// An index past the end leaves the previous servant's data in place.
		if (this.curIndex >= this.uidServants.Count)
		{
			return;
		}
		this.curUIDServant = this.uidServants[this.curIndex];
		this.curCardImageName = DatatableManager.GetServantImageNameByUID(this.curUIDServant, ServantImageType.Card);
		// Rarity is one-based in the table: rarity 3 gives index 2, rarity 0 gives -1 clamped to
		// 0, and rarity 7 gives 6 clamped to 4.
		this.curRarityIndex = DatatableManager.GetServantRarityByUID(this.curUIDServant) - 1;
		this.curRarityIndex = Mathf.Clamp(this.curRarityIndex, 0, this.cardRarityImageNames.Count - 1);
	}

	private void ChangeUID()
	{
		// Remembers the old rarity so the title texture is swapped only when the grade changes.
		int num = this.curRarityIndex;
		this.LoadData();
		this.lwfRewardCard.ChangeTexture("reward_card_atlas", this.curCardImageName);
		if (num != this.curRarityIndex)
		{
			this.lwfRewardCard.ChangeTexture("reward_card_title_atlas", this.cardRarityImageNames[this.curRarityIndex]);
		}
		this.lwfRewardCard.SetText("_text_charname01", DatatableManager.GetServantNameByUID(this.curUIDServant));
		this.lwfRewardCard.SetText("_text_string01", DatatableManager.GetServantVoiceCaptionByUID(this.curUIDServant, VoiceType.Get));
		// Cuts off the previous servant's voice before the next card plays.
		VoiceManager.Inst.StopAllVoice();
	}

	private void TapBackgroundView(UITapGestureRecognizer tapGestureRecognizer)
	{
		// While the card is still animating, a tap runs both movies five times faster;
		// RestoreSpeed returns them to normal when the card ends.
		if (!this.isEnd)
		{
			this.lwfRewardCard.speed = 5f;
			this.lwfRareEffect.speed = 5f;
			return;
		}
		// Advances while another card remains: with three servants, taps at index 0 and 1 advance,
		// and the tap at index 2 falls through.
		if (this.curIndex < this.uidServants.Count - 1)
		{
			this.isEnd = false;
			this.curIndex++;
			this.ChangeUID();
			this.lwfRewardCard.Play(176);
			this.facebookButton.SetActive(false);
			return;
		}
		if (this.itemReward != null && !this.isShowItemReward)
		{
			this.battleRewardItem.ShowReward(this.itemReward, delegate
			{
			}, null);
			this.isShowItemReward = true;
			return;
		}
		// During the tutorial, the tutorial is resumed and Stop is not called here.
		if (TutorialManager.isProgress)
		{
			TutorialManager.Inst.Resume();
			return;
		}
		this.Stop();
	}

	private void TouchFacebookBragButton(UIButton button)
	{
		// The bounds check keeps the index valid for the popup.
		if (this.curIndex < this.uidServants.Count)
		{
			PopupManager.Inst.ShowSNSPopup(this.uidServants[this.curIndex]);
		}
	}

	private void EndOfRewardCardAnimation()
	{
		this.isEnd = true;
		this.RestoreSpeed();
	}

	private void RestoreSpeed()
	{
		// Only the card's speed is checked, but both movies are reset, because a tap speeds up
		// both together.
		if (this.lwfRewardCard.speed != 1f)
		{
			this.lwfRewardCard.speed = 1f;
			this.lwfRareEffect.speed = 1f;
		}
	}

	private void PlayServantVoice()
	{
		// Same servant as curUIDServant once LoadData has run for curIndex.
		VoiceManager.Inst.PlayVoiceByUID(this.uidServants[this.curIndex], VoiceType.Get);
	}

	private void LWFDataCallback(Data data)
	{
		// Replaces placeholder texture file names in the loaded data with the actual images; names
		// not listed stay unchanged.
		foreach (Format.Texture current in data.textures)
		{
			if (current.filename == "reward_card_atlas")
			{
				current.filename = this.curCardImageName;
			}
			else if (current.filename == "crystal")
			{
				current.filename = DatatableManager.GetUIImage(UIImageEnum.SHOP_SERVANT_REWARD_UI);
			}
			else if (current.filename == "cloud01_atlas")
			{
				current.filename = DatatableManager.GetUIImage(this.lwfUIImage);
			}
			else if (current.filename == "reward_card_title_atlas")
			{
				// Uses the clamped rarity index, so it stays inside the grade list.
				current.filename = this.cardRarityImageNames[this.curRarityIndex];
			}
			else if (current.filename == "rare_atlas")
			{
				current.filename = DatatableManager.GetUIImage(UIImageEnum.REWARD_CARD_RARE_EFFECT);
			}
		}
	}

	private void EndOfLwf(SimpleLwfObject lwf)
	{
		this.EndOfRewardCardAnimation();
	}

	private void EndOfRareLwf(SimpleLwfObject lwf)
	{
		// Stops the rare effect once it reaches its end.
		this.lwfRareEffect.Stop(true);
	}
}
