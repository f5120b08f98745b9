/*
 * Scrolls a child content view inside this view's bounds by drag. It adds momentum after release
 * and springs back when the content is past an edge, and can show scroll bars sized and placed
 * from the content offset. Awake builds the content view, the bars and two gesture recognizers
 * that call OnPanGesture and OnDelayedMouseDown by method name. OnUpdate runs ScrollAnimation
 * while either scroll speed is nonzero and BounceAnimation while a bounce direction bit is set.
 * Touches are forwarded to the topmost touched child view and later turned into an up or a cancel,
 * depending on whether a pan or a bounce started in between.
 */
using System;
using UnityEngine;

public class UIScrollView : UIView {

	public enum ScrollBarVisibleType {
		WhenScroll,
		Always
	}

	/// <summary>
	/// Multiplier applied to the release velocity in OnMouseUp, so FAST triples the fling speed
	/// before it is clamped.
	/// </summary>
	public enum ScrollSpeed {
		SLOW = 1,
		NORMAL = 2,
		FAST = 3
	}

	/// <summary>
	/// Per-second rate used as a decay factor: by CalculateScrollSpeed for momentum and by
	/// CalculateBounceAnimation for spring-back.
	/// </summary>
	public enum AnimationSpeed {
		SLOW = 3,
		NORMAL = 5,
		FAST = 10
	}

	/// <summary>
	/// Bit flags combined with | and &amp;. NONE is 1 rather than 0, so its bit stays set when
	/// directions are OR-ed on and cleared off; a state equals NONE again only once every direction
	/// bit has been removed.
	/// </summary>
	public enum BounceAnimationDirection {
		NONE = 1,
		UP = 2,
		DOWN = 4,
		LEFT = 8,
		RIGHT = 16
	}

	public UIView contentView;

	/// <summary>
	/// Local z of the content view; Awake places this view's own offset one unit beyond it.
	/// </summary>
	public float contentViewOffsetZ = 10;

	public bool isHorizontalBounce = true;

	public bool isVerticalBounce = true;

	public ScrollSpeed scrollSpeed = ScrollSpeed.NORMAL;

	/// <summary>
	/// Smallest length a scroll bar may shrink to, both from the size ratio and from the overscroll
	/// shrink.
	/// </summary>
	[SerializeField] private float _scrollBarMinimumSize = 10;

	[SerializeField] private float _scrollBarBorderSize = 10;

	[SerializeField] private float _scrollBarEdgeInset = 10;

	/// <summary>
	/// When a prefab is assigned, MakeScrollBar instantiates it or reuses an existing child
	/// carrying the matching marker.
	/// </summary>
	[SerializeField] private GameObject _horiztalScrollBarImageViewPrefab;

	[SerializeField] private GameObject _verticalScrollBarImageViewPrefab;

	[SerializeField] private float _horizontalScrollBarInset;

   [SerializeField] private float _verticalScrollBarInset;

	/// <summary>
	/// With WhenScroll, OnUpdate hides the bars shortly after dragging stops; with Always they are
	/// left as UpdateScrollBar set them.
	/// </summary>
	[SerializeField] private ScrollBarVisibleType _scrollBarVisibleType;

	[SerializeField] private bool _showHorizontalScrollBarImageView;

	[SerializeField] private bool _showVerticalScrollBarImageView;

	private UIImageView _horizontalScrollBarImageView;

	private UIImageView _verticalScrollBarImageView;

	/// <summary>
	/// Set by UpdateScrollBar whenever a bar is drawn, and cleared when the bars are hidden.
	/// </summary>
	private bool _isShowScrollBar;

	/// <summary>
	/// Seconds of unscaled time a bar stays visible after its last update once dragging has ended.
	/// </summary>
	private float _showScrollBarTime = 0.05f;

	private float _passShowScrollBarTime;

	/// <summary>
	/// When false, pan distance and fling velocity on that axis are ignored.
	/// </summary>
	public bool _isEnableHorizontalScroll = true;

	public bool _isEnableVerticalScroll = true;

	/// <summary>
	/// True between OnMouseDrag and OnMouseUp; while set, the scroll bars are not faded.
	/// </summary>
	protected bool _isDragging = false;

	protected override bool _dontStopUpdate {
		get{ return !base._dontStopUpdate; }
	}

	protected AnimationSpeed _scrollAnimationSpeed = AnimationSpeed.SLOW;

	protected AnimationSpeed _bounceAnimationSpeed = AnimationSpeed.FAST;

	/// <summary>
	/// Holds NONE plus any direction bits set by CheckBounceDirection; BounceAnimation clears each
	/// bit as that side settles.
	/// </summary>
	protected BounceAnimationDirection _bounceAnimationState = BounceAnimationDirection.NONE;

	/// <summary>
	/// Clamp for the fling speed, in either sign, set in OnMouseUp.
	/// </summary>
	protected float _scrollMaxSpeed = 180f;

	/// <summary>
	/// How strongly overshoot past an edge eats into momentum in CalculateScrollSpeed.
	/// </summary>
	protected float _bounceWeightWhenScrollAnimation = 10f;

	/// <summary>
	/// Base damping factor for dragging while past an edge; see OnPanGesture.
	/// </summary>
	protected float _decreaseWeightWhenEdgeScroll = 0.8f;

	/// <summary>
	/// Minimum absolute release velocity that starts a fling.
	/// </summary>
	protected float _thresholdSpeed = 10f;

	protected float _thresholdCancelDistance = 0.03f;

	/// <summary>
	/// A scroll speed at or above this value counts as still moving when a new press arrives, and
	/// the press is then not passed to child views.
	/// </summary>
	protected float _thresholdRecognizedDownSpeed = 5f;

