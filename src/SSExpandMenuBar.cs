/*
 * A base class for a menu bar that slides out from a button. Whether the menu is shown depends
 * only on whether the background view is active. Showing activates the view and then slides it to
 * ±240 or ±170 in x, with the Left direction using the negative value. Hiding slides it to x 0 and
 * deactivates it in the animation callback. Subclasses override the submenu touch handlers.
 */
using UnityEngine;

public class SSExpandMenuBar : MonoBehaviour {
	public enum Direction { Left, Right }

	/// <summary>
	/// These are the x offsets for a three-button and a two-button bar.
	/// </summary>
	private static float MoveBarButton3 = 240.0f;
	private static float MoveBarButton2 = 170f;

	[SerializeField]
	private UIImageView _menuBackgroundImageView = null;
	[SerializeField]
	private Direction _direction = Direction.Left;

	/// <summary>
	/// This stays true throughout the hide slide, until the completion callback deactivates the
	/// view.
	/// </summary>
	protected bool _isShowMenu {
		get {
			return _menuBackgroundImageView.gameObject.activeSelf;
		}
	}

	protected void ShowMenuBar() {
		if( _isShowMenu == true ) {
			return;
		}

		float xPosition = MoveBarButton3 ;
		if( _direction == Direction.Left ) {
			xPosition *= -1.0f;
		}

		_menuBackgroundImageView.gameObject.SetActive( true );

		_menuBackgroundImageView.ChangePositionAnimation( 0.5f, xPosition, _menuBackgroundImageView.transform.localPosition.y, UIView.AnimationCurveOption.EaseOut );
	}

	/// <summary>
	/// Same as ShowMenuBar but with the shorter two-button offset.
	/// </summary>
	protected void ShowMenuBarTowButton() {
		if( _isShowMenu == true ) {
			return;
		}
		
		float xPosition =  MoveBarButton2;
		if( _direction == Direction.Left ) {
			xPosition *= -1.0f;
		}

		_menuBackgroundImageView.gameObject.SetActive( true );
		
		_menuBackgroundImageView.ChangePositionAnimation( 0.5f, xPosition, _menuBackgroundImageView.transform.localPosition.y, UIView.AnimationCurveOption.EaseOut );

	}

	protected void HideMenuBar() {
		if( _isShowMenu == false ) {
			return;
		}

		_menuBackgroundImageView.ChangePositionAnimation( 0.5f
		                                            , 0
		                                            , _menuBackgroundImageView.transform.localPosition.y
		                                            , UIView.AnimationCurveOption.EaseOut
		                                            , delegate() {
														_menuBackgroundImageView.gameObject.SetActive( false );
													} );
	}

	/// <summary>
	/// Toggles the bar based on the current active state; it always uses the three-button offset
	/// when showing.
	/// </summary>
	protected virtual void TouchMainMenuButton( UIButton button ) {
		if( _isShowMenu == false ) {
			ShowMenuBar();
		}else {
			HideMenuBar();
		}
	}

	/// <summary>
	/// These are empty hooks for subclasses.
	/// </summary>
	protected virtual void TouchSubMenu1Button( UIButton button ) {
	}

	protected virtual void TouchSubMenu2Button( UIButton button ) {
	}

	protected virtual void TouchSubMenu3Button( UIButton button ) {
	}
}
