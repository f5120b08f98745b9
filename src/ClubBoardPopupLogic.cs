/*
 * Drives one reusable popup that shows a board post, a club log entry or the club notice, and lets
 * the user write, delete or submit. Each Show method fills the labels, chooses the visible buttons
 * and stores a marker on each; TouchPopupButton dispatches on that marker (0 write, 1 delete, 2
 * notice, 3 close). Server actions treat a null reply as success, hide the popup, then report a
 * ButtonType through the callback stored by the last Show call. _isWrite stops a tap on the popup
 * from closing it while editing.
 */
using UnityEngine;

public class ClubBoardPopupLogic : MonoBehaviour
{
	public enum ButtonType
	{
	GuildBoardWrite,
	GuildBoardDelete,
	GuildNoticeWrite,
	GuildBoardClose,
	}
	/// <summary>
	/// Callback type through which callers learn which action finished.
	/// </summary>
	public delegate void TouchButtonDelegateMethod(ClubBoardPopupLogic.ButtonType buttonType);

	[SerializeField]	UIView BackgroundImageView;
	[SerializeField]	UILabel TitleLabel;
	[SerializeField]	UILabel NamingLabel;
	[SerializeField]	UILabel DateLabel;
	[SerializeField]	ScrollableLabelView ClubBoardContentsLabelView;
	[SerializeField]	UIButton LeftButton;
	[SerializeField]	UIButton RightButton;
	[SerializeField]	UIButton CenterButton;

	[SerializeField]	ClubPointPopupLogic clubPointPopupLogic;
	[SerializeField]	UIView PopUpView;

	/// <summary>
	/// Set by ShowPopUp and ShowNoticePopup; ShowBoardLogPopup leaves it unchanged.
	/// </summary>
	TouchButtonDelegateMethod touchButtonDelegate;

	/// <summary>
	/// Post being shown; the delete handler reads its uidUser and uidGuildBoard.
	/// </summary>
	LSHandler.GuildBoard currentData = new LSHandler.GuildBoard();
	LSHandler.GuildLog currentLogData = new LSHandler.GuildLog();
	/// <summary>
	/// True in editing modes; sets the content view's editable flag and blocks TapPopupView from
	/// closing.
	/// </summary>
	bool _isWrite = false;

	void Awake()
	{
		// A tap on the content view raises the popup to y 120 through MoveUpPopUpView.
		ClubBoardContentsLabelView.tapInputLabelDelegate = TapClubBoardContentsView;
	}

	public void ShowNoticePopup(string notice, TouchButtonDelegateMethod touchDelegate = null)
	{
		// The notice popup is always editable and hides the author and date.
		_isWrite = true;
		NamingLabel.gameObject.SetActive (false);
		DateLabel.gameObject.SetActive (false);
		ClubBoardContentsLabelView.Init (notice, LSUIHandler.maxClubBoardContentsLength, false, _isWrite);
		// Each UI text lookup falls back to the English literal when its key is missing.
		TitleLabel.text = Datatable.Inst.dtUIText.ContainsKey (5411) ? Datatable.Inst.dtUIText [5411].Text : "Notice";
		LeftButton.gameObject.SetActive (true);
		RightButton.gameObject.SetActive (true);
		CenterButton.gameObject.SetActive (false);
		LeftButton.SetTitle (UIControl.UIControlState.Normal, Datatable.Inst.dtUIText.ContainsKey(5403) ? Datatable.Inst.dtUIText[5403].Text : "Submit");
		RightButton.SetTitle (UIControl.UIControlState.Normal, Datatable.Inst.dtUIText.ContainsKey(5404) ? Datatable.Inst.dtUIText[5404].Text : "Close");
		// Markers choose the action in TouchPopupButton: 2 submits the notice, 3 closes.
		LeftButton.marker = 2;
		RightButton.marker = 3;
		BackgroundImageView.height = 618;
		touchButtonDelegate = touchDelegate;
		AnimationEffect.PopupShowAnimation (PopUpView, null);
	}

