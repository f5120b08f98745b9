/*
 * Shows the time left until a finish time, measured against the server clock, as a countdown on a
 * text label, an image label, or both. Start saves the labels' colors and builds an STUpdateTimer
 * bound to the day-format refresh. That refresh is invoked once right away and then fed each
 * frame's delta time from Update. At zero the text turns red, and with auto-hide the object is
 * deactivated, which also stops Update from driving further refreshes. SetFinishTime can be called
 * at any time, and the next refresh uses the new value.
 */
using UnityEngine;

public class SSTimer : MonoBehaviour
{
	[SerializeField] private UILabel _timerLabel;
	[SerializeField] private UIImageLabel _timerImageLabel;
	[SerializeField] private bool _isAutoHide;
	private long _finishTime;
    private STUpdateTimer _updateTimer;
    /// <summary>
    /// Shared by all instances; replaces the font color while no time is left.
    /// </summary>
    private static Color TimeOverColor = Color.red;
	private Color _originalLabelColor;
	private Color _originalImageLabelColor;

	void Start()
	{
		if (_timerLabel != null)
		{
			_originalLabelColor = _timerLabel.fontColor;
		}
		if (_timerImageLabel != null)
		{
			_originalImageLabelColor = _timerImageLabel.fontColor;
		}

		// 1.0f is passed with the callback as the interval argument. The immediate Invoke fills
		// the labels without waiting for the first check.
		_updateTimer = new STUpdateTimer(UpdateTimerDayFormat, 1.0f);
		_updateTimer.Invoke();
	}

	// Update is called once per frame
	void Update ()
	{
        _updateTimer.CheckTimeData(Time.deltaTime);
	}

	public void SetFinishTime(long finishTime)
	{
		_finishTime = finishTime;
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}
	
	public void Hide()
	{
		gameObject.SetActive(false);
	}

	private void UpdateTimer()
	{
		// The difference is clamped at 0 so a past finish time never shows a negative value. It is
		// then divided by 1000, treating both times as milliseconds.
		long timeLeft = (long)Mathf.Max(0, _finishTime - LSHandler.Inst.serverTime);
		timeLeft /= 1000;
		if (timeLeft <= 0)
		{
			timeLeft = 0;
			if (_isAutoHide)
			{
				Hide();
			}
		}

		// Hours are not capped in this hh:mm:ss variant, so long spans show as large hour counts.
		long hour = timeLeft / GameDefine.HOUR_SEC;
		long min = (timeLeft % GameDefine.HOUR_SEC) / GameDefine.MIN_SEC;
		long sec = timeLeft % GameDefine.MIN_SEC;
		if (_timerLabel != null)
		{
			_timerLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0:00}:{1:00}:{2:00}", hour, min, sec);
			_timerLabel.fontColor = (timeLeft <= 0) ? TimeOverColor : _originalLabelColor;
		}
		if (_timerImageLabel != null)
		{
			_timerImageLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0:00}:{1:00}:{2:00}", hour, min, sec);
			_timerImageLabel.fontColor = (timeLeft <= 0) ? TimeOverColor : _originalImageLabelColor;
		}
	}

	private void UpdateTimerDayFormat()
	{
		long timeLeft = (long)Mathf.Max(0, _finishTime - LSHandler.Inst.serverTime);
		timeLeft /= 1000;
		if (timeLeft <= 0)
		{
			timeLeft = 0;
			if (_isAutoHide)
			{
				Hide();
			}
		}

		// Whole days come from whole hours divided by 24, and hour keeps only the remainder under
		// a day; all four parts go into the MISSION_LEFT_TIME format.
		long day = timeLeft / GameDefine.HOUR_SEC / 24;
		long hour = (timeLeft / GameDefine.HOUR_SEC) % 24;
		long min = (timeLeft % GameDefine.HOUR_SEC) / GameDefine.MIN_SEC;
		long sec = timeLeft % GameDefine.MIN_SEC;

		if (_timerLabel != null)
		{
			_timerLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat(UIText.MISSION_LEFT_TIME, day, hour, min, sec);
			_timerLabel.fontColor = (timeLeft <= 0) ? TimeOverColor : _originalLabelColor;
		}
		if (_timerImageLabel != null)
		{
			_timerImageLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat(UIText.MISSION_LEFT_TIME, day, hour, min, sec);
			_timerImageLabel.fontColor = (timeLeft <= 0) ? TimeOverColor : _originalImageLabelColor;
		}
	}
};
