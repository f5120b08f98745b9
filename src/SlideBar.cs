/*
 * Horizontal slider that maps a value from 0 to 1 onto the thumb's x position along the bar, and
 * sends every change to a target method. Redraw must run first to work out the bar's usable range;
 * Start calls it. Dragging converts the touch point into bar-local x and sets currentValue, which
 * clamps the value, moves the thumb and raises the event.
 */
using UnityEngine;

public class SlideBar : MonoBehaviour {
	[SerializeField]
	UIImageView barImage;
	[SerializeField]
	UIButton thumbButton;

	[SerializeField]
	private float _currentValue = 0;
	public float currentValue {
		set {
            if (_currentValue != value)
            {
                _currentValue = value;

                ChangeValue();
            }
		}

		get {
			return _currentValue;
		}
	}

	[SerializeField]
	int thumbButtonInset = 0;

	[SerializeField]
	GameObject target;

	[SerializeField]
	string methodName;

	float barMinX;
	
	float barWidth;

	bool isDowned = false;

	Vector3 thumbLocalPos;

	void Start() {
		Redraw();
	}

	[ContextMenu("RedrawObject %w")]
	public void Redraw() {
		// The inset keeps the thumb off both ends. For example, a bar at x 0 with width 200 and
		// inset 10 gives a range starting at 10 and 180 wide.
		barMinX = this.barImage.transform.localPosition.x + thumbButtonInset;
		barWidth = this.barImage.width - thumbButtonInset * 2;
		thumbLocalPos = thumbButton.transform.localPosition;
		ChangeValue();
	}

	public void SetEnable(bool enable)
	{
		thumbButton.isDisabled = !enable;
	}
	
	void PanedThumbButton() {
		if (thumbButton.isDisabled)
		{
			return;
		}

		Vector3 worldPos = UIUtility.GetTouchWorldPosition(thumbButton._myCamera);
		Vector3 localPos = barImage.transform.InverseTransformPoint(worldPos);

		// With that range, a touch at local x 100 gives (100 - 10) / 180 = 0.5. A touch at x 250
		// gives about 1.33, which ChangeValue clamps to 1.
		currentValue = (localPos.x - barMinX) / barWidth;
	}

	void ChangeValue() {
		// The field is clamped directly, so the setter does not run again and no second event is
		// raised.
		if (_currentValue < 0.0f) {
			_currentValue = 0.0f;
		}
		if (_currentValue > 1.0f) {
			_currentValue = 1.0f;
		}
		thumbLocalPos.x = barMinX + currentValue * barWidth;
		thumbButton.transform.localPosition = thumbLocalPos;

		CallEvent();
	}

    protected virtual void CallEvent()
	{
		if(target != null && methodName != null && methodName != string.Empty)
        {
			target.SendMessage(methodName, currentValue);
        }
	}
}