	public void ShowBoardLogPopup(LSHandler.GuildLog data = null)
	{
		// The title is set only when its key exists; otherwise the previous title stays.
		if(Datatable.Inst.dtUIText.ContainsKey (5416)) {
			TitleLabel.text = Datatable.Inst.dtUIText [5416].Text;
		}

		gameObject.SetActive (true);
		currentLogData = data != null ? data : new LSHandler.GuildLog();
		_isWrite = data == null;
		LSHandler.GuildInfo guildInfo = LSHandler.Inst.guildInfoDetails[LSHandler.Inst.user.uidGuild].guild;
		NamingLabel.gameObject.SetActive (true);
		// Log entries show the guild's name as author; with null data the user's own name is
		// shown.
		NamingLabel.text = data != null ? guildInfo.sName : LSHandler.Inst.user.sName;
		DateLabel.gameObject.SetActive (!_isWrite);
		if(!_isWrite) {
			DateLabel.text = LSUIHandler.Inst.GetBoardFullDate (data.dCreate);
		}
		// Write mode passes the length limit; read mode passes -1.
		ClubBoardContentsLabelView.Init (getLogText(data), _isWrite ? LSUIHandler.maxClubBoardContentsLength : -1, false, _isWrite);
		LeftButton.gameObject.SetActive (false);
		RightButton.gameObject.SetActive (false);
		CenterButton.gameObject.SetActive (true);
		CenterButton.SetTitle (UIControl.UIControlState.Normal, Datatable.Inst.dtUIText.ContainsKey(5402) ? Datatable.Inst.dtUIText[5402].Text : "Close");
		CenterButton.marker = 3;
		BackgroundImageView.height = 618;
		AnimationEffect.PopupShowAnimation (PopUpView, null);
	}
	/// <summary>
	/// Without sType, returns the creation value as text. Otherwise the club log table's
	/// ParameterCount decides how many of d0 and d1 are formatted into the template; counts other
	/// than 0, 1 and 2 give an empty string.
	/// </summary>
	public string getLogText(LSHandler.GuildLog data) {
		Debug.LogWarning (data.sType);
		if(data.sType == null) {
			return data.dCreate.ToString ();
		} else if(Datatable.Inst.dtClubLogText [data.sType].ParameterCount == 1) {
			return LSUIHandler.Inst.StringBuilderAppendFormat (Datatable.Inst.dtClubLogText [data.sType].Text, data.d0);
		} else if(Datatable.Inst.dtClubLogText [data.sType].ParameterCount == 2) {
			return LSUIHandler.Inst.StringBuilderAppendFormat (Datatable.Inst.dtClubLogText [data.sType].Text, data.d0, data.d1);
		} else if(Datatable.Inst.dtClubLogText [data.sType].ParameterCount == 0) {
			return Datatable.Inst.dtClubLogText[data.sType].Text;
		}
		return string.Empty;
	}
	public void ShowPopUp(LSHandler.GuildBoard data = null, TouchButtonDelegateMethod touchDelegate = null)
	{
		// Null data means composing a new post: empty content, the user's own name, no date, and
		// Submit and Close with markers 0 and 3.
		currentData = data != null ? data : new LSHandler.GuildBoard();
		_isWrite = data == null;
		NamingLabel.gameObject.SetActive (true);
		NamingLabel.text = data != null ? data.sName : LSHandler.Inst.user.sName;
		DateLabel.gameObject.SetActive (!_isWrite);
		if(!_isWrite) {
			DateLabel.text = LSUIHandler.Inst.GetBoardFullDate (data.dCreate);
		}
		ClubBoardContentsLabelView.Init (data != null ? data.sContent : string.Empty, _isWrite ? LSUIHandler.maxClubBoardContentsLength : -1, false, _isWrite);
		if(!_isWrite) {
			TitleLabel.text = Datatable.Inst.dtUIText.ContainsKey(5405) ? Datatable.Inst.dtUIText[5405].Text : "Contents";
			// Only the post's author gets Delete (marker 1) and Close; other readers get a single
			// centre Close.
			if(currentData.uidUser == LSHandler.Inst.user.uidUser) {
				LeftButton.gameObject.SetActive (true);
				RightButton.gameObject.SetActive (true);
				CenterButton.gameObject.SetActive (false);
				LeftButton.SetTitle (UIControl.UIControlState.Normal, Datatable.Inst.dtUIText.ContainsKey(5401) ? Datatable.Inst.dtUIText[5401].Text : "Delete");
				RightButton.SetTitle (UIControl.UIControlState.Normal, Datatable.Inst.dtUIText.ContainsKey(5402) ? Datatable.Inst.dtUIText[5402].Text : "Close");
				LeftButton.marker = 1;
				RightButton.marker = 3;
				BackgroundImageView.height = 618;
			} else {
				LeftButton.gameObject.SetActive (false);
				RightButton.gameObject.SetActive (false);
				CenterButton.gameObject.SetActive (true);
				CenterButton.SetTitle (UIControl.UIControlState.Normal, Datatable.Inst.dtUIText.ContainsKey(5402) ? Datatable.Inst.dtUIText[5402].Text : "Close");
				CenterButton.marker = 3;
				BackgroundImageView.height = 618;
			}
		} else {
			TitleLabel.text = Datatable.Inst.dtUIText.ContainsKey(5406) ? Datatable.Inst.dtUIText[5406].Text : "Write";
			LeftButton.gameObject.SetActive (true);
			RightButton.gameObject.SetActive (true);
			CenterButton.gameObject.SetActive (false);
			LeftButton.SetTitle (UIControl.UIControlState.Normal, Datatable.Inst.dtUIText.ContainsKey(5403) ? Datatable.Inst.dtUIText[5403].Text : "Submit");
			RightButton.SetTitle (UIControl.UIControlState.Normal, Datatable.Inst.dtUIText.ContainsKey(5404) ? Datatable.Inst.dtUIText[5404].Text : "Close");
			LeftButton.marker = 0;
			RightButton.marker = 3;
			BackgroundImageView.height = 618;
		}
		touchButtonDelegate = touchDelegate;
		AnimationEffect.PopupShowAnimation (PopUpView, null);
	}


