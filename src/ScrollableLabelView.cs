/*
 * Shows text in a label inside a scroll view and lets the user edit it with the on-screen
 * keyboard. While a keyboard opened here is visible, Update copies its text, cut to textLimit,
 * into the label through the text property. The property's setter resizes the scroll content,
 * toggles the scroll bar background and refreshes the character count. Closing the keyboard or
 * disabling the component drops the keyboard reference, so polling stops.
 */
using UnityEngine;

/// <summary>
/// スクロールできるラベル。
/// </summary>
public class ScrollableLabelView : MonoBehaviour
{
	public delegate void TapInputLabelDelegateMethod(UITapGestureRecognizer tapGestureDelegate);

	[SerializeField] private UIView interactiveView = null;
	[SerializeField] private UILabel inputLabel = null;
	[SerializeField] private UILabel countLabel = null;
	[SerializeField] private UIScrollView scrollView = null;
	[SerializeField] private UISlicedImageView scrollBarBackgroundImageView = null;

	public TapInputLabelDelegateMethod tapInputLabelDelegate;

	private TouchScreenKeyboard keyboard = null;
	/// <summary>
	/// A value of 0 or less means no limit and hides the count label; the value stays -1 until Init
	/// sets it.
	/// </summary>
	private int textLimit = -1;
	public string text
	{
		get
		{
			return inputLabel.text;
		}
		set
		{
			inputLabel.text = value;
			UpdateControls();
		}
	}

	void Update()
	{
		if (keyboard != null)
		{
			if (TouchScreenKeyboard.visible)
			{
				// Truncating the keyboard's own text stops the user from typing past the limit,
				// not just the label from showing it.
				if (textLimit > 0 && keyboard.text.Length > textLimit)
				{
					keyboard.text = keyboard.text.Substring(0, textLimit);
				}
				text = keyboard.text;
			}
			else
			{
				HideKeyboard();
			}
		}
	}

	void OnDisable()
	{
		HideKeyboard();
	}

	/// <summary>
	/// 初期化。
	/// </summary>
	/// <param name="text">表示するテキスト</param>
	/// <param name="textLimit">制限文字数</param>
	/// <param name="isShowKeyboard">初期化時にキーボードを表示するか</param>
	public void Init(string text, int textLimit, bool isShowKeyboard, bool isEditable)
	{
		// Set before text, because the text setter calls UpdateControls, which reads textLimit for
		// the count label.
		this.textLimit = textLimit;
		this.text = text;

		if (interactiveView != null)
		{
			interactiveView.isUserInteractive = isEditable;
		}

		if (isShowKeyboard)
		{
			ShowKeyboard();
		}
	}

	public void ShowKeyboard()
	{
		// Returns when any keyboard is already on screen, so a second request does not open
		// another.
		if (TouchScreenKeyboard.visible)
		{
			return;
		}

		// Opens with the current text, no autocorrection, a single line, not secure, not an alert,
		// and an empty placeholder.
		keyboard = TouchScreenKeyboard.Open(
			inputLabel.text,
			TouchScreenKeyboardType.Default,
			false,
			false,
			false,
			false,
			string.Empty
		);
	}

	public void HideKeyboard()
	{
		if (keyboard == null)
		{
			return;
		}

		// Closes the keyboard; clearing the field also stops Update from polling it.
		keyboard.active = false;
		keyboard = null;
	}

	private void UpdateControls()
	{
		float height = scrollView.height;
		float textHeight = inputLabel.renderer.bounds.size.y;
		Vector3 position = scrollView.contentView.transform.localPosition;

		// 表示サイズを計算して現実的な値を指定しないと追随してくれない。
		scrollView.contentView.height = textHeight;
		// When the text is taller than the view, the content is offset by the overflow, e.g. view
		// 200 and text 300 gives y = -100. Text of 150 would give 50, which is clamped to 0.
		scrollView.contentView.transform.localPosition = new Vector3(
			position.x,
			Mathf.Min(0, -(textHeight - height)),
			position.z
		);
		// The label is never shorter than the view, so short text still fills the visible area.
		inputLabel.height = Mathf.Max(height, textHeight);

		// The scroll bar background appears only when the text is taller than the view.
		scrollBarBackgroundImageView.gameObject.SetActive(height < textHeight);

		if (countLabel != null)
		{
			bool isShowCount = textLimit > 0;
			if (isShowCount)
			{
				countLabel.text = string.Format(
					DatatableManager.GetUIText(UIText.SUBMENU_TEXTLIMIT),
					inputLabel.text.Length,
					textLimit
				);
			}

			countLabel.gameObject.SetActive(isShowCount);
		}
	}

	private void TapInputLabel(UITapGestureRecognizer tapGestureRecognizer)
	{
		// Opens the keyboard before forwarding the recognizer, so the delegate runs with the
		// keyboard already requested.
		ShowKeyboard();
		if (tapInputLabelDelegate != null)
		{
			tapInputLabelDelegate(tapGestureRecognizer);
		}
	}
};