	protected Transform _contentViewTransform;

	/// <summary>
	/// Marker ints tag generated children so later calls find and reuse them instead of creating
	/// duplicates.
	/// </summary>
	private int _contentViewMarker = 4444;

	private int _horizontalScrollBarImageViewMarker = 9784;

	private int _verticalScrollBarImageViewMarker = 9575;

	/// <summary>
	/// Scroll offset is the negated local position: moving the content left by 50 gives an x offset
	/// of 50, and the valid range per axis is 0 to content size minus view size.
	/// </summary>
	protected Vector2 contentViewOffset {
		get{ return new Vector2(-_contentViewTransform.localPosition.x, -_contentViewTransform.localPosition.y); } 
	}

	/// <summary>
	/// x is the raw local position, and y is shifted by the content height minus the view height.
	/// </summary>
	protected Vector2 contentViewOffsetFromLeftTop {
		get{ return new Vector2(_contentViewTransform.localPosition.x, _contentViewTransform.localPosition.y + (contentView.height - height)); } 
	}

	protected UIScrollViewPanGestureRecognizer _panGestureRecognizer;

	protected UIDelayedMouseDownGestureRecognizer _delayedMouseDownGestureRecognizer;

	protected float _horizontalScrollSpeed = 0;

	protected float _verticalScrollSpeed = 0;

	/// <summary>
	/// Child view that received the last forwarded mouse down; only it gets the matching drag and
	/// up.
	/// </summary>
	protected UIView _touchedSubView = null;

	/// <summary>
	/// True once the pending press has already been forwarded as a mouse down, so OnMouseUp does
	/// not send a second one.
	/// </summary>
	private bool _hasTouchDown = false;

	/// <summary>
	/// True from OnMouseDown until a pan cancels it or the press is released; marks a press that
	/// has not turned into a scroll.
	/// </summary>
	private bool _isDown = false;

	/// <summary>
	/// Compares the signed speed, not its magnitude, against the threshold.
	/// </summary>
	protected bool IsHorizontalScrollWhenDown() {
		return _horizontalScrollSpeed >= _thresholdRecognizedDownSpeed;
	}

	protected bool IsVerticalScrollWhenDown() {
		return _verticalScrollSpeed >= _thresholdRecognizedDownSpeed;
	}

	/// <summary>
	/// Any nonzero speed means momentum scrolling is still active on that axis.
	/// </summary>
	protected bool IsHorizontalScroll() {
		return _horizontalScrollSpeed != 0;
	}

	protected bool IsVerticalScroll() {
		return _verticalScrollSpeed != 0;
	}

	protected void Awake() {
		// Set before base.Awake runs, so the base setup already sees the value derived from
		// contentViewOffsetZ.
		_viewOffsetZ = contentViewOffsetZ + 1.0f;
		base.Awake();
		CustomInit();
	}

	public override void OnUpdate() {
		base.OnUpdate();
		// ScrollAnimation runs before BounceAnimation, so a fling that stops this frame can start
		// its bounce in the same frame.
		if( _horizontalScrollSpeed != 0 || _verticalScrollSpeed != 0 ) {
			ScrollAnimation();
		}
		if( _bounceAnimationState != BounceAnimationDirection.NONE ) {
			BounceAnimation();
		}
		// Fades the bars only once the finger is up and a bar is actually shown.
		if(!_isDragging && _isShowScrollBar){
			if(_scrollBarVisibleType == ScrollBarVisibleType.WhenScroll){
				if( (_showHorizontalScrollBarImageView && _horizontalScrollBarImageView) || (_showVerticalScrollBarImageView && _verticalScrollBarImageView) ) {
					// Divides by timeScale to count unscaled time; UpdateScrollBar resets the
					// counter, so the bars hide only after 0.05 s with no movement.
					_passShowScrollBarTime += Time.deltaTime / Time.timeScale;
					if( _passShowScrollBarTime > _showScrollBarTime ){
						if(_horizontalScrollBarImageView){
							_horizontalScrollBarImageView.alpha = 0;
						}
						if(_verticalScrollBarImageView){
							_verticalScrollBarImageView.alpha = 0;
						}
						_isShowScrollBar = false;
					}
				}
			}
		}
	}

	/// <summary>
	/// Re-runs content view creation; the marker lookup reuses an existing content view rather than
	/// making another.
	/// </summary>
	public override void RedrawObjectForKitMaker() {
		base.RedrawObjectForKitMaker();
		MakeContentView();
	}

	/// <summary>
	/// position is a local position, not an offset, so scrolling 100 into the content means x =
	/// -100.
	/// </summary>
	public void SetContentOffset(Vector2 position, bool isAnimation = true) {
		if(isAnimation){
			// Animates over 0.3 s with ease-out, handing the animation CheckBounceDirection and a
			// delegate that refreshes the offset hook and the bars.
			contentView.ChangePositionAnimation(
				0.3f,
				position.x,
				position.y,
				AnimationCurveOption.EaseOut,
				CheckBounceDirection,
				delegate(UIViewAnimationInfo animationInfo) {
					UpdateContentOffset();
					UpdateScrollBar();
				},
				1
			);
		}else{
			// Keeps the current z so the content stays at its layer; this path does not redraw the
			// bars, which the scroll bar drag handlers rely on since they place the bar
			// themselves.
			_contentViewTransform.localPosition = new Vector3(position.x, position.y, _contentViewTransform.localPosition.z);
			UpdateContentOffset();
			CheckBounceDirection();
		}
	}
	