	void TapClubBoardContentsView(UITapGestureRecognizer tapGestureRescognizer)
	{
		MoveUpPopUpView();
	}

	/// <summary>
	/// Moves only from y 0 to 120, and MoveDownPopUpView only from 120 to 0, so repeated taps don't
	/// stack offsets.
	/// </summary>
	void MoveUpPopUpView()
	{
		Vector3 popupPosition = PopUpView.transform.localPosition;	
		if(popupPosition.y == 0 ) {
			PopUpView.ChangePositionAnimation (0.3f, popupPosition.x, 120);
		}
	}

	void MoveDownPopUpView()
	{
		Vector3 popupPosition = PopUpView.transform.localPosition;	
		if(popupPosition.y == 120) {
			PopUpView.ChangePositionAnimation (0.3f, popupPosition.x, 0);
		}
	}

	void TouchPopupButton(UIButton button)
	{
		// Touches are ignored while the on-screen keyboard is visible, and when the club menu
		// check returns true.
		if(TouchScreenKeyboard.visible) {
			return;
		}

		if(ClubMenuLogic.CheckAndLoadClubMenuFromOtherScene()) {
			return;
		}
		switch (button.marker) {	
			case 0:	//Guild Board Write
				TouchGuildBoardWriteButton (button);
				break;
			case 1:	//Guild Board Delete
				TouchGuildBoardDeleteButton (button);
				break;
			case 2: //Guild Notice Write
				TouchGuildNoticeWriteButton (button);
				break;
			case 3:	//Close
				TouchCloseButton (button);
				break;
			}
	}

	void TouchGuildBoardWriteButton (UIButton button)
	{
		// Empty content is rejected before any request is sent.
		if(ClubBoardContentsLabelView.text.Length <= 0) {
			SSAlertView.ShowConfirmAlertView (UIText.CLUB_BOARD_WRITE_NO_CONTENTS);
			return;
		}

		SceneManager.Inst.ShowLoadingView (0.3f);
		LSHandler.Inst.doGuildBoardWrite ( ClubBoardContentsLabelView.text, delegate(object obj) {
			SceneManager.Inst.HideLoadingView();
			if(obj == null) {
				AnimationEffect.PopupHideAnimation (PopUpView, delegate (){
					// When the user's iGuildPoint equals ClubSetting.Inst.ClubPoint_Write and is
					// positive, the point popup is shown first and the callback runs from its
					// button handler.
					if(LSHandler.Inst.user.iGuildPoint == ClubSetting.Inst.ClubPoint_Write && LSHandler.Inst.user.iGuildPoint > 0 ) {
						clubPointPopupLogic.ShowPopUp(delegate(int buttonIndex){
							CallButtonDelegate(ButtonType.GuildBoardWrite);	
						});
					} else {
						CallButtonDelegate(ButtonType.GuildBoardWrite);	
					}
				});
			} else {
				SSAlertView.ShowConfirmAlertView (obj as string);
			}
		});
	}

	void TouchGuildBoardDeleteButton (UIButton button)
	{
		// Repeats the author check from ShowPopUp, so a delete by anyone else is ignored.
		if(currentData.uidUser != LSHandler.Inst.user.uidUser) {
			return;
		}

		SceneManager.Inst.ShowLoadingView (0.3f);
		LSHandler.Inst.doGuildBoardDelete (currentData.uidGuildBoard, delegate(object obj) {
			SceneManager.Inst.HideLoadingView();
			if(obj == null) {
				AnimationEffect.PopupHideAnimation (PopUpView, delegate (){
					CallButtonDelegate(ButtonType.GuildBoardDelete);
				});
			} else {
				SSAlertView.ShowConfirmAlertView (obj as string);
			}
		});
	}

	void TouchGuildNoticeWriteButton (UIButton button)
	{
		SceneManager.Inst.ShowLoadingView (0.3f);
		// The notice is sent even when empty, unlike a board post.
		LSHandler.Inst.doGuildNotice ( ClubBoardContentsLabelView.text, delegate(object obj) {
			SceneManager.Inst.HideLoadingView();
			if(obj == null) {
				AnimationEffect.PopupHideAnimation (PopUpView, delegate () {
					CallButtonDelegate(ButtonType.GuildNoticeWrite);
				});
			} else {
				SSAlertView.ShowConfirmAlertView (obj as string);
			}
		});
	}

	void TouchCloseButton (UIButton button)
	{
		// GuildBoardClose is reported before hiding; the hide itself is skipped while the keyboard
		// is visible.
		CallButtonDelegate(ButtonType.GuildBoardClose);
		HidePopUp();
	}

	void TapPopupView (UITapGestureRecognizer tapGestureRecognizer)
	{
		// A tap on the popup closes read-only views only.
		if(_isWrite) {
			return;
		}
		HidePopUp();
	}

	void CallButtonDelegate(ButtonType type)
	{
		if(touchButtonDelegate != null) {
			touchButtonDelegate(type);
		}
	}

	void HidePopUp()
	{
		if(TouchScreenKeyboard.visible) {
			return;
		}
		AnimationEffect.PopupHideAnimation (PopUpView, null);
	}
}
