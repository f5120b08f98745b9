/*
 * A lazily created singleton tooltip that shows text in a bubble above a given point, scaling in
 * and out. Show sizes the background from the label, clamps the position to a fixed box and
 * cancels any running hide, which the _isHiding flag marks.
 */
using UnityEngine;

public class TextTooltipView : MonoBehaviour
{
	private static float animationTime = 0.08f;
	private static float termY = 80.0f;

	[SerializeField] private UIView _thisView;
	[SerializeField] private UISlicedImageView _backgroundImageView;
	[SerializeField] private UILabel _textLabel;
	private static TextTooltipView _inst;
	private bool _isHiding;
	public static TextTooltipView inst
	{
		get
		{
			if (_inst == null)
			{
				_inst = Make();
			}
			return _inst;
		}
	}

	private static Vector2 halfScreenSize;
	private static RectOffset bounds;
	private static RectOffset screenBounds;
	private static TextTooltipView Make()
	{
		if (_inst != null) return _inst;

		halfScreenSize = new Vector2(320.0f, 568.0f);
		bounds = new RectOffset(20, 20, 20, 20);
		// With the 320x568 half size and 20 margins this gives left -300, right 300, top 548,
		// bottom -548.
		screenBounds = new RectOffset(
			(int)(-halfScreenSize.x) + bounds.left, (int)halfScreenSize.x - bounds.right,
			(int)halfScreenSize.y - bounds.top, (int)(-halfScreenSize.y) + bounds.bottom);

		var go = Object.Instantiate(Resources.Load("prefab/TextTooltipView")) as GameObject;
		var view = go.GetComponent<TextTooltipView>();

		// Setting transform.parent keeps world position, so the prefab's local position is saved
		// and restored.
		var position = view.transform.localPosition;
		view.transform.parent = UICamera.skinCamera.transform;
		view.transform.localPosition = position;

		view._thisView.gameObject.SetActive(false);

		return view;
	}

	void Awake()
	{
		// Make runs while _inst is still null, so only copies created after the getter assigns it
		// are destroyed.
		if (_inst != null)
		{
			Destroy(gameObject);
		}
	}

	public void ShowTextTooltip(string text, Vector2 showPosition)
	{
		// A visible tooltip ignores new calls unless it is mid-hide, when the hide is reversed.
		if (_thisView.gameObject.activeSelf == true && !_isHiding) return;

		_thisView.StopAllAnimation(true);
		_isHiding = false;
		// Scale 0.4 gives 0.6 × 0.08 = 0.048 s to grow.
		float remainTime = (1.0f - _thisView.transform.localScale.x);
		_thisView.gameObject.SetActive(true);
		_thisView.ChangeScaleAnimation(animationTime*remainTime, 1.0f, 1.0f, UIView.AnimationCurveOption.EaseOut);

		_textLabel.text = text;
		_backgroundImageView.width = _textLabel.fitSize.x + 20.0f;
		_backgroundImageView.height = _textLabel.fitSize.y + 17.0f;

		showPosition.y += termY;
		showPosition.x = Mathf.Clamp(showPosition.x, screenBounds.left + _backgroundImageView.width * 0.5f, screenBounds.right - _backgroundImageView.width * 0.5f);
		// Keeps y + height at or below the top bound.
		showPosition.y = Mathf.Clamp(showPosition.y, screenBounds.bottom, screenBounds.top - _backgroundImageView.height);

		_thisView.transform.localPosition = new Vector3(showPosition.x, showPosition.y, _thisView.transform.localPosition.z);
	}

	public void HideTextTooltip()
	{
		if (_thisView.gameObject.activeSelf == false) return;

		_thisView.StopAllAnimation(true);
		float remainTime = (_thisView.transform.localScale.x);
		_isHiding = true;
		// Deactivation waits for the shrink to finish.
		_thisView.ChangeScaleAnimation(animationTime*remainTime, 0.0f, 0.0f, UIView.AnimationCurveOption.EaseOut, delegate () {
			_isHiding = false;
			_thisView.gameObject.SetActive(false);
		});
	}
}