	public void SetContentOffset(float positionX, float positionY, bool isAnimation = true) {
		SetContentOffset(new Vector2(positionX, positionY), isAnimation);
	}

	/// <summary>
	/// Returns the raw local position, the same convention SetContentOffset takes, not the negated
	/// contentViewOffset.
	/// </summary>
	public Vector2 GetContentOffset() {
		return _contentViewTransform.localPosition;
	}

	/// <summary>
	/// Zeroes momentum on both axes without touching any bounce in progress.
	/// </summary>
	protected void StopScoll() {
		_horizontalScrollSpeed = 0;
		_verticalScrollSpeed = 0;
		return;
	}

	/// <summary>
	/// Hook called after every content move; does nothing here and exists for subclasses to react
	/// to scrolling.
	/// </summary>
	protected virtual void UpdateContentOffset(){
		return;
	}

	protected virtual void UpdateScrollBar() {
		UpdateHorizontalScrollBar();
		UpdateVerticalScrollBar();
	}

	private void UpdateHorizontalScrollBar() {
		// Drawn only when the content is wider than the view, which also keeps the position math's
		// divisor positive.
		if(_showHorizontalScrollBarImageView && _horizontalScrollBarImageView && _width < contentView.width) {
			_horizontalScrollBarImageView.alpha = 1;
			// Bar length is view width times the visible fraction: view 300, content 900 gives 300
			// × 300/900 = 100.
			_horizontalScrollBarImageView.width = Mathf.Max( _scrollBarMinimumSize, _width * (_width / contentView.width) );
			_horizontalScrollBarImageView.height = _scrollBarBorderSize;
			float sx = CalculateSrollBarPositionFromScrollViewPosition(contentViewOffset.x, _width, contentView.width, _horizontalScrollBarImageView.width, _scrollBarEdgeInset);
			float sy = _horizontalScrollBarInset;
			_horizontalScrollBarImageView.transform.localPosition = new Vector3( sx, sy, _horizontalScrollBarImageView.transform.localPosition.z );
			// A positive local x means the content is pulled past its start; the bar shrinks by
			// the overshoot's share, e.g. 90 over gives 300 × 90/900 = 30, so 100 becomes 70.
			if(_contentViewTransform.localPosition.x > 0) {
				float decreaseWidth = _width * (_contentViewTransform.localPosition.x/contentView.width);
				_horizontalScrollBarImageView.width = Mathf.Max( _horizontalScrollBarImageView.width - decreaseWidth, _scrollBarMinimumSize);
			}else if(_contentViewTransform.localPosition.x < -(contentView.width - _width)) {
				float decreaseWidth = _width * ((-(contentView.width - _width) - _contentViewTransform.localPosition.x)/contentView.width);
				float beforeWidth = _horizontalScrollBarImageView.width;
				_horizontalScrollBarImageView.width = Mathf.Max(_horizontalScrollBarImageView.width - decreaseWidth, _scrollBarMinimumSize);
				_horizontalScrollBarImageView.MovePosition(beforeWidth - _horizontalScrollBarImageView.width, 0, 0);
			}
			// Marks the bar visible and restarts the fade timer used by OnUpdate.
			_isShowScrollBar = true;
			_passShowScrollBarTime = 0;
		} else if(_horizontalScrollBarImageView) {
			_horizontalScrollBarImageView.alpha = 0;
		}
	}

	private void UpdateVerticalScrollBar() {
		// Mirrors the horizontal bar, using the content height and the y offset.
		if(_showVerticalScrollBarImageView && _verticalScrollBarImageView && _height < contentView.height) {
			_verticalScrollBarImageView.alpha = 1;
			_verticalScrollBarImageView.width = _scrollBarBorderSize;
			_verticalScrollBarImageView.height = Mathf.Max( _scrollBarMinimumSize, _height * (_height / contentView.height) );
			// Pinned to the right side of the view, inset by the bar width plus
			// _verticalScrollBarInset.
			float sx = _width - (_verticalScrollBarImageView.width + _verticalScrollBarInset);
			float sy = CalculateSrollBarPositionFromScrollViewPosition(contentViewOffset.y, _height, contentView.height, _verticalScrollBarImageView.height, _scrollBarEdgeInset);
			_verticalScrollBarImageView.transform.localPosition = new Vector3( sx, sy, _verticalScrollBarImageView.transform.localPosition.z );
			// A positive local y is overshoot at the start; the bar loses height in proportion to
			// it.
			if(_contentViewTransform.localPosition.y > 0) {
				float decreaseHeight = _height * ((_contentViewTransform.localPosition.y)/contentView.height);
				_verticalScrollBarImageView.height = Mathf.Max( _verticalScrollBarImageView.height - decreaseHeight, _scrollBarMinimumSize );
			}else if(_contentViewTransform.localPosition.y < -(contentView.height - _height)) {
				float decreaseHeight = _height * ((-(contentView.height - _height) - _contentViewTransform.localPosition.y)/contentView.height);
				float beforeHeight = _verticalScrollBarImageView.height;
				_verticalScrollBarImageView.height = Mathf.Max( _verticalScrollBarImageView.height - decreaseHeight, _scrollBarMinimumSize);
				_verticalScrollBarImageView.MovePosition(0, beforeHeight - _verticalScrollBarImageView.height, 0);
			}
			_isShowScrollBar = true;
			_passShowScrollBarTime = 0;
		} else if(_verticalScrollBarImageView) {
			_verticalScrollBarImageView.alpha = 0;
		}
	}

