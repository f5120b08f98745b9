/*
 * Runs the popup for founding a club. The player types a club name on the on-screen keyboard, and
 * the make button either creates the club or, if the club-opening item is missing, sends the
 * player to the atelier. ShowPopUp resets the labels in CustomInit, then
 * CheckClubMakingContidition sets the button title, the tip and the disabled state from item
 * stock, lesson grade, name length and the text-filtering table. Update polls the keyboard every
 * frame, copying and trimming its text into NamingLabel and checking again once input is done. The
 * button handler repeats these checks before it sends the create request.
 */
using System.Collections.Generic;
using UnityEngine;

public class ClubMakingPopupLogic : MonoBehaviour
{
	[SerializeField]
	UILabel PlaceholderLabel;
	[SerializeField]
	UILabel NamingLabel;
	[SerializeField]
	UILabel TipLabel;
	[SerializeField]
	UIButton ClubMakingButton;
	[SerializeField]
	ItemThumbnail itemThumbnail;
	[SerializeField]
	UILabel CountLabel;
	[SerializeField]
	UIView PopupView;

	/// <summary>
	/// Set only by TouchNamingLabel, so it stays null until the first tap on the name, and Update
	/// skips all keyboard handling until then.
	/// </summary>
	TouchScreenKeyboard keyboard;

	public delegate void TouchButtonDelegateMethod(int buttonIndex);
	/// <summary>
	/// Given to ShowPopUp and called with the button's marker only after the club is created and
	/// its guild details have loaded.
	/// </summary>
	TouchButtonDelegateMethod touchButtonDelegate = null;

	List<LSHandler.Item> _itemList = null;

	/// <summary>
	/// Set false while the keyboard is showing, which lets the done block in
	/// CheckKeyboardLabelLimit run. It is set true by CustomInit and whenever a length or filter
	/// alert is raised, so the same alert does not fire again on later frames while keyboard.done
	/// stays true.
	/// </summary>
	bool isCheckedFiltering = true;

	public void ShowPopUp(TouchButtonDelegateMethod touchDelegate = null)
	{
		// CustomInit must run first because the check below reads NamingLabel.text, which
		// CustomInit clears to empty.
		CustomInit();
		CheckClubMakingContidition();
		touchButtonDelegate = touchDelegate;
		AnimationEffect.PopupShowAnimation( PopupView, null );
	}
	void CustomInit()
	{
		isCheckedFiltering = true;

		TipLabel.text = DatatableManager.GetUIText( UIText.CLUB_MAKING_MAKING_CONDITION );
		ClubMakingButton.SetTitle( UIControl.UIControlState.Normal, DatatableManager.GetUIText( UIText.CLUB_MAKING_TOKEN_BUTTON ) );
		ClubMakingButton.SetTitle( UIControl.UIControlState.Disabled, DatatableManager.GetUIText( UIText.CLUB_MAKING_TOKEN_BUTTON ) );
		ClubMakingButton.isDisabled = false;
		PlaceholderLabel.gameObject.SetActive( true );
		NamingLabel.gameObject.SetActive( false );
		NamingLabel.text = string.Empty;
		CountLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat( "{0} / {1}", NamingLabel.text.Length, LSUIHandler.maxClubNamingLength );
		// The thumbnail is cleared here because CheckClubMakingContidition fills it only when the
		// opening item is held.
		itemThumbnail.itemButton.SetTexture( UIControl.UIControlState.Normal, null );
	}

