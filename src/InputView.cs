/*
 * Edit popup around a Unity InputField. Show fills the field with the given text (null becomes
 * empty), remembers it, stores the delegate, animates in and focuses the field; the value-change
 * and end-edit handlers keep _currentText current. Confirm passes the current text with true,
 * cancel passes the original text with false, and neither hides the view.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class InputView : MonoBehaviour
{
	[SerializeField]
	private InputField _inputField;
	
	private Action<bool, string> _completeDelegate;
	
	private string _initText = string.Empty;
	private string _currentText = string.Empty;

	public void Show (string text, Action<bool, string> completeDelegate)
	{
		// Ignored while already visible, so the stored initial text and delegate are not replaced
		// mid-edit.
		if ( gameObject.activeInHierarchy ) {
			return;
		}
		
		if (text == null) {
			text = string.Empty;
		}
		
		_initText = text;
		_currentText = _initText;
		_inputField.text = _initText;
		
		_completeDelegate = completeDelegate;
		
		AnimationEffect.InputViewShowAnimation(gameObject, null);
		
		_inputField.ActivateInputField();
	}
	
	public void Hide ()
	{
		if ( !gameObject.activeInHierarchy ) {
			return;
		}
			
		AnimationEffect.InputViewHideAnimation(gameObject, null);
	}
	
	private void CallCompleteDelegate (bool comfirm, string text)
	{
		if (_completeDelegate != null) {
			_completeDelegate(comfirm, text);
		}	
	}
	
	public void OnInputFieldValueChange (InputField inputField)
	{
		_currentText = inputField.text;
	}
	
	public void EndInputFieldEdit (InputField inputField)
	{
		_currentText = inputField.text;
	}
	
	public void TouchConfirmButton()
	{
		CallCompleteDelegate(true, _currentText);
	}

	public void TouchCancelButton()
	{
		CallCompleteDelegate(false, _initText);
	}
}
