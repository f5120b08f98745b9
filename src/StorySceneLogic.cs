/*
 * Plays a scenario as a chain of entries from the scenario text table, starting at
 * LSUIHandler.Inst.scenarioTextID once login has finished. ShowDialog picks a dialog box by the
 * entry's box type, fills it, updates the servant portrait and the background, and records the
 * next entry id. Background taps finish the text being played, move to the next entry, or leave
 * the scene. Taps are ignored until the title intro animation completes. Leaving may first show a
 * satisfaction and review prompt, whose answer is saved to client data before going back three
 * scenes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class StorySceneLogic : SceneLogic
{
	[SerializeField]
	private UIImageView backgroundImage = null;
	[SerializeField]
	private UIImageView servantImage = null;

	[SerializeField]
	private GameObject[] dialogObjs = null;
	[SerializeField]
	private DialogBoxPlay[] dialogBoxPlays = null;

	[SerializeField]
	private UIImageView titleTopImage = null;
	[SerializeField]
	private UIImageView titleBottomImage = null;
	[SerializeField]
	private UIImageView titleBackImage = null;

	[SerializeField]
	private UILabel storyLabel = null;

	[SerializeField]
	private UILabel servantNameLabel = null;

	[SerializeField]
	private GameObject servantOnlyObject = null;

	[SerializeField]
	private GameObject pcOnlyObject = null;

	[SerializeField]
	private UIView textSkipImage = null;

	[SerializeField]
	private GameObject skipButton = null;

	/// <summary>
	/// These track the box currently on screen; ShowDialog uses them to hide or clear it when the
	/// next entry arrives.
	/// </summary>
	private GameObject curDialogObj = null;
	private DialogBoxPlay curDialogBoxPlay = null;
	private DialogBoxType curDialogBoxType;

	/// <summary>
	/// Stays false until the last step of the intro animation in LoadData, which blocks taps until
	/// then.
	/// </summary>
	private bool isEnableSkip = false;

	/// <summary>
	/// Lets consecutive servant lines with the same arousal id skip reloading the name and
	/// portrait.
	/// </summary>
	private int curServantArousalID = 0;
	/// <summary>
	/// Zero means the current entry has no successor, so the next finished tap leaves the scene.
	/// </summary>
	private int nextDialogID = 0;

	/// <summary>
	/// LoadData makes that call once login is done and the first entry is shown.
	/// </summary>
	public override bool IsAutoFinishLoadCall()
	{
		// Always Call SceneManager.Inst.FinishLoadScene();
		return false;
	}

	protected override void SceneInit()
	{
		base.SceneInit ();

		StartCoroutine( LoadData() );
	}

	protected override void ShowAnimation( Action endOfShowAnimation, Action endedShowAnimationEvent )
	{
		// The bars hidden here are shown again by HideAnimationAfterLodeNewScene when the scene is
		// left.
		endOfShowAnimation();
		TopBar.Inst.HideAnimation ();
		BottomBar.Inst.HideAnimation ();
	}

	protected override void HideAnimationAfterLodeNewScene( Action endOfHideAnimation )
	{
		endOfHideAnimation();
		TopBar.Inst.ShowAnimation ();
		BottomBar.Inst.ShowAnimation ();
	}

	IEnumerator LoadData()
	{
		// Waits frame by frame, first for the login manager to exist and then for login to finish,
		// before it reads scenario data.
		while(LoginManager.Inst == null)
		{
			yield return 0;
		}
		while(LoginManager.Inst.isLogin == false)
		{
			yield return 0;
		}

		dialogBoxPlays[0].SetTrimFlag(false);
		// Box 0 is the label that the intro below fades in, so its trim flag is set before the
		// first entry fills it.
		ShowDialog( LSUIHandler.Inst.scenarioTextID );

		float titleTopBottomAlphaDuration = 1.0f;
		float titleBackDuration = 0.3f;
		// The intro runs as a chain. The story label and title top fade in over 1s while the title
		// bottom fades in, then slides to y -100 over 0.5s. The back image then appears and grows
		// to 2.14 scale over 0.3s, and box 0's label fades in over 0.5s.
		storyLabel.ChangeAlphaAnimation (titleTopBottomAlphaDuration, 1.0f, UIView.AnimationCurveOption.Linear);
		titleTopImage.ChangeAlphaAnimation (titleTopBottomAlphaDuration, 1.0f, UIView.AnimationCurveOption.Linear);
		titleBottomImage.ChangeAlphaAnimation (titleTopBottomAlphaDuration, 1.0f, UIView.AnimationCurveOption.Linear, delegate() {
			titleBottomImage.ChangePositionAnimation(0.5f, 0.0f, -100.0f, UIView.AnimationCurveOption.Linear, delegate() {
				titleBackImage.gameObject.SetActive(true);
				titleBackImage.ChangeAlphaAnimation (titleBackDuration, 1.0f, UIView.AnimationCurveOption.Linear);
				titleBackImage.ChangeScaleAnimation(titleBackDuration, 2.14f, 2.14f, UIView.AnimationCurveOption.Linear);
				UILabel dialogLabel = dialogBoxPlays[0].GetComponent<UILabel>();
				dialogLabel.gameObject.SetActive(true);
				dialogLabel.ChangeAlphaAnimation(0.5f, 1.0f, UIView.AnimationCurveOption.Linear, delegate() {
					// Taps start to count only at the end of the intro chain.
					isEnableSkip = true;
				});
			});
		});
		textSkipImage.ChangeAlphaAnimation(1.0f, 0.0f, UIView.AnimationCurveOption.Linear, null, null, int.MaxValue);

		// Loading is reported as finished right away, while the intro animations are still
		// running.
		SceneManager.Inst.FinishLoadScene();
	}


	private void TappedBackgroundImage(UITapGestureRecognizer tapGestureRecognizer)
	{
		// Taps before any box is shown, or during the intro, do nothing.
		if(curDialogObj == null || isEnableSkip == false)
		{
			return;
		}

		// Order matters: a tap first completes text still being played, then advances, and only
		// then leaves.
		if(curDialogBoxPlay.IsPlaying() == true)
		{
			curDialogBoxPlay.ShowAllText();
		}
		else if(nextDialogID != 0)
		{
			ShowDialog(nextDialogID);
		}
		else
		{
			BackScene();
		}
	}

	private void TouchSkipButton(UIButton button)
	{
		BackScene();
	}

	private void BackScene()
	{
		// Coming from the story list goes back one scene and skips the review prompt.
		if (SceneManager.Inst.beforeSceneName == "StoryList")
		{
			SceneManager.Inst.BackSceneAsync(1);
			return;
		}

		// The prompt is considered only when isNHNFirstReview() is false, bReview is not yet set
		// and the user's spot is in the table.
		if (LSHandler.Inst.isNHNFirstReview() == false && LSHandler.Inst.clientData.bReview == false && Datatable.Inst.dtSpot.ContainsKey(LSHandler.Inst.user.idSpot))
		{
			var arrSpotObject = new List<_Datatable.Spot>(Datatable.Inst.dtSpot.Values);

			// prevSpot is the last spot whose NextID leads to the user's spot. prevSpots holds
			// spots in zones at least two below the current one; in zone 2 that means zones below
			// 1.
			_Datatable.Spot prevSpot = arrSpotObject.FindLast(obj => obj.NextID == LSHandler.Inst.user.idSpot);
			List<_Datatable.Spot> prevSpots = arrSpotObject.FindAll(obj => obj.ZoneID < Datatable.Inst.dtSpot[LSHandler.Inst.user.idSpot].ZoneID - 1);
			// The prompt appears when the user's spot lies in a higher area than the spot leading
			// into it, or when no spot is that far behind.
			if ((prevSpot != null && Datatable.Inst.dtZone[Datatable.Inst.dtSpot[LSHandler.Inst.user.idSpot].ZoneID].AreaID > Datatable.Inst.dtZone[prevSpot.ZoneID].AreaID) || prevSpots.Count <= 0)
			{
				// Each text comes from the UI text table by id, with an English fallback when the
				// id is missing.
				UIAlertView.ShowAlert(Datatable.Inst.dtUIText.ContainsKey(4200) ? Datatable.Inst.dtUIText[4200].Text : "How do you feel about Bravatia?", new string[] { Datatable.Inst.dtUIText.ContainsKey(4201) ? Datatable.Inst.dtUIText[4201].Text : "Happy", Datatable.Inst.dtUIText.ContainsKey(4202) ? Datatable.Inst.dtUIText[4202].Text : "Unhappy" }, delegate (UIAlertView happyView, int happyIndex)
				{
					if (happyIndex == 0)
					{
						UIAlertView.ShowAlert(Datatable.Inst.dtUIText.ContainsKey(4205) ? Datatable.Inst.dtUIText[4205].Text : "Write a Review", new string[] { Datatable.Inst.dtUIText.ContainsKey(4207) ? Datatable.Inst.dtUIText[4207].Text : "Now", Datatable.Inst.dtUIText.ContainsKey(4208) ? Datatable.Inst.dtUIText[4208].Text : "Later" }, delegate (UIAlertView reviewView, int reviewIndex)
						{
							if (reviewIndex == 0)
							{
								SceneManager.Inst.ShowLoadingView(0.3f);
								// The flag is set before saving so that it is stored, and is
								// cleared again if the save fails, which lets the prompt come
								// back.
								LSHandler.Inst.clientData.bReview = true;
								LSHandler.Inst.doClientDataSet(delegate (object err)
								{
									SceneManager.Inst.HideLoadingView();
									if (err == null)
									{
										if (Datatable.Inst.dtUIText.ContainsKey(4210))
										{
											// The link opens only when text 4210 exists; the scene
											// goes back either way after a successful save.
											Application.OpenURL(Datatable.Inst.dtUIText[4210].Text);
										}
										// Every successful exit clears the cached "MapSpots" scene
										// data before it steps back three scenes.
										LSUIHandler.Inst.dicSceneData.Remove("MapSpots");
										SceneManager.Inst.BackSceneAsync(3);
									}
									else
									{
										SSAlertView.ShowConfirmAlertView((string)err, null);
										LSHandler.Inst.clientData.bReview = false;
									}
								});
							}
							else
							{
								LSUIHandler.Inst.dicSceneData.Remove("MapSpots");
								SceneManager.Inst.BackSceneAsync(3);
							}
						});
					}
					else
					{
						// An unhappy answer also marks the review as done after confirmation, so
						// the prompt does not return once the save succeeds.
						SSAlertView.ShowConfirmAlertView(UIText.REVIEW_DISSATISFACTION_COMMENT, delegate (UIAlertView reviewView)
						{
							LSHandler.Inst.clientData.bReview = true;
							SceneManager.Inst.ShowLoadingView(0.3f);
							LSHandler.Inst.doClientDataSet(delegate (object obj)
							{
								SceneManager.Inst.HideLoadingView();
								if (obj == null)
								{
									LSUIHandler.Inst.dicSceneData.Remove("MapSpots");
									SceneManager.Inst.BackSceneAsync(3);
								}
								else
								{
									SSAlertView.ShowConfirmAlertView((string)obj, null);
									LSHandler.Inst.clientData.bReview = false;
								}
							});
						});
					}
				});
				return;
			}
		}

		// This runs when no review prompt is shown; the prompt's callbacks navigate on their own.
		LSUIHandler.Inst.dicSceneData.Remove("MapSpots");
		SceneManager.Inst.BackSceneAsync(3);
	}

	private void ShowDialog( int dialogID )
	{
		// An unknown id leaves the screen and nextDialogID unchanged, so the next finished tap
		// repeats the same decision.
		if( Datatable.Inst.dtScenarioText.ContainsKey(dialogID) == false )
		{
			return;
		}

		_Datatable.ScenarioText curDialog = Datatable.Inst.dtScenarioText[dialogID];

		nextDialogID = curDialog.NextID;

		// The type number is also the index into dialogObjs and dialogBoxPlays.
		int dialogBoxTypeNumber = curDialog.DialogBoxType;
		DialogBoxType dialogBoxType = (DialogBoxType)dialogBoxTypeNumber;

		if (dialogBoxType == DialogBoxType.Title)
		{
			int chapter = curDialog.Chapter;
			// A title for the client's current chapter, reached straight from battle, triggers the
			// check for having cleared the last available spot.
			if (chapter == LSHandler.Inst.clientData.storyChapter && SceneManager.Inst.beforeSceneName == "Battle")
			{
				CheckLastStory();
			}
			storyLabel.text = DatatableManager.GetUIText(UIText.STORY_NUMBER) + " " + chapter.ToString();
		}

		if( curDialogObj != null )
		{
			// The old box is cleared and hidden unless a narration entry follows a box that is not
			// a title; only then do both stay visible.
			if (curDialogBoxType == DialogBoxType.Title || dialogBoxType != DialogBoxType.Narration)
			{
				if (curDialogBoxPlay != null)
				{
					curDialogBoxPlay.ClearText();
				}
				curDialogObj.SetActive(false);
			}
		}

		// A type number out of range shows no box, but the servant and background steps below
		// still run.
		if( dialogBoxTypeNumber >= 0 && dialogBoxTypeNumber < dialogObjs.Length )
		{
			curDialogObj = dialogObjs[dialogBoxTypeNumber];
			curDialogObj.SetActive(true);
			curDialogBoxType = dialogBoxType;

			if( dialogBoxTypeNumber < dialogBoxPlays.Length )
			{
				curDialogBoxPlay = dialogBoxPlays[dialogBoxTypeNumber];
				curDialogBoxPlay.setData( curDialog.Script );

				// Title text appears at once instead of being played out.
				if ( dialogBoxType == DialogBoxType.Title )
				{
					curDialogBoxPlay.ShowAllText();
				}
			}

			if( dialogBoxType == DialogBoxType.ServantDialog )
			{
				servantOnlyObject.SetActive( true );
				pcOnlyObject.SetActive( false );
			}
			else if( dialogBoxType == DialogBoxType.PCDialog )
			{
				servantOnlyObject.SetActive( false );
				pcOnlyObject.SetActive( true );
			}
			else
			{
				// Other types hide the PC-only object but leave the servant-only object as it was.
				pcOnlyObject.SetActive( false );
			}

			// The skip hint and skip button show for every type except Title; the comparison
			// avoids calling SetActive when nothing changes.
			if ( textSkipImage.gameObject.activeSelf != ( dialogBoxType != DialogBoxType.Title ) )
			{
				textSkipImage.gameObject.SetActive( dialogBoxType != DialogBoxType.Title );
			}
			if( skipButton.activeSelf != ( dialogBoxType != DialogBoxType.Title ) )
			{
				skipButton.SetActive( dialogBoxType != DialogBoxType.Title );
			}
		}

		if( dialogBoxType == DialogBoxType.ServantDialog && curServantArousalID != curDialog.ServantArousalID )
		{
			curServantArousalID = curDialog.ServantArousalID;

			if( Datatable.Inst.dtServantArousal.ContainsKey( curDialog.ServantArousalID ) )
			{
				_Datatable.ServantArousal curServantArousal = Datatable.Inst.dtServantArousal[curDialog.ServantArousalID];

				// For example, Type 2, TypeID 15 and VariationID 3 give the servant id 20,015,030.
				int servantID = curServantArousal.Type * 10000000 + curServantArousal.TypeID * 1000 + curServantArousal.VariationID * 10;
				if( Datatable.Inst.dtServant.ContainsKey( servantID ) )
				{
					servantNameLabel.text = Datatable.Inst.dtServant[servantID].Name;
				}
				else
				{
					servantNameLabel.text = string.Empty;
				}

				// The texture loads asynchronously, and the portrait changes when the callback
				// runs.
				ResourceManager.Inst.LoadTexture (curServantArousal.BattleImage, delegate (Texture tex) {
					servantImage.image = tex;
				});
			}
		}

		// Without a named image the previous background stays.
		if( curDialog.BackImage != null && curDialog.BackImage != string.Empty )
		{
			ResourceManager.Inst.LoadTexture( curDialog.BackImage, delegate( Texture tex ) {
				backgroundImage.image = tex;
			} );
		}
	}

	/// <summary>
	/// Sets needClearAllSpotPopup when the user has gone past the final available spot. This is
	/// true when that spot has no successor and the user is on it with at least one repeat, or when
	/// the user is on the spot that follows it.
	/// </summary>
	private void CheckLastStory()
	{
		_Datatable.Spot lastSpot = GetOnServiceLastSpot();
		LSHandler.User user = LSHandler.Inst.user;
		if ((lastSpot.NextID == 0 && user.idSpot == lastSpot.ID && user.iSpotRepeat >= 1) || (lastSpot.NextID != 0 && user.idSpot == lastSpot.NextID))
		{
			LSUIHandler.Inst.needClearAllSpotPopup = true;
		}
	}
	/// <summary>
	/// Picks the highest-id area with OpenService() above 0, then that area's highest-id zone. It
	/// follows the NextID chain from the zone's start spot while the chain stays in that zone. It
	/// returns the last spot reached, or null when none is found.
	/// </summary>
	private _Datatable.Spot GetOnServiceLastSpot()
	{
		int latestArea = 0;
		foreach (_Datatable.Area area in Datatable.Inst.dtArea.Values)
		{
			if (area.OpenService() > 0)
			{
				if (latestArea < area.ID)
				{
					latestArea = area.ID;
				}
			}
		}

		int latestZone = 0;
		int zoneSpotStartID = 0;
		foreach (_Datatable.Zone zone in Datatable.Inst.dtZone.Values)
		{
			if (zone.AreaID == latestArea)
			{
				if (latestZone < zone.ID)
				{
					latestZone = zone.ID;
					zoneSpotStartID = zone.StartSpotID;
				}
			}
		}

		int lastSpot = 0;
		int spotID = zoneSpotStartID;
		// The walk stops at a missing id, at a spot in another zone, or at NextID 0. From start
		// 501, the chain 502 then 503, whose NextID is 601 in the next zone, ends with 503.
		while (Datatable.Inst.dtSpot.ContainsKey(spotID))
		{
			_Datatable.Spot spot = Datatable.Inst.dtSpot[spotID];
			if (latestZone != spot.ZoneID)
			{
				break;
			}
			else if (spot.NextID == 0)
			{
				lastSpot = spotID;
				break;
			}
			else
			{
				lastSpot = spotID;
				spotID = spot.NextID;
			}
		}

		if (Datatable.Inst.dtSpot.ContainsKey(lastSpot))
		{
			return Datatable.Inst.dtSpot[lastSpot];
		}

		return null;
	}
}