	/// <summary>
	/// Clears _isShowScrollBar as well, so OnUpdate stops counting toward a fade.
	/// </summary>
	private void HideScrollBar() {
		if(_verticalScrollBarImageView != null) {
			_verticalScrollBarImageView.alpha = 0;
		}
		if(_horizontalScrollBarImageView != null) {
			_horizontalScrollBarImageView.alpha = 0;
		}
		_isShowScrollBar = false;
		return;
	}

	/// <summary>
	/// Maps the offset range 0 to content minus view onto the track from inset to view minus bar
	/// minus inset, clamped at both ends. Callers only use it when the content is larger than the
	/// view.
	/// </summary>
	private float CalculateSrollBarPositionFromScrollViewPosition(float contentViewPosition, float scrollViewSize, float contentViewSize, float scrollBarSize, float insetSize) {
		float leftAndTopEdgeInScrollBarPosition = insetSize;			                                                                                                                             
		float rightAndBottomEdgeInScrollBarPosition = scrollViewSize - scrollBarSize - insetSize;
		// Example: view 300, content 900, bar 100, inset 10 gives a track of 10 to 190; offset 300
		// is 300/600 = 0.5 along, so 180 × 0.5 + 10 = 100.
		float sy = (rightAndBottomEdgeInScrollBarPosition-leftAndTopEdgeInScrollBarPosition) * (contentViewPosition/(contentViewSize - scrollViewSize)) + leftAndTopEdgeInScrollBarPosition;
		if( sy < leftAndTopEdgeInScrollBarPosition ) {
			sy = leftAndTopEdgeInScrollBarPosition;
		}
		if( sy > rightAndBottomEdgeInScrollBarPosition ) {
			sy = rightAndBottomEdgeInScrollBarPosition;
		}
		return sy;
	}

	/// <summary>
	/// Inverse of the bar mapping, returning a local position, so it is negative for positions into
	/// the content.
	/// </summary>
	private float CalculateScrollViewPositionFromScrollBarPosition(float scrollBarPosition, float scrollViewSize, float contentViewSize, float scrollBarSize, float insetSize) {
		float leftAndTopEdgeInScrollBarPosition = insetSize;			                                                                                                                             
		float rightAndBottomEdgeInScrollBarPosition = scrollViewSize - scrollBarSize - insetSize;
		// With the numbers above, a bar at 100 gives -600 × (90/180) = -300. The result is not
		// clamped; callers clamp the bar position first.
		float sy = -1 * (contentViewSize - scrollViewSize) * ((scrollBarPosition-leftAndTopEdgeInScrollBarPosition)/(rightAndBottomEdgeInScrollBarPosition-leftAndTopEdgeInScrollBarPosition));
		return sy;
	}

	/// <summary>
	/// Central move path for drags, momentum and bounce: clamps axes whose bounce is disabled,
	/// moves the content, then notifies and redraws the bars.
	/// </summary>
	protected virtual void MoveContentView(float distanceX, float distanceY){
		// RemoveBounceDistance itself checks each axis, so only the axis whose bounce is off gets
		// clamped.
		if(!isHorizontalBounce || !isVerticalBounce) {
			RemoveBounceDistance (ref distanceX, ref distanceY);
		}
		contentView.MovePosition(distanceX, distanceY);
		UpdateContentOffset();
		UpdateScrollBar();
	}

	/// <summary>
	/// Each axis moves only when its content is larger than the view and it has momentum; the axes
	/// are moved in two separate calls.
	/// </summary>
	protected virtual void ScrollAnimation(){
		// CalculateScrollSpeed may call CheckBounceDirection, which can zero the other axis's
		// speed before its check below.
		if(contentView.width > width && IsHorizontalScroll()) {
			CalculateScrollSpeed(ref _horizontalScrollSpeed, contentViewOffset.x, contentView.width, width);
			MoveContentView(_horizontalScrollSpeed, 0);
		}
		if(contentView.height > height && IsVerticalScroll()) {
			CalculateScrollSpeed(ref _verticalScrollSpeed, contentViewOffset.y, contentView.height, height);
			MoveContentView(0, _verticalScrollSpeed);
		}
	}

	/// <summary>
	/// Updates a speed in place: exponential decay, extra braking while past an edge, and a stop
	/// when it becomes small or changes sign.
	/// </summary>
	private void CalculateScrollSpeed(ref float acclerationScrollSpeed, float contentOffset, float contentViewSize, float scrollViewSize) {
		float sign = Mathf.Sign(acclerationScrollSpeed);
		// Decay: speed 100, dt 0.02 and SLOW (3) remove 100 × 0.02 × 3 = 6, leaving 94.
		acclerationScrollSpeed -= acclerationScrollSpeed*Time.deltaTime*(int)_scrollAnimationSpeed;
		// Past the start edge the overshoot times _bounceWeightWhenScrollAnimation is subtracted,
		// and the result is floored at zero.
		if(contentOffset < 0) {
			acclerationScrollSpeed -= Mathf.Abs(contentOffset)*Time.deltaTime*_bounceWeightWhenScrollAnimation;
			acclerationScrollSpeed = Mathf.Max (acclerationScrollSpeed, 0);
		} else if(contentViewSize - scrollViewSize < contentOffset) {
			acclerationScrollSpeed += Mathf.Abs(contentOffset - (contentViewSize - scrollViewSize))*Time.deltaTime*_bounceWeightWhenScrollAnimation;
			acclerationScrollSpeed = Mathf.Min (acclerationScrollSpeed, 0);
		}
		float newSign = Mathf.Sign(acclerationScrollSpeed);
		// Below 1 unit per frame, or after a sign flip, momentum ends and CheckBounceDirection
		// decides whether a spring-back should start.
		if( Mathf.Abs(acclerationScrollSpeed) < 1 || sign != newSign ) {
			acclerationScrollSpeed = 0;
			CheckBounceDirection();
		}
	}