	/// <summary>
	/// Branches on whether the player holds at least one ClubOpenItemID. Without the item, the
	/// button shows the token title and is disabled only when the recipe exists and the lesson-3
	/// grade is below its LessonGrade. With the item, the button is disabled when the name length
	/// is outside [min, max] or the name contains any filtered entry.
	/// </summary>
	void CheckClubMakingContidition()
	{
		TipLabel.text = DatatableManager.GetUIText( UIText.CLUB_MAKING_MAKING_CONDITION );
		// Copies the item dictionary's values into a list so FindIndex can search them.
		_itemList = new List<LSHandler.Item>( LSHandler.Inst.items.Values );
		int findIndex = _itemList.FindIndex( ( LSHandler.Item obj )=>
		{
			return obj.idItem == ClubSetting.Inst.ClubOpenItemID && obj.iCount > 0;
		});

		if ( findIndex < 0 )
		{
			ClubMakingButton.SetTitle( UIControl.UIControlState.Normal, DatatableManager.GetUIText( UIText.CLUB_MAKING_TOKEN_BUTTON ) );
			ClubMakingButton.SetTitle( UIControl.UIControlState.Disabled, DatatableManager.GetUIText( UIText.CLUB_MAKING_TOKEN_BUTTON ) );
			if ( NamingLabel.text.Length >= LSUIHandler.minClubNamingLength && NamingLabel.text.Length <= LSUIHandler.maxClubNamingLength )
			{
				TipLabel.text = DatatableManager.GetUIText( UIText.CLUB_MAKING_NO_ITEM );
			}

			LSHandler.Lesson atelierLesson = LSHandler.Inst.GetLesson( 3 );
			// A missing lesson 3 counts as grade 0. For example, with recipe LessonGrade 2 and no
			// lesson, the no-recipe tip is appended and the button is disabled.
			int grade = (atelierLesson != null) ? atelierLesson.iGrade : 0;
			if (Datatable.Inst.dtRecipe.ContainsKey(ClubSetting.Inst.ClubOpenItem_RecipeID) && grade < Datatable.Inst.dtRecipe [ClubSetting.Inst.ClubOpenItem_RecipeID].LessonGrade) {
				TipLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat( "{0}\n{1}", TipLabel.text, DatatableManager.GetUIText( UIText.CLUB_MAKING_NO_RECIPE ) );
			}
			ClubMakingButton.isDisabled = Datatable.Inst.dtRecipe.ContainsKey(ClubSetting.Inst.ClubOpenItem_RecipeID) && grade < Datatable.Inst.dtRecipe [ClubSetting.Inst.ClubOpenItem_RecipeID].LessonGrade;
		}
		else
		{
			itemThumbnail.SetData( ClubSetting.Inst.ClubOpenItemID );
			ClubMakingButton.SetTitle( UIControl.UIControlState.Normal, DatatableManager.GetUIText( UIText.CLUB_MAKING_MAKING_BUTTON ) );
			ClubMakingButton.SetTitle( UIControl.UIControlState.Disabled, DatatableManager.GetUIText( UIText.CLUB_MAKING_MAKING_BUTTON ) );
			if ( NamingLabel.text.Length < LSUIHandler.minClubNamingLength || NamingLabel.text.Length > LSUIHandler.maxClubNamingLength )
			{
				TipLabel.text = DatatableManager.GetUIText( UIText.CLUB_MAKING_NO_NAMING );
			}
			ClubMakingButton.isDisabled = 
				NamingLabel.text.Length < LSUIHandler.minClubNamingLength || NamingLabel.text.Length > LSUIHandler.maxClubNamingLength
			||	Datatable.Inst.dtTextFiltering.FindIndex( ( _Datatable.TextFiltering obj ) => { return NamingLabel.text.Contains( obj.Text ); } ) >= 0;
		}
	}

	void Update()
	{
		CheckKeyboardLabelLimit ();
	}

	void CheckKeyboardLabelLimit()
	{
		if ( keyboard != null && TouchScreenKeyboard.visible == true )
		{
			isCheckedFiltering = false;
			PlaceholderLabel.gameObject.SetActive(false);
			NamingLabel.gameObject.SetActive(true);
			// Overlong input is cut in both the keyboard and the label. For example, with a max of
			// 10 and 12 characters typed, the first 10 are kept.
			if ( keyboard.text.Length > LSUIHandler.maxClubNamingLength )
			{
				keyboard.text = NamingLabel.text = keyboard.text.Substring( 0, LSUIHandler.maxClubNamingLength );
			}
			else
			{
				NamingLabel.text = keyboard.text;
			}
			CountLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat( "{0} / {1}", NamingLabel.text.Length, LSUIHandler.maxClubNamingLength );
		}

		if ( keyboard != null && keyboard.done == true && isCheckedFiltering == false )
		{
			// Both checks can pass on the same frame, so a short name that also contains a
			// filtered entry raises two alerts.
			if ( NamingLabel.text.Length < LSUIHandler.minClubNamingLength )
			{
				isCheckedFiltering = true;
				SSAlertView.ShowConfirmAlertView( UIText.CLUB_MAKING_NAMING_COUNT_CONDITION );
			}

			if ( Datatable.Inst.dtTextFiltering.FindIndex( ( _Datatable.TextFiltering obj ) => { return NamingLabel.text.Contains( obj.Text ); } ) >= 0 )
			{
				isCheckedFiltering = true;
				SSAlertView.ShowConfirmAlertView( UIText.CLUB_SETTING_NAMING_DESC );
			}

			CountLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat( "{0} / {1}", NamingLabel.text.Length, LSUIHandler.maxClubNamingLength );
			// Refreshes the button and tip from the final name once input is done.
			CheckClubMakingContidition();
		}
	}

