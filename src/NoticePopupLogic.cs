/*
 * Notice detail popup. ShowPopUp sets the title, shows the link button only when the notice has a
 * URL, sizes the content scroll area to the rendered text and plays the show animation. The
 * delegate it stores runs after the hide animation finishes when the button is pressed.
 */
using UnityEngine;

public class NoticePopupLogic : MonoBehaviour 
{
	public delegate void TouchButtonDelegateMethod( int buttonIndex);
	private TouchButtonDelegateMethod touchButtonDelegate = null;

	[SerializeField]
	UIScrollView noticeContentScrollView = null;

	[SerializeField]
	UILabel noticeContentsLabel = null;

	[SerializeField]
	UILabel PopUpTitleLabel = null;

	[SerializeField]
	UIButton PopupButton = null;

	[SerializeField]
	UISlicedImageView PopupScrollViewViewScrollBarBackgroundView = null;

	
	[SerializeField]
	UIView PopUpView = null;

	
	
	[SerializeField]
	NoticeLogic.NoticeData noticeData = new NoticeLogic.NoticeData();
	

	

	public void ShowPopUp( NoticeLogic.NoticeData data, TouchButtonDelegateMethod touchDelegate = null)
	{
		noticeData = data;


		PopUpTitleLabel.text = noticeData.title;

		// A button title is chosen only when the URL is non-empty. It uses the notice's own title,
		// then UI text entry 1301 if present, then the literal "Show Detail".
		if( noticeData.URL != null && noticeData.URL.Length > 0)
		{
			PopupButton.gameObject.SetActive( true);
			if( data.URLButtonTitle != null && data.URLButtonTitle.Length > 0)
			{
				PopupButton.SetTitle( UIControl.UIControlState.Normal, data.URLButtonTitle);
			}
			else
			{
				PopupButton.SetTitle( UIControl.UIControlState.Normal, Datatable.Inst.dtUIText.ContainsKey(1301) ? Datatable.Inst.dtUIText[1301].Text : "Show Detail");
			}
		}
		else
		{
			PopupButton.gameObject.SetActive( false);
		}



		// The label first gets the viewport height, then the text is set. The content view and the
		// label are then resized to the text's rendered height.
		noticeContentsLabel.height = noticeContentScrollView.height;	
		noticeContentsLabel.text = data.contents;
		noticeContentScrollView.contentView.height = noticeContentsLabel.renderer.bounds.size.y;
		// Places the content view at y equal to minus the amount the text exceeds the viewport.
		// For example, 600 units of text in a 400-unit view gives -200.
		noticeContentScrollView.contentView.transform.localPosition = new Vector3( noticeContentScrollView.contentView.transform.localPosition.x, -(noticeContentsLabel.renderer.bounds.size.y - noticeContentScrollView.height), noticeContentScrollView.contentView.transform.localPosition.z);
		noticeContentsLabel.height = noticeContentsLabel.renderer.bounds.size.y;


		touchButtonDelegate = touchDelegate;


		AnimationEffect.PopupShowAnimation( PopUpView, () => {
			// Runs in the animation's completion callback, and shows the scroll-bar background
			// only when the content is taller than the viewport.
			PopupScrollViewViewScrollBarBackgroundView.gameObject.SetActive( noticeContentScrollView.height < noticeContentScrollView.contentView.height);
		});
	}

	void TouchPopUpButton( UIButton button)
	{
		AnimationEffect.PopupHideAnimation( PopUpView, () => {
			// The button's marker is passed as the button index.
			if( touchButtonDelegate != null)
				touchButtonDelegate( button.marker);
		});
	}
	

	void HidePopUp()
	{		
		AnimationEffect.PopupHideAnimation( PopUpView, null);
	}
}