	/// <summary>
	/// Vertical uses DOWN for the start edge and UP for the far edge; horizontal uses LEFT and
	/// RIGHT. Both distances are applied in one move.
	/// </summary>
	protected virtual void BounceAnimation(){
		float distance_X = 0;
		float distance_Y = 0;
		CalculateBounceAnimation(ref distance_Y, contentViewOffset.y, contentView.height, height, BounceAnimationDirection.DOWN, BounceAnimationDirection.UP);
		CalculateBounceAnimation(ref distance_X, contentViewOffset.x, contentView.width, width, BounceAnimationDirection.LEFT, BounceAnimationDirection.RIGHT);
		MoveContentView(distance_X, distance_Y);
	}

	/// <summary>
	/// Moves a fraction of the overshoot each frame: far-side overshoot is the offset minus the
	/// maximum offset, start-side overshoot is the negative offset itself. Only one side per axis
	/// is handled per call.
	/// </summary>
	private void CalculateBounceAnimation(ref float distance, float contentOffset, float contentViewSize, float scrollViewSize, BounceAnimationDirection minSide, BounceAnimationDirection maxSide) {
		if( (_bounceAnimationState & maxSide) == maxSide ) {
			// Example: overshoot 20, dt 0.016 and FAST (10) give a step of 3.2, and the steps
			// shrink as the overshoot shrinks.
			float cv = contentOffset-(contentViewSize - scrollViewSize);
			distance = cv*Time.deltaTime*(int)_bounceAnimationSpeed;
			float outOfRangeFromAbs = Mathf.Abs(cv);
			float distanceFromAbs = Mathf.Abs(distance);
			// When the overshoot is under 1 or the step would pass the edge, it jumps the rest of
			// the way and clears that side's bit, which lets the state return to NONE.
			if( outOfRangeFromAbs < 1 || distanceFromAbs > outOfRangeFromAbs ) {
				distance = cv;
				_bounceAnimationState = _bounceAnimationState & (~maxSide);
			}
		}else if( (_bounceAnimationState & minSide) == minSide ) {
			float cv = contentOffset;
			distance = cv*Time.deltaTime*(int)_bounceAnimationSpeed;
			float outOfRangeFromAbs = Mathf.Abs(cv);
			float distanceFromAbs = Mathf.Abs(distance);
			if( outOfRangeFromAbs < 1 || distanceFromAbs > outOfRangeFromAbs ) {
				distance = cv;
				_bounceAnimationState = _bounceAnimationState & (~minSide);
			}
		}
	}

	/// <summary>
	/// Clamps a move so the local position stays between view minus content and 0; isForce clamps
	/// both axes regardless of the bounce settings.
	/// </summary>
	private void RemoveBounceDistance(ref float distanceX, ref float distanceY, bool isForce = false) {
		if(!isHorizontalBounce || isForce) {
			// A move that would take the local x above 0 is cut to exactly reach 0.
			if(_contentViewTransform.localPosition.x + distanceX > 0) {
				distanceX = -_contentViewTransform.localPosition.x;
			} else if(_contentViewTransform.localPosition.x + distanceX < width - contentView.width) {
				distanceX = width - contentView.width - _contentViewTransform.localPosition.x;
			}
		}
		if(!isVerticalBounce || isForce) {
			if(_contentViewTransform.localPosition.y + distanceY > 0) {
				distanceY = -_contentViewTransform.localPosition.y;
			} else if(_contentViewTransform.localPosition.y + distanceY < height - contentView.height) {
				distanceY = height - contentView.height - _contentViewTransform.localPosition.y;
			}
		}
	}

	/// <summary>
	/// Rebuilds the bounce state from scratch and drops momentum on any axis that is past an edge,
	/// so the spring-back replaces the fling there.
	/// </summary>
	protected void CheckBounceDirection() {
		_bounceAnimationState = BounceAnimationDirection.NONE;
		// Skipped when the content is smaller than the view on that axis.
		if(isHorizontalBounce && contentView.width >= width) {
			if(contentViewOffset.x < 0) {
				_bounceAnimationState |= BounceAnimationDirection.LEFT;
				_horizontalScrollSpeed = 0;
			} else if(contentView.width - width < contentViewOffset.x) {
				_bounceAnimationState |= BounceAnimationDirection.RIGHT;
				_horizontalScrollSpeed = 0;
			}
		}
		if(isVerticalBounce && contentView.height >= height) {
			if(contentViewOffset.y < 0) {
				_bounceAnimationState |= BounceAnimationDirection.DOWN;
				_verticalScrollSpeed = 0;
			} else if(contentView.height - height < contentViewOffset.y) {
				_bounceAnimationState |= BounceAnimationDirection.UP;
				_verticalScrollSpeed = 0;
			}
		}
	}

