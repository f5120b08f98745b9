/*
 * Drives a timed, table-driven dialogue popup in which a character image enters, talks, may offer
 * up to three link buttons, and then leaves. CallMate or CallFixMate activates the object and
 * starts a chain of Invoke delays and animation callbacks: ShowDialogue, ShowMate,
 * ShowStartAnimation, ShowGuideAnimation, ShowMiddleAnimation. Taps and buttons then either step
 * to the NextID entry or start the exit chain HideGuideAnimation, GuideButtonHide, HideMate,
 * HideDialogue, InvokeHideDialogue, which ends by deactivating the object. Each step reads the
 * current _dialogueId row of dtMateDialogue, and _progressAnimateType, _guideProgress and
 * _isPossibleButtonTouch decide whether input is accepted.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MateDialogueManager : MonoBehaviour
{
	/// <summary>
	/// Mirrors the OnDistractor column, where 0 skips the link buttons and 1 shows them. The
	/// switches below compare raw integers rather than these members.
	/// </summary>
	private enum OnDistractorType
	{
		OFF,
		ON
	}

	/// <summary>
	/// Values 1 to 16 line up with the sprite suffixes chosen in ShowImoticon, and 0 shows nothing.
	/// </summary>
	private enum ImoticonType
	{
		None,
		Exclamation,
		Question,
		Excitation,
		Affright,
		Complex,
		Irritancy,
		Love,
		Good,
		Sad,
		LeaveSoul,
		Aversion,
		LooksPretty,
		Stare,
		Sleep,
		Cheerful,
		Embarrassed
	}

	/// <summary>
	/// Ordinals match the animType cases and the mateImageList indexes. Hide (4) is the only value
	/// for which ShowMate loads no texture.
	/// </summary>
	private enum AnimType_S
	{
		Basic,
		AlphaAppear,
		LeftIn,
		ScaleUp,
		Hide,
		PitaPat,
		Bounce
	}

	/// <summary>
	/// Ordinals match middleAnimType: 0 and 1 just go idle, 2 shakes sideways and 3 pulses the
	/// scale.
	/// </summary>
	private enum AnimType_M
	{
		Basic,
		Hide,
		Shake,
		Wriggle
	}

	/// <summary>
	/// Tracks the phase of the show and hide sequence. IsPossibleHideProgress accepts a tap only in
	/// Idle or Hide_End.
	/// </summary>
	private enum ProgressAnimationType
	{
		Show_MainView,
		Dialogue_Show,
		Mate_Show,
		Idle,
		HideProgess,
		Hide_End
	}

	/// <summary>
	/// Indexed by animType, so the list needs an entry for every AnimType_S value the table uses,
	/// up to index 6.
	/// </summary>
	[SerializeField]
	private List<UIImageView> mateImageList;

	[SerializeField]
	private UISlicedImageView mateDialogueBoxView;

	[SerializeField]
	private GameObject centerGuideObject;

	[SerializeField]
	private GameObject leftGuideObject;

	[SerializeField]
	private GameObject guideObject;

	[SerializeField]
	private UILabel mateNameLabel;

	[SerializeField]
	private UILabel mateDialogueText;

	[SerializeField]
	private UILabel mateCookieCountLabel;

	/// <summary>
	/// Indexes 0 to 2 stand for the Link1, Link2 and Link3 columns, matching the button marker read
	/// in TouchMateGuideButton.
	/// </summary>
	[SerializeField]
	private List<UIButton> guideButtonList;

	[SerializeField]
	public UIImageView imoticonBubble;

	[SerializeField]
	public UIImageView _leftConditionImageViews;

	/// <summary>
	/// Cleared when a tap or button is accepted. It is set again by ShowNextDialogueAnimation, by
	/// Link's leave path and at the end of InvokeHideDialogue, so touches in between are dropped.
	/// </summary>
	private bool _isPossibleButtonTouch = true;

	/// <summary>
	/// Starts at Hide_End, so the first tap check treats the popup as closed rather than
	/// mid-animation.
	/// </summary>
	private MateDialogueManager.ProgressAnimationType _progressAnimateType = MateDialogueManager.ProgressAnimationType.Hide_End;

	/// <summary>
	/// True while a dialogue with link buttons is shown. It makes IsPossibleHideProgress refuse
	/// screen taps, so only the buttons or TouchCloseMate can move things on.
	/// </summary>
	private bool _guideProgress;

	/// <summary>
	/// These defaults (dialogue 1, entry style 3, mate key 5) are what the parameterless CallMate
	/// uses. key is the row id looked up in dtMate and matched against MateID.
	/// </summary>
	private int _dialogueId = 1;

	private int animType = 3;

	private int middleAnimType = 2;

	private int key = 5;

	/// <summary>
	/// Fires once when the hide sequence finishes; InvokeHideDialogue clears it before calling it.
	/// </summary>
	private Action _reactionEndDelegate;

	/// <summary>
	/// When set, a quest popup opens after the dialogue closes, and the field is then cleared.
	/// </summary>
	private LSHandler.MateQuest _mateQuest;

	/// <summary>
	/// Reuses the _dialogueId, key, end delegate and quest left by earlier calls. ShowDialogue runs
	/// 0.3 seconds after activation.
	/// </summary>
	public void CallMate()
	{
		this._progressAnimateType = MateDialogueManager.ProgressAnimationType.Show_MainView;
		base.gameObject.SetActive(true);
		base.Invoke("ShowDialogue", 0.3f);
	}

	public void CallMate(int dialogueId)
	{
		this._dialogueId = dialogueId;
		this._progressAnimateType = MateDialogueManager.ProgressAnimationType.Show_MainView;
		base.gameObject.SetActive(true);
		base.Invoke("ShowDialogue", 0.3f);
	}

	/// <summary>
	/// Also replaces the end delegate and the quest, so a null argument clears any left over from a
	/// previous call.
	/// </summary>
	public void CallFixMate(int dialogueId, int mateId, Action reactionEndDelegate = null, LSHandler.MateQuest mateQuest = null)
	{
		this._mateQuest = mateQuest;
		this._progressAnimateType = MateDialogueManager.ProgressAnimationType.Show_MainView;
		this._reactionEndDelegate = ((reactionEndDelegate == null) ? null : reactionEndDelegate);
		this.key = mateId;
		this._dialogueId = dialogueId;
		base.gameObject.SetActive(true);
		base.Invoke("ShowDialogue", 0.3f);
	}

	public void ShowMate()
	{
		this._progressAnimateType = MateDialogueManager.ProgressAnimationType.Mate_Show;
		// Runs after the dialogue box has scaled in. The name and image both come from the servant
		// of dtMate[key].
		this.mateNameLabel.text = DatatableManager.GetServantNameByID(Datatable.Inst.dtMate[this.key].ServantID);
		this.animType = Datatable.Inst.dtMateDialogue[this._dialogueId].AnimType_S;
		if (this.animType != 4)
		{
			// The completion delegate reads animType when the texture arrives, not when the load
			// starts.
			ResourceManager.Inst.LoadTexture(DatatableManager.GetServantImageNameByID(Datatable.Inst.dtMate[this.key].ServantID, ServantImageType.Battle), delegate (Texture tex)
			{
				this.mateImageList[this.animType].image = tex;
			});
		}
		// ShowStartAnimation runs 0.5 seconds later whether or not the texture has loaded.
		base.Invoke("ShowStartAnimation", 0.5f);
	}

	/// <summary>
	/// Each case plays the entry for its animType and then calls ShowGuideAnimation. An animType
	/// outside 0 to 6 matches no case, and the sequence stops here.
	/// </summary>
	public void ShowStartAnimation()
	{
		switch (this.animType)
		{
		case 0:
			this.ShowGuideAnimation();
			break;
		case 1:
			this.mateImageList[this.animType].ChangeAlphaAnimation(0.8f, 1f, UIView.AnimationCurveOption.Linear, delegate
			{
				this.ShowGuideAnimation();
			}, null, 1);
			break;
		case 2:
			this.mateImageList[this.animType].ChangePositionAnimation(0.4f, this.centerGuideObject.transform.localPosition.x, this.centerGuideObject.transform.localPosition.y, UIView.AnimationCurveOption.Linear, delegate
			{
				this.ShowGuideAnimation();
			}, null, 1);
			break;
		case 3:
			this.mateImageList[this.animType].ChangeScaleAnimation(0.3f, 1f, 1f, UIView.AnimationCurveOption.Linear, delegate
			{
				this.ShowGuideAnimation();
			}, null, 1);
			break;
		case 4:
			// Type 4 has no loaded texture, so the image is cleared before the sequence continues.
			this.mateImageList[this.animType].image = null;
			this.ShowGuideAnimation();
			break;
		case 5:
			this.ShowGuideAnimation();
			break;
		case 6:
			// The image overshoots to 1.05 and then settles to 1 in a second animation chained
			// from the first.
			this.mateImageList[this.animType].ChangeScaleAnimation(0.15f, 1.05f, 1f, UIView.AnimationCurveOption.Linear, delegate
			{
				this.mateImageList[this.animType].ChangeScaleAnimation(0.1f, 1f, 1f, UIView.AnimationCurveOption.Linear, delegate
				{
					this.ShowGuideAnimation();
				}, null, 1);
			}, null, 1);
			break;
		}
	}

	/// <summary>
	/// DialogueType 0 takes the text straight from the entry. Type 1 scans dtMateDialogueList for
	/// the first row that matches both this dialogue and the current mate key. With no match, or
	/// with any other type, the label keeps its previous text.
	/// </summary>
	private void LoadDialogueText()
	{
		switch (Datatable.Inst.dtMateDialogue[this._dialogueId].DialogueType)
		{
		case 0:
			this.mateDialogueText.text = Datatable.Inst.dtMateDialogue[this._dialogueId].Text;
			break;
		case 1:
		{
			foreach (KeyValuePair<int, _Datatable.MateDialogueList> current in Datatable.Inst.dtMateDialogueList)
			{
				if (current.Value.MateDialogueID == this._dialogueId && current.Value.MateID == this.key)
				{
					this.mateDialogueText.text = current.Value.Text;
					break;
				}
			}
			break;
		}
		}
	}

	/// <summary>
	/// With OnDistractor 1 the mate slides to guideObject, then buttons 1, 2 and 3 scale in one
	/// after another. The first link type of 0 stops that chain and goes straight to
	/// ShowMiddleAnimation, so the later buttons are never shown. Other OnDistractor values match
	/// no case, and the sequence stops.
	/// </summary>
	public void ShowGuideAnimation()
	{
		switch (Datatable.Inst.dtMateDialogue[this._dialogueId].OnDistractor)
		{
		case 0:
			this._guideProgress = false;
			this.ShowMiddleAnimation();
			break;
		case 1:
			// Set before the move, so taps are refused for the whole guided phase.
			this._guideProgress = true;
			this.mateImageList[this.animType].ChangePositionAnimation(0.2f, this.guideObject.transform.localPosition.x, this.guideObject.transform.localPosition.y, UIView.AnimationCurveOption.Linear, delegate
			{
				if (Datatable.Inst.dtMateDialogue[this._dialogueId].Link1_Type != 0)
				{
					this.guideButtonList[0].SetTitle(UIButton.UIControlState.Normal, Datatable.Inst.dtMateDialogue[this._dialogueId].Link1_Title);
					this.guideButtonList[0].ChangeScaleAnimation(0.1f, 1f, 1f, UIView.AnimationCurveOption.Linear, delegate
					{
						if (Datatable.Inst.dtMateDialogue[this._dialogueId].Link2_Type != 0)
						{
							this.guideButtonList[1].SetTitle(UIButton.UIControlState.Normal, Datatable.Inst.dtMateDialogue[this._dialogueId].Link2_Title);
							this.guideButtonList[1].ChangeScaleAnimation(0.1f, 1f, 1f, UIView.AnimationCurveOption.Linear, delegate
							{
								if (Datatable.Inst.dtMateDialogue[this._dialogueId].Link3_Type != 0)
								{
									this.guideButtonList[2].SetTitle(UIButton.UIControlState.Normal, Datatable.Inst.dtMateDialogue[this._dialogueId].Link3_Title);
									this.guideButtonList[2].ChangeScaleAnimation(0.1f, 1f, 1f, UIView.AnimationCurveOption.Linear, delegate
									{
										this.ShowMiddleAnimation();
									}, null, 1);
								}
								else
								{
									this.ShowMiddleAnimation();
								}
							}, null, 1);
						}
						else
						{
							this.ShowMiddleAnimation();
						}
					}, null, 1);
				}
				else
				{
					this.ShowMiddleAnimation();
				}
			}, null, 1);
			break;
		}
	}

	/// <summary>
	/// Cancels the repeating shake or pulse first, so it cannot keep moving the image during the
	/// exit.
	/// </summary>
	public void HideGuideAnimation()
	{
		base.CancelInvoke("MiddleAnim");
		this._guideProgress = false;
		this.HideImoticon(1);
		switch (Datatable.Inst.dtMateDialogue[this._dialogueId].OnDistractor)
		{
		case 0:
			this.HideMate();
			break;
		case 1:
			// GuideButtonHide starts 0.3 seconds after the emoticon begins hiding.
			base.Invoke("GuideButtonHide", 0.3f);
			break;
		}
	}

	/// <summary>
	/// Durations of 0.2, 0.4 and 0.6 seconds make button 3 finish first and button 1 last. The
	/// mate's return to center is chained only to button 1, or runs at once if that link is unused.
	/// </summary>
	private void GuideButtonHide()
	{
		if (Datatable.Inst.dtMateDialogue[this._dialogueId].Link3_Type != 0)
		{
			this.guideButtonList[2].SetTitle(UIButton.UIControlState.Normal, string.Empty);
			this.guideButtonList[2].ChangeScaleAnimation(0.2f, 1f, 0f, UIView.AnimationCurveOption.Linear, delegate
			{
			}, null, 1);
		}
		if (Datatable.Inst.dtMateDialogue[this._dialogueId].Link2_Type != 0)
		{
			this.guideButtonList[1].SetTitle(UIButton.UIControlState.Normal, string.Empty);
			this.guideButtonList[1].ChangeScaleAnimation(0.4f, 1f, 0f, UIView.AnimationCurveOption.Linear, delegate
			{
			}, null, 1);
		}
		if (Datatable.Inst.dtMateDialogue[this._dialogueId].Link1_Type != 0)
		{
			this.guideButtonList[0].SetTitle(UIButton.UIControlState.Normal, string.Empty);
			this.guideButtonList[0].ChangeScaleAnimation(0.6f, 1f, 0f, UIView.AnimationCurveOption.Linear, delegate
			{
				this.MoveMateToCenterPosition();
			}, null, 1);
		}
		else
		{
			this.MoveMateToCenterPosition();
		}
	}

	/// <summary>
	/// Ends by calling HideMate, so this belongs to the exit path.
	/// </summary>
	private void MoveMateToCenterPosition()
	{
		this.mateImageList[this.animType].ChangePositionAnimation(0.1f, this.centerGuideObject.transform.localPosition.x, this.centerGuideObject.transform.localPosition.y, UIView.AnimationCurveOption.Linear, delegate
		{
			this.HideMate();
		}, null, 1);
	}

	/// <summary>
	/// Makes the same move as MoveMateToCenterPosition, but continues into ShowGuideAnimation for
	/// the new entry instead of hiding.
	/// </summary>
	private void MoveMateToCenterPosionAfterNextDialogue()
	{
		this.mateImageList[this.animType].ChangePositionAnimation(0.1f, this.centerGuideObject.transform.localPosition.x, this.centerGuideObject.transform.localPosition.y, UIView.AnimationCurveOption.Linear, delegate
		{
			this.ShowGuideAnimation();
		}, null, 1);
	}

	/// <summary>
	/// Text is loaded again here because ShowNextDialogueAnimation reaches this point with a new
	/// _dialogueId. Types 2 and 3 repeat MiddleAnim every 0.9 seconds until the hide or next paths
	/// call CancelInvoke.
	/// </summary>
	public void ShowMiddleAnimation()
	{
		this.ShowImoticon(Datatable.Inst.dtMateDialogue[this._dialogueId].EmoticonType);
		this.LoadDialogueText();
		this.middleAnimType = Datatable.Inst.dtMateDialogue[this._dialogueId].AnimType_M;
		switch (this.middleAnimType)
		{
		case 0:
			base.Invoke("ChangeAnimateType", 0.7f);
			break;
		case 1:
			base.Invoke("ChangeAnimateType", 0.7f);
			break;
		case 2:
			base.InvokeRepeating("MiddleAnim", 0.7f, 0.9f);
			break;
		case 3:
			base.InvokeRepeating("MiddleAnim", 0.7f, 0.9f);
			break;
		}
	}

	/// <summary>
	/// For type 2, each step reads the position at the moment it starts, so the offsets +10, -15,
	/// +7.5 and -2.5 sum to 0 and the image ends where it began. Type 3 scales to 1.025, back to 1,
	/// down to 0.975 and back to 1. Both end by setting Idle, which is when a tap is first
	/// accepted.
	/// </summary>
	public void MiddleAnim()
	{
		int num = this.middleAnimType;
		if (num != 0)
		{
			if (num != 1)
			{
				if (num != 2)
				{
					if (num == 3)
					{
						this.mateImageList[this.animType].ChangeScaleAnimation(0.15f, 1.025f, 1f, UIView.AnimationCurveOption.Linear, delegate
						{
							this.mateImageList[this.animType].ChangeScaleAnimation(0.1f, 1f, 1f, UIView.AnimationCurveOption.Linear, delegate
							{
								this.mateImageList[this.animType].ChangeScaleAnimation(0.15f, 0.975f, 1f, UIView.AnimationCurveOption.Linear, delegate
								{
									this.mateImageList[this.animType].ChangeScaleAnimation(0.1f, 1f, 1f, UIView.AnimationCurveOption.Linear, delegate
									{
										this._progressAnimateType = MateDialogueManager.ProgressAnimationType.Idle;
									}, null, 1);
								}, null, 1);
							}, null, 1);
						}, null, 1);
					}
				}
				else
				{
					this.mateImageList[this.animType].ChangePositionAnimation(0.1f, this.mateImageList[this.animType].transform.localPosition.x + 10f, this.mateImageList[this.animType].transform.localPosition.y, UIView.AnimationCurveOption.Linear, delegate
					{
						this.mateImageList[this.animType].ChangePositionAnimation(0.1f, this.mateImageList[this.animType].transform.localPosition.x - 15f, this.mateImageList[this.animType].transform.localPosition.y, UIView.AnimationCurveOption.Linear, delegate
						{
							this.mateImageList[this.animType].ChangePositionAnimation(0.1f, this.mateImageList[this.animType].transform.localPosition.x + 7.5f, this.mateImageList[this.animType].transform.localPosition.y, UIView.AnimationCurveOption.Linear, delegate
							{
								this.mateImageList[this.animType].ChangePositionAnimation(0.1f, this.mateImageList[this.animType].transform.localPosition.x - 2.5f, this.mateImageList[this.animType].transform.localPosition.y, UIView.AnimationCurveOption.Linear, delegate
								{
									this._progressAnimateType = MateDialogueManager.ProgressAnimationType.Idle;
								}, null, 1);
							}, null, 1);
						}, null, 1);
					}, null, 1);
				}
			}
			else
			{
				this.ChangeAnimateType();
			}
		}
		else
		{
			this.ChangeAnimateType();
		}
	}

	private void ChangeAnimateType()
	{
		this._progressAnimateType = MateDialogueManager.ProgressAnimationType.Idle;
	}

	/// <summary>
	/// Refreshes the reward item count from LSHandler.Inst.items, showing 0 when the item is
	/// absent, then loads the text and moves on to ShowMate.
	/// </summary>
	public void ShowDialogue()
	{
		this._progressAnimateType = MateDialogueManager.ProgressAnimationType.Dialogue_Show;
		this.mateDialogueBoxView.ChangeScaleAnimation(0.3f, 1f, 1f, UIView.AnimationCurveOption.EaseIn, delegate
		{
			if (LSHandler.Inst.items.ContainsKey(MateSetting.Inst.MateRewardItemId))
			{
				this.mateCookieCountLabel.text = LSHandler.Inst.items[MateSetting.Inst.MateRewardItemId].iCount.ToString();
			}
			else
			{
				this.mateCookieCountLabel.text = "0";
			}
			this.LoadDialogueText();
			this.ShowMate();
		}, null, 1);
	}

	/// <summary>
	/// Each case clears the image of its own mateImageList entry once its exit ends, then calls
	/// HideDialogue; type 4 has no image to clear. Type 2 slides to leftGuideObject's x while
	/// keeping centerGuideObject's y.
	/// </summary>
	public void HideMate()
	{
		switch (this.animType)
		{
		case 0:
			this.mateImageList[this.animType].image = null;
			this.HideDialogue();
			break;
		case 1:
			this.mateImageList[this.animType].ChangeAlphaAnimation(0.6f, 0f, UIView.AnimationCurveOption.Linear, delegate
			{
				this.mateImageList[this.animType].image = null;
				this.HideDialogue();
			}, null, 1);
			this.mateImageList[this.animType].Redraw();
			break;
		case 2:
			this.mateImageList[this.animType].ChangePositionAnimation(0.2f, this.leftGuideObject.transform.localPosition.x, this.centerGuideObject.transform.localPosition.y, UIView.AnimationCurveOption.Linear, delegate
			{
				this.mateImageList[this.animType].image = null;
				this.HideDialogue();
			}, null, 1);
			break;
		case 3:
			this.mateImageList[this.animType].ChangeScaleAnimation(0.3f, 0f, 1f, UIView.AnimationCurveOption.Linear, delegate
			{
				this.mateImageList[this.animType].image = null;
				this.HideDialogue();
			}, null, 1);
			this.mateImageList[this.animType].Redraw();
			break;
		case 4:
			this.HideDialogue();
			break;
		case 5:
			this.mateImageList[this.animType].image = null;
			this.HideDialogue();
			break;
		case 6:
			this.mateImageList[this.animType].image = null;
			this.HideDialogue();
			break;
		}
	}

	/// <summary>
	/// Requires an Idle or Hide_End phase with no guide buttons showing, and an open touch gate.
	/// NextID 0 ends the dialogue; otherwise the id advances in place and the mate stays on screen.
	/// </summary>
	public void TapGestureRecognizer(UITapGestureRecognizer tgr)
	{
		if (!this.IsPossibleHideProgress())
		{
			return;
		}
		if (!this._isPossibleButtonTouch)
		{
			return;
		}
		this._isPossibleButtonTouch = false;
		if (Datatable.Inst.dtMateDialogue[this._dialogueId].NextID == 0)
		{
			this.HideGuideAnimation();
		}
		else
		{
			base.CancelInvoke("MiddleAnim");
			this.HideImoticon(1);
			this._dialogueId = Datatable.Inst.dtMateDialogue[this._dialogueId].NextID;
			this.ShowNextDialogueAnimation();
		}
	}

	/// <summary>
	/// Works like a screen tap but skips IsPossibleHideProgress, so it also responds while link
	/// buttons are shown or an animation is running.
	/// </summary>
	private void TouchCloseMate(UIButton btn)
	{
		if (!this._isPossibleButtonTouch)
		{
			return;
		}
		this._isPossibleButtonTouch = false;
		if (Datatable.Inst.dtMateDialogue[this._dialogueId].NextID == 0)
		{
			this.HideGuideAnimation();
		}
		else
		{
			base.CancelInvoke("MiddleAnim");
			this.HideImoticon(1);
			this._dialogueId = Datatable.Inst.dtMateDialogue[this._dialogueId].NextID;
			this.ShowNextDialogueAnimation();
		}
	}

	/// <summary>
	/// Works on the already advanced _dialogueId and hides, with staggered timing, the buttons
	/// whose link is unused in the new entry. The recentering and the following ShowGuideAnimation
	/// are chained to button 1's hide, so they run only when the new entry's Link1_Type is 0. The
	/// touch gate reopens at once, before those animations finish.
	/// </summary>
	private void ShowNextDialogueAnimation()
	{
		if (Datatable.Inst.dtMateDialogue[this._dialogueId].Link3_Type == 0)
		{
			this.guideButtonList[2].SetTitle(UIButton.UIControlState.Normal, string.Empty);
			this.guideButtonList[2].ChangeScaleAnimation(0.2f, 1f, 0f, UIView.AnimationCurveOption.Linear, delegate
			{
			}, null, 1);
		}
		if (Datatable.Inst.dtMateDialogue[this._dialogueId].Link2_Type == 0)
		{
			this.guideButtonList[1].SetTitle(UIButton.UIControlState.Normal, string.Empty);
			this.guideButtonList[1].ChangeScaleAnimation(0.4f, 1f, 0f, UIView.AnimationCurveOption.Linear, delegate
			{
			}, null, 1);
		}
		if (Datatable.Inst.dtMateDialogue[this._dialogueId].Link1_Type == 0)
		{
			this.guideButtonList[0].SetTitle(UIButton.UIControlState.Normal, string.Empty);
			this.guideButtonList[0].ChangeScaleAnimation(0.6f, 1f, 0f, UIView.AnimationCurveOption.Linear, delegate
			{
				this.MoveMateToCenterPosionAfterNextDialogue();
			}, null, 1);
		}
		this._isPossibleButtonTouch = true;
	}

	public void HideDialogue()
	{
		base.Invoke("InvokeHideDialogue", 0.3f);
	}

	/// <summary>
	/// The end delegate is copied and the field cleared before the call, so a delegate set during
	/// the callback is not wiped. The quest popup, the Hide_End phase, deactivation and the
	/// reopened touch gate all follow that callback.
	/// </summary>
	public void InvokeHideDialogue()
	{
		this.mateDialogueBoxView.ChangeScaleAnimation(0.3f, 0f, 0f, UIView.AnimationCurveOption.EaseOut, delegate
		{
			this.mateDialogueText.text = string.Empty;
			this.mateNameLabel.text = string.Empty;
			if (this._reactionEndDelegate != null)
			{
				Action reactionEndDelegate = this._reactionEndDelegate;
				this._reactionEndDelegate = null;
				reactionEndDelegate();
			}
			if (this._mateQuest != null)
			{
				this.ShowQuestGenPopup();
			}
			this._progressAnimateType = MateDialogueManager.ProgressAnimationType.Hide_End;
			base.gameObject.SetActive(false);
			this._isPossibleButtonTouch = true;
		}, null, 1);
	}

	private void ShowQuestGenPopup()
	{
		// SetQuestDesc runs as an argument before _mateQuest is cleared, so it still sees the
		// quest.
		Mate.Inst.MateQuestGenPopup(this._mateQuest, this.SetQuestDesc());
		this._mateQuest = null;
	}

	/// <summary>
	/// iType decides how iClearValue1 becomes a name: a lesson, spot, servant or item. Servant
	/// types leave the name empty when the id is missing, and unknown types yield an error string.
	/// The MissionTitle of the dtMateQuest row for iType is then formatted with iClearValue0 and
	/// that name as its two arguments; for example, type 61 with iClearValue0 of 3 fills the title
	/// with 3 and the item's name.
	/// </summary>
	private string SetQuestDesc()
	{
		string d = string.Empty;
		switch (this._mateQuest.iType)
		{
		case 22:
			d = DatatableManager.GetLessonName(this._mateQuest.iClearValue1);
			break;
		case 32:
			d = DatatableManager.GetSpotName(this._mateQuest.iClearValue1);
			break;
		case 42:
		case 43:
		case 52:
		case 54:
		case 56:
			if (Datatable.Inst.dtServant.ContainsKey(this._mateQuest.iClearValue1))
			{
				d = Datatable.Inst.dtServant[this._mateQuest.iClearValue1].Name;
			}
			break;
		case 61:
			d = DatatableManager.GetItemName(this._mateQuest.iClearValue1);
			break;
		default:
			d = "Error MateQuest.iType :" + this._mateQuest.iType;
			break;
		}
		return LSUIHandler.Inst.StringBuilderAppendFormat(Datatable.Inst.dtMateQuest[this._mateQuest.iType].MissionTitle, new object[]
		{
			this._mateQuest.iClearValue0,
			d
		});
	}

	private void TouchMateGuideButton(UIButton btn)
	{
		if (!this._isPossibleButtonTouch)
		{
			return;
		}
		this._isPossibleButtonTouch = false;
		// A marker of 0, 1 or 2 picks the Link1, Link2 or Link3 columns of the current entry.
		switch (btn.marker)
		{
		case 0:
			this.Link(Datatable.Inst.dtMateDialogue[this._dialogueId].Link1_Type, Datatable.Inst.dtMateDialogue[this._dialogueId].Link1_Value);
			break;
		case 1:
			this.Link(Datatable.Inst.dtMateDialogue[this._dialogueId].Link2_Type, Datatable.Inst.dtMateDialogue[this._dialogueId].Link2_Value);
			break;
		case 2:
			this.Link(Datatable.Inst.dtMateDialogue[this._dialogueId].Link3_Type, Datatable.Inst.dtMateDialogue[this._dialogueId].Link3_Value);
			break;
		}
	}

	/// <summary>
	/// Type 20 moves to NextID within the dialogue without hiding the emoticon. Any other type
	/// starts the full exit, reopens the touch gate and then hands type and value to
	/// MateQuestLink.LinkAction.
	/// </summary>
	private void Link(int type, int value)
	{
		if (type == 20)
		{
			base.CancelInvoke("MiddleAnim");
			this._dialogueId = Datatable.Inst.dtMateDialogue[this._dialogueId].NextID;
			this._guideProgress = false;
			this.ShowNextDialogueAnimation();
		}
		else
		{
			base.CancelInvoke("MiddleAnim");
			this.HideImoticon(1);
			this.HideGuideAnimation();
			this._guideProgress = false;
			this._isPossibleButtonTouch = true;
			MateQuestLink.LinkAction(type, value);
		}
	}

	/// <summary>
	/// A value of 0 leaves the bubble untouched. Values 1 to 16 set the matching two-digit
	/// matecondition sprite; any other value keeps the previous sprite but still opens the bubble.
	/// The condition image fades in only after the bubble scale finishes.
	/// </summary>
	public void ShowImoticon(int conditionType)
	{
		if (conditionType == 0)
		{
			return;
		}
		switch (conditionType)
		{
		case 1:
			this._leftConditionImageViews.SetTk2dImage("matecondition_01", null);
			break;
		case 2:
			this._leftConditionImageViews.SetTk2dImage("matecondition_02", null);
			break;
		case 3:
			this._leftConditionImageViews.SetTk2dImage("matecondition_03", null);
			break;
		case 4:
			this._leftConditionImageViews.SetTk2dImage("matecondition_04", null);
			break;
		case 5:
			this._leftConditionImageViews.SetTk2dImage("matecondition_05", null);
			break;
		case 6:
			this._leftConditionImageViews.SetTk2dImage("matecondition_06", null);
			break;
		case 7:
			this._leftConditionImageViews.SetTk2dImage("matecondition_07", null);
			break;
		case 8:
			this._leftConditionImageViews.SetTk2dImage("matecondition_08", null);
			break;
		case 9:
			this._leftConditionImageViews.SetTk2dImage("matecondition_09", null);
			break;
		case 10:
			this._leftConditionImageViews.SetTk2dImage("matecondition_10", null);
			break;
		case 11:
			this._leftConditionImageViews.SetTk2dImage("matecondition_11", null);
			break;
		case 12:
			this._leftConditionImageViews.SetTk2dImage("matecondition_12", null);
			break;
		case 13:
			this._leftConditionImageViews.SetTk2dImage("matecondition_13", null);
			break;
		case 14:
			this._leftConditionImageViews.SetTk2dImage("matecondition_14", null);
			break;
		case 15:
			this._leftConditionImageViews.SetTk2dImage("matecondition_15", null);
			break;
		case 16:
			this._leftConditionImageViews.SetTk2dImage("matecondition_16", null);
			break;
		}
		this.imoticonBubble.ChangeScaleAnimation(0.3f, 1f, 1f, UIView.AnimationCurveOption.Linear, delegate
		{
			this._leftConditionImageViews.ChangeAlphaAnimation(0.2f, 1f, UIView.AnimationCurveOption.Linear, null, null, 1);
		}, null, 1);
	}

	/// <summary>
	/// Only checks for 0, and the callers in this class pass 1. The image fades out first, then the
	/// bubble shrinks.
	/// </summary>
	public void HideImoticon(int conditionType)
	{
		if (conditionType == 0)
		{
			return;
		}
		this._leftConditionImageViews.ChangeAlphaAnimation(0.05f, 0f, UIView.AnimationCurveOption.Linear, delegate
		{
			this.imoticonBubble.ChangeScaleAnimation(0.05f, 1f, 0f, UIView.AnimationCurveOption.Linear, null, null, 1);
		}, null, 1);
	}

	/// <summary>
	/// During Dialogue_Show, Mate_Show or a running middle animation, this returns false and taps
	/// are ignored.
	/// </summary>
	public bool IsPossibleHideProgress()
	{
		return (this._progressAnimateType == MateDialogueManager.ProgressAnimationType.Idle || this._progressAnimateType == MateDialogueManager.ProgressAnimationType.Hide_End) && !this._guideProgress;
	}
}
