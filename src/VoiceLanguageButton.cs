/*
 * One row of the voice-language popup: a radio image, a name label and a download button whose
 * selected state switches between download and cancel. SetData binds a language and three
 * callbacks, hides the download button and marks the row selected when its language matches the
 * saved voice setting. Taps are forwarded to the callbacks along with this row.
 */
using UnityEngine;

public class VoiceLanguageButton : MonoBehaviour
{
	/// <summary>
	/// None hides the download button; Download shows it unselected and Cancel shows it selected.
	/// </summary>
	public enum DownloadButtonState
	{
		None,
		Download,
		Cancel
	}

	public delegate void VoiceLanguageTapDelegateMethod(VoiceLanguageButton voiceLanguageButton, string languageType);

	public delegate void DownloadButtonDelegateMethod(VoiceLanguageButton voiceLanguageButton);

	public delegate void CancelDownloadButtonDelegateMethod(VoiceLanguageButton voiceLanguageButton);

	[SerializeField]
	private UIImageView _radioButtonImageView;

	[SerializeField]
	private UILabel _languageLabel;

	[SerializeField]
	private UIButton _downloadButton;

	private VoiceLanguageButton.VoiceLanguageTapDelegateMethod _voiceLanguageTapDelegate;

	private VoiceLanguageButton.DownloadButtonDelegateMethod _downloadButtonDelegate;

	private VoiceLanguageButton.CancelDownloadButtonDelegateMethod _cancelDownloadButtonDelegate;

	private _Datatable.Language _voiceLanguage;

	private bool _isSelected;

	public string languageType
	{
		get
		{
			// Empty when no language is bound. Empty is also the type that the popup's
			// SetUnusedVoice selects.
			return (this._voiceLanguage != null) ? this._voiceLanguage.LanguageType : string.Empty;
		}
	}

	public bool isSelected
	{
		get
		{
			return this._isSelected;
		}
	}

	public void SetData(_Datatable.Language voiceLanguage, VoiceLanguageButton.VoiceLanguageTapDelegateMethod voiceLanguageTapDelegate, VoiceLanguageButton.DownloadButtonDelegateMethod downloadButtonDelegate, VoiceLanguageButton.CancelDownloadButtonDelegateMethod cancelDownloadButtonDelegate)
	{
		this._voiceLanguage = voiceLanguage;
		this._voiceLanguageTapDelegate = voiceLanguageTapDelegate;
		this._downloadButtonDelegate = downloadButtonDelegate;
		this._cancelDownloadButtonDelegate = cancelDownloadButtonDelegate;
		this._languageLabel.text = this._voiceLanguage.LanguageName;
		this.SetDownloadButtonState(VoiceLanguageButton.DownloadButtonState.None);
		this.SetSelected(this._voiceLanguage.LanguageType == LSUIHandler.Inst.gameSettingData.voiceLanguageType);
	}

	public void SetSelected(bool isSelected)
	{
		this._isSelected = isSelected;
		// Swaps the radio sprite by name; the flag is kept for the popup's confirm handler to
		// read.
		this._radioButtonImageView.SetTk2dImage((!this._isSelected) ? "radio_unselected" : "radio_selected", null);
	}

	public void SetDownloadButtonState(VoiceLanguageButton.DownloadButtonState downloadButtonState)
	{
		switch (downloadButtonState)
		{
		case VoiceLanguageButton.DownloadButtonState.None:
			this._downloadButton.gameObject.SetActive(false);
			break;
		case VoiceLanguageButton.DownloadButtonState.Download:
			this._downloadButton.gameObject.SetActive(true);
			this._downloadButton.isSelected = false;
			break;
		case VoiceLanguageButton.DownloadButtonState.Cancel:
			this._downloadButton.gameObject.SetActive(true);
			this._downloadButton.isSelected = true;
			break;
		}
	}

	private void TapVoiceLanguage(UITapGestureRecognizer tapGestureRecognizer)
	{
		if (this._voiceLanguageTapDelegate != null)
		{
			this._voiceLanguageTapDelegate(this, this._voiceLanguage.LanguageType);
		}
	}

	private void TouchDownloadButton(UIButton button)
	{
		if (this._downloadButtonDelegate == null)
		{
			return;
		}
		// An unselected button is in the Download state and starts a download; a selected one is
		// in Cancel and cancels. Nothing happens when no download callback was bound.
		if (!button.isSelected)
		{
			this._downloadButtonDelegate(this);
		}
		else
		{
			this._cancelDownloadButtonDelegate(this);
		}
	}
}