	/// <summary>
	/// Delivers a mouse down to the first interactive child containing the point, in the order
	/// UIViewCompare.CompareZ gives; returns whether one was hit.
	/// </summary>
	protected virtual bool PassMouseDownToSubViews(Vector2 touchPosition) {
		// GetComponentsInChildren includes this view itself, hence the skip below; the scroll bars
		// are children too and can receive the touch.
		UIView[] subViews = GetComponentsInChildren<UIView>();
		Array.Sort(subViews, new UIViewCompare().CompareZ);
		_touchedSubView = null;
		for(int loop = 0;loop<subViews.Length;loop++) {
			if(subViews[loop] == this) {
				continue;
			}
			if(subViews[loop] == contentView ) {
				continue;
			}
			if( subViews[loop].isUserInteractive && subViews[loop].isContainWithPosition(touchPosition) ) {
				subViews[loop].OnMouseDown();
				_touchedSubView = subViews[loop];
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Only the view that got the down receives an up: inside its bounds it gets OnMouseUpAsButton
	/// then OnMouseUp, outside only OnMouseUp.
	/// </summary>
	protected virtual void PassMouseUpToSubViews(Vector2 touchPosition) {
		if(_touchedSubView != null) {
			UIView[] subViews = GetComponentsInChildren<UIView>();
			Array.Sort(subViews, new UIViewCompare().CompareZ);
			for(int loop = 0;loop<subViews.Length;loop++) {
				if(subViews[loop] == this) {
					continue;
				}
				if(subViews[loop] == contentView ) {
					continue;
				}
				if( subViews[loop].isUserInteractive && subViews[loop].isContainWithPosition(touchPosition) ) {
					if( subViews[loop] == _touchedSubView ) {
						subViews[loop].OnMouseUpAsButton();
						subViews[loop].OnMouseUp();
					}
				}else{
					if( subViews[loop] == _touchedSubView ) {
						subViews[loop].OnMouseUp();
					}
				}
			}
			_touchedSubView = null;
		}
	}

	/// <summary>
	/// Called on every drag of the scroll view, so a touched child sees drags until a pan cancels
	/// it.
	/// </summary>
	protected virtual void PassMouseDragToSubViews() {
		if( _touchedSubView != null ) {
			_touchedSubView.OnMouseDrag();
		}
	}

	/// <summary>
	/// Sends a cancel to every child except this view and the content view, not just the touched
	/// one, and forgets the touched view.
	/// </summary>
	protected virtual void PassMouseCancelToSubViews() {
		UIView[] subViews = GetComponentsInChildren<UIView>();
		Array.Sort(subViews, new UIViewCompare().CompareZ);
		for(int loop = 0;loop<subViews.Length;loop++) {
			if(subViews[loop] == this) {
				continue;
			}
			if(subViews[loop] == contentView ) {
				continue;
			}
			subViews[loop].OnMouseCancel();
			_touchedSubView = null;
		}
	}

	/// <summary>
	/// Pan callback: stops momentum, takes the drag distance for axes whose content is at least the
	/// view size, and damps it when already past an edge.
	/// </summary>
	protected virtual void OnPanGesture() {
		StopScoll();
		float distanceX = contentView.width >= width ? _panGestureRecognizer.distanceFromRecentMovedPosition.x : 0;
		float distanceY = contentView.height >= height ? _panGestureRecognizer.distanceFromRecentMovedPosition.y : 0;
		if(!_isEnableHorizontalScroll) {
			distanceX = 0;
		}
		if(!_isEnableVerticalScroll) {
			distanceY = 0;
		}
		// Ignoring zero movement keeps a stationary press from cancelling the child that received
		// the down.
		if(distanceX == 0 && distanceY == 0) {
			return;
		}
		// reset MouseDown
		if( _isDown ) {
			// First real movement turns the press into a scroll: the child gets a cancel and the
			// recognizer's gestureDetectThreshold is set to 0.
			_isDown = false;
			PassMouseCancelToSubViews();
			_panGestureRecognizer.gestureDetectThreshold = 0;
		}
		// Measures how far each axis already is beyond its valid offset range.
		float overHorizontalScrollViewOffset = 0;
		float overVerticalScrollViewOffset = 0;
		if(contentViewOffset.x < 0) {
			overHorizontalScrollViewOffset = -contentViewOffset.x;
		} else if(contentViewOffset.x > contentView.width - _width) {
			overHorizontalScrollViewOffset = contentViewOffset.x - (contentView.width - _width);
		}
		if(contentViewOffset.y < 0) {
			overVerticalScrollViewOffset = -contentViewOffset.y;
		} else if(contentViewOffset.y > contentView.height - _height) {
			overVerticalScrollViewOffset = contentViewOffset.y - (contentView.height - _height);
		}
		// Damping factor is 0.8 minus 0.8 times the overshoot share: view 400, overshoot 100 gives
		// 0.8 - 0.2 = 0.6, so the drag moves 60%.
		if(overHorizontalScrollViewOffset > 0) {
			float percentageToScrollViewMaxSize = overHorizontalScrollViewOffset/_width;
			float scrollDecreaseValueWhenEdgeScroll = percentageToScrollViewMaxSize*_decreaseWeightWhenEdgeScroll;
			if( scrollDecreaseValueWhenEdgeScroll < 1) {
				distanceX = distanceX * (_decreaseWeightWhenEdgeScroll-scrollDecreaseValueWhenEdgeScroll);
			}
		}
		if(overVerticalScrollViewOffset > 0) {
			float percentageToScrollViewMaxSize = overVerticalScrollViewOffset/_height;
			float scrollDecreaseValueWhenEdgeScroll = percentageToScrollViewMaxSize*_decreaseWeightWhenEdgeScroll;
			if( scrollDecreaseValueWhenEdgeScroll < 1) {
				distanceY = distanceY * (_decreaseWeightWhenEdgeScroll-scrollDecreaseValueWhenEdgeScroll);
			}
		}
		MoveContentView(distanceX, distanceY);
	}

	/// <summary>
	/// Drag on the horizontal bar: moves the bar within its track, then sets the matching content
	/// position without animation.
	/// </summary>
	protected virtual void OnHorizontalScrollBarPanGesture(UIPanGestureRecognizer panGestureRecognizer) {
		float minHorizontalPosition = _scrollBarEdgeInset;
		float maxHorizontalPosition = _width - _horizontalScrollBarImageView.width - _scrollBarEdgeInset;
		float degsX = _horizontalScrollBarImageView.transform.localPosition.x + (panGestureRecognizer.DistanceFromPreviousDragPosition.x);
		if ( degsX < minHorizontalPosition ) {
			degsX = minHorizontalPosition;
		}
		if ( degsX > maxHorizontalPosition ) {
			degsX = maxHorizontalPosition;
		}
		// Returns early when the clamp leaves the bar where it was, avoiding a redundant content
		// move.
		if(degsX == _horizontalScrollBarImageView.transform.localPosition.x) { return; }
		// The bar is placed here directly; SetContentOffset's non-animated path does not redraw
		// the bars, so this position is kept.
		_horizontalScrollBarImageView.transform.localPosition = new Vector3( degsX, _horizontalScrollBarImageView.transform.localPosition.y, _horizontalScrollBarImageView.transform.localPosition.z );
		// calculat scrollView contentView position
		SetContentOffset( CalculateScrollViewPositionFromScrollBarPosition(degsX, _width , contentView.width, _horizontalScrollBarImageView.width, _scrollBarEdgeInset), _contentViewTransform.localPosition.y, false );
	}

	/// <summary>
	/// Vertical counterpart of the horizontal bar drag, using the height and y coordinates.
	/// </summary>
	protected virtual void OnVerticalScrollBarPanGesture(UIPanGestureRecognizer panGestureRecognizer) {
		float minVerticalPosition = _scrollBarEdgeInset;
		float maxVerticalPosition = _height - _verticalScrollBarImageView.height - _scrollBarEdgeInset;
		float degsY = _verticalScrollBarImageView.transform.localPosition.y + (panGestureRecognizer.DistanceFromPreviousDragPosition.y);
		if ( degsY < minVerticalPosition ) {
			degsY = minVerticalPosition;
		}
		if ( degsY > maxVerticalPosition ) {
			degsY = maxVerticalPosition;
		}
		if(degsY == _verticalScrollBarImageView.transform.localPosition.y) { return; }
		_verticalScrollBarImageView.transform.localPosition = new Vector3( _verticalScrollBarImageView.transform.localPosition.x, degsY, _verticalScrollBarImageView.transform.localPosition.z );
		// calculat scrollView contentView position
		SetContentOffset( _contentViewTransform.localPosition.x, CalculateScrollViewPositionFromScrollBarPosition(degsY, _height , contentView.height, _verticalScrollBarImageView.height, _scrollBarEdgeInset), false );
	}

	/// <summary>
	/// Delayed-down callback: seeds the pan recognizer with the touch position, forwards the down
	/// unless a fling is running, then stops momentum.
	/// </summary>
	protected virtual void OnDelayedMouseDown() {
		Vector3 touchWorldPos = UIUtility.GetTouchWorldPosition(_myCamera);
		_panGestureRecognizer.OnGestureDown(touchWorldPos);
		if( !IsHorizontalScrollWhenDown() &&  !IsVerticalScrollWhenDown() ) {
			PassMouseDownToSubViews(touchWorldPos);
		}
		StopScoll();
		// Records that the down was delivered, so OnMouseUp does not deliver another.
		_hasTouchDown = true;
	}

	/// <summary>
	/// Immediate press: forwards the down unless flinging and freezes any spring-back while the
	/// finger is down.
	/// </summary>
	public override void OnMouseDown() {
		base.OnMouseDown();
		Vector3 touchWorldPos = UIUtility.GetTouchWorldPosition(_myCamera);
		if( !IsHorizontalScrollWhenDown() &&  !IsVerticalScrollWhenDown() ) {
			PassMouseDownToSubViews(touchWorldPos);
		}
		// Clearing the state halts BounceAnimation until OnMouseUp recomputes it.
		_bounceAnimationState = BounceAnimationDirection.NONE;
		_isDown = true;
		_hasTouchDown = false;
	}

	/// <summary>
	/// Release: completes or cancels the child's press, starts momentum from the recognizer's
	/// velocity, then checks for overshoot.
	/// </summary>
	public override void OnMouseUp() {
		base.OnMouseUp();
		// _isDown is still true only if no pan cancelled the press.
		if( _isDown ) {
			_isDown = false;
			// No bounce pending means a clean tap: the child gets the down if needed, then the up.
			// Otherwise the press is cancelled.
			if( _bounceAnimationState == BounceAnimationDirection.NONE ) {
				if(!_hasTouchDown) {
					PassMouseDownToSubViews(UIUtility.GetTouchWorldPosition(_myCamera));
				}
				PassMouseUpToSubViews(UIUtility.GetTouchWorldPosition(_myCamera));
			} else {
				PassMouseCancelToSubViews();
			}
		}
		if(_isEnableHorizontalScroll) {
			if(Mathf.Abs(_panGestureRecognizer.VelocityInView.x) > _thresholdSpeed) {
				// Example: velocity 120 with NORMAL (2) gives 240, which is clamped to 180.
				_horizontalScrollSpeed = _panGestureRecognizer.VelocityInView.x*(int)scrollSpeed;
				_horizontalScrollSpeed = Mathf.Max( _horizontalScrollSpeed, -_scrollMaxSpeed);
				_horizontalScrollSpeed = Mathf.Min( _horizontalScrollSpeed, _scrollMaxSpeed);
			}
		}
		if(_isEnableVerticalScroll) {
			if(Mathf.Abs(_panGestureRecognizer.VelocityInView.y) > _thresholdSpeed) {
				_verticalScrollSpeed = _panGestureRecognizer.VelocityInView.y*(int)scrollSpeed;
				_verticalScrollSpeed = Mathf.Max( _verticalScrollSpeed, -_scrollMaxSpeed);
				_verticalScrollSpeed = Mathf.Min( _verticalScrollSpeed, _scrollMaxSpeed);
			}
		}
		// Run after setting the speeds, so an axis already past an edge loses its fling and
		// bounces back instead.
		CheckBounceDirection();
		_isDragging = false;
		_hasTouchDown = true;
	}

	/// <summary>
	/// Setting _isDragging keeps the scroll bars from fading while the finger moves.
	/// </summary>
	public override void OnMouseDrag () {
		base.OnMouseDrag ();
		PassMouseDragToSubViews ();
		_isDragging = true;
	}

	/// <summary>
	/// Order matters: the content view and its transform must exist before MakeScrollBar, whose
	/// UpdateScrollBar reads both.
	/// </summary>
	private void CustomInit() {
		MakeContentView();
		_contentViewTransform = contentView.transform;
		MakeScrollBar();
		// make pan gesture
		_panGestureRecognizer = GetComponent<UIScrollViewPanGestureRecognizer>();
		// A recognizer already on the object is kept as is; target and method are set only on one
		// created here.
		if(_panGestureRecognizer == null) {
			_panGestureRecognizer = gameObject.AddComponent<UIScrollViewPanGestureRecognizer>();
			_panGestureRecognizer.target = gameObject;
			_panGestureRecognizer.methodName = "OnPanGesture";
			AddGestureRecognizer(_panGestureRecognizer);
		}
		// make down gesture
		_delayedMouseDownGestureRecognizer = GetComponent<UIDelayedMouseDownGestureRecognizer>();
		if( _delayedMouseDownGestureRecognizer == null ) {
			_delayedMouseDownGestureRecognizer = gameObject.AddComponent<UIDelayedMouseDownGestureRecognizer> ();
			_delayedMouseDownGestureRecognizer.target = gameObject;
			_delayedMouseDownGestureRecognizer.methodName = "OnDelayedMouseDown";
			AddGestureRecognizer (_delayedMouseDownGestureRecognizer);
		}
	}

	/// <summary>
	/// Builds or reuses each configured bar, wires its pan recognizer to this view's handler by
	/// method name, then sizes the bars and hides them.
	/// </summary>
	private void MakeScrollBar() {
		// make horizontal scroll bar
		if(_horiztalScrollBarImageViewPrefab) {
			// Reuse by marker avoids a second bar when the view is set up again.
			_horizontalScrollBarImageView = GetComponentInChildrenWithMarker(_horizontalScrollBarImageViewMarker) as UIImageView;
			if(_horizontalScrollBarImageView == null) {
				_horizontalScrollBarImageView = GameObject.Instantiate(_horiztalScrollBarImageViewPrefab).GetComponent<UIImageView>();
				_horizontalScrollBarImageView.transform.parent = _transformRef;
				_horizontalScrollBarImageView.marker = _horizontalScrollBarImageViewMarker;
				_horizontalScrollBarImageView.gameObject.name = "HorizontalScrollBar";
				// z of -10 places the bar in front of the content at z contentViewOffsetZ.
				_horizontalScrollBarImageView.transform.localPosition = new Vector3(0, 0, -10);
				UIPanGestureRecognizer panGestureRecognizer = _horizontalScrollBarImageView.GetComponent<UIPanGestureRecognizer>();
				if(panGestureRecognizer != null) {
					panGestureRecognizer.target = gameObject;
					panGestureRecognizer.methodName = "OnHorizontalScrollBarPanGesture";
				}
			}
		}
		// make vertical scroll bar
		if(_verticalScrollBarImageViewPrefab) {
			_verticalScrollBarImageView = GetComponentInChildrenWithMarker(_verticalScrollBarImageViewMarker) as UIImageView;
			if(_verticalScrollBarImageView == null) {
				_verticalScrollBarImageView = GameObject.Instantiate(_verticalScrollBarImageViewPrefab).GetComponent<UIImageView>();
				_verticalScrollBarImageView.transform.parent = _transformRef;
				_verticalScrollBarImageView.marker = _verticalScrollBarImageViewMarker;
				_verticalScrollBarImageView.gameObject.name = "VerticalScrollBar";
				_verticalScrollBarImageView.transform.localPosition = new Vector3(0, 0, -10);
				UIPanGestureRecognizer panGestureRecognizer = _verticalScrollBarImageView.GetComponent<UIPanGestureRecognizer>();
				if(panGestureRecognizer != null) {
					panGestureRecognizer.target = gameObject;
					panGestureRecognizer.methodName = "OnVerticalScrollBarPanGesture";
				}
			}
		}
		// Update sizes the bars and marks them shown; the following hide makes them start
		// invisible with _isShowScrollBar cleared.
		UpdateScrollBar();
		HideScrollBar();
	}

	/// <summary>
	/// Reuses a child with the content marker or creates a transparent one at contentViewOffsetZ,
	/// initially the same size as this view.
	/// </summary>
	private void MakeContentView() {
		contentView = GetComponentInChildrenWithMarker( _contentViewMarker );
		// Unity's bool conversion treats a missing or destroyed view as false.
		if(contentView == false) {
			contentView = UIKitMaker.MakeView("ContentView", _transformRef);
			contentView.backgroundColor = new Color(0f, 0f, 0f, 0f);
			_contentViewTransform = contentView.transform;
			_contentViewTransform.localPosition = new Vector3(0,0, contentViewOffsetZ);
			contentView.marker = _contentViewMarker;
			contentView.width = width;
			contentView.height = height;
		}
	}
}