	void TouchNamingLabel( UITapGestureRecognizer tapGestureRecognizer )
	{
		if ( TouchScreenKeyboard.visible == false )
		{
			// Opens only when no keyboard is visible and is seeded with the current name. The
			// alert callbacks in TouchClubMakingButton call this with null to reopen input after a
			// rejected name.
			keyboard = TouchScreenKeyboard.Open( NamingLabel.text, TouchScreenKeyboardType.Default, false, false, false, false, string.Empty );
			
			keyboard.text = NamingLabel.text;
		}
	}

	void TouchClubMakingButton(UIButton button)
	{
		// Taps are ignored while the keyboard is up, so a half-typed name is never submitted.
		if ( TouchScreenKeyboard.visible == true)
		{
			return;
		}

		if ( ClubMineLogic.CheckAndLoadClubMineFromOtherScene() == true )
		{
			return;
		}

		_itemList = new List<LSHandler.Item>( LSHandler.Inst.items.Values );
		int findIndex = _itemList.FindIndex( ( LSHandler.Item obj )=>
			{
				return obj.idItem == ClubSetting.Inst.ClubOpenItemID && obj.iCount > 0;
			});

		// Without the item, a tap only navigates to the atelier item tab, and only when the recipe
		// exists and the grade meets its LessonGrade. Otherwise nothing happens, which matches the
		// disabled state set earlier.
		if ( findIndex < 0 )
		{
			LSHandler.Lesson atelierLesson = LSHandler.Inst.GetLesson( 3 );
			int grade = (atelierLesson != null) ? atelierLesson.iGrade : 0;
			if (Datatable.Inst.dtRecipe.ContainsKey(ClubSetting.Inst.ClubOpenItem_RecipeID) && grade >= Datatable.Inst.dtRecipe [ClubSetting.Inst.ClubOpenItem_RecipeID].LessonGrade) {
				HidePopUp(()=>
				{
					LSUIHandler.Inst.atelierTabType = AtelierTabType.Item;
					SceneManager.Inst.LoadSceneAsync("Atelier");
				});
			}
		}
		else
		{
			if ( NamingLabel.text.Length < LSUIHandler.minClubNamingLength )
			{
				SSAlertView.ShowConfirmAlertView( UIText.CLUB_MAKING_NAMING_COUNT_CONDITION, (UIAlertView alertView)=>
				{
					TouchNamingLabel(null);
				});

				return;
			}

			if ( Datatable.Inst.dtTextFiltering.FindIndex( ( _Datatable.TextFiltering obj ) => { return NamingLabel.text.Contains( obj.Text ); } ) >= 0 )
			{
				SSAlertView.ShowConfirmAlertView( UIText.CLUB_SETTING_NAMING_DESC, (UIAlertView alertView)=>
				{
					TouchNamingLabel(null);
				});
				return;
			}

			// The loading view shown here is hidden on every response path below.
			SceneManager.Inst.ShowLoadingView( 0.3f );

			// A null result means success and triggers a guild detail fetch for the user's
			// uidGuild. A non-null result is an error string shown in an alert.
			LSHandler.Inst.doGuildCreate( NamingLabel.text, ( object obj )=>
			{
				if( obj == null)
				{
					LSHandler.Inst.doGuildInfoDetail( LSHandler.Inst.user.uidGuild, ( object info )=>
						{
							SceneManager.Inst.HideLoadingView();
							if ( info == null )
							{
								if( touchButtonDelegate != null )
								{
									touchButtonDelegate(button.marker);
								}
								HidePopUp();
							}
							else
							{
								SSAlertView.ShowConfirmAlertView((string)info);
							}
						});
				}
				else
				{
					SceneManager.Inst.HideLoadingView();
					SSAlertView.ShowConfirmAlertView((string)obj);
				}
			});
		}
	}

	void HidePopUp(System.Action endOfAnimation = null)
	{
		// CustomInit runs after the hide animation, so the next ShowPopUp starts with an empty
		// name. The follow-up action runs after that reset.
		AnimationEffect.PopupHideAnimation( PopupView, ()=>
			{
				CustomInit();
				if ( endOfAnimation != null )
				{
					endOfAnimation();
				}
			});
	}

	void HidePopUp()
	{
		HidePopUp( null );
	}

	void TouchBackgroundImageView( UITapGestureRecognizer tapGestureRecognizer )
	{
		// A background tap while typing is ignored, so dismissing the keyboard does not also close
		// the popup.
		if ( keyboard != null && TouchScreenKeyboard.visible == true )
		{
			return;
		}

		HidePopUp();
	}
}
