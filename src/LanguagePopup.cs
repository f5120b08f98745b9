/*
 * Popup listing up to _maxDataCount interface languages as radio-style buttons. Start loads and
 * caps the language list, then builds one button per entry and grows the background to fit.
 * Tapping a button only changes the pending selection. After an alert, the confirm handler
 * switches the data tables, saves the choice, checks fonts, logs out and restarts the game.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class LanguagePopup : MonoBehaviour
{
	[SerializeField]
	private GameObject _languageButtonPrefab;

	[SerializeField]
	private UIView _thisView;

	[SerializeField]
	private UISlicedImageView _backgroundImageView;

	[SerializeField]
	private UILabel _titleLabel;

	[SerializeField]
	private UIButton _closeButton;

	/// <summary>
	/// Set by Show and run by Hide before the hide animation starts.
	/// </summary>
	private Action _hideDelegate;

	/// <summary>
	/// Starts as the entry matching the current interface language, or null when none matches.
	/// </summary>
	private _Datatable.Language _selectedLanguageData;

	private int _maxDataCount = 8;

	private float _languageButtonYPosition = -40f;

	private float _languageButtonHeight = 60f;

	private float _languageButtonYTerm = 20f;

	private List<_Datatable.Language> _languageDataList = new List<_Datatable.Language>();

	private List<LanguageButton> _languageButtonList = new List<LanguageButton>();

	private void Start()
	{
		this._languageDataList = DatatableManager.GetLanguageDataList();
		// Caps the list at _maxDataCount entries. The start index equals the cap, so with 10
		// entries and a cap of 8 this removes 2 items starting at index 8.
		if (this._languageDataList.Count > this._maxDataCount)
		{
			this._languageDataList.RemoveRange(this._maxDataCount, this._languageDataList.Count - this._maxDataCount);
		}
		this.MakeLanguageButton();
	}

	public void Show(Action hideDelegate)
	{
		this._hideDelegate = hideDelegate;
		AnimationEffect.PopupShowAnimation(this._thisView, null);
	}

	public void Hide()
	{
		if (this._hideDelegate != null)
		{
			this._hideDelegate();
		}
		AnimationEffect.PopupHideAnimation(this._thisView, null);
	}

	private void MakeLanguageButton()
	{
		int count = this._languageDataList.Count;
		// Each button takes its height plus a gap, 80 units by default. The background grows by
		// that much per button, the title moves up and the close button down by half the growth,
		// and buttons stack downward from the top. With 3 languages the growth is 240, the title
		// rises 120, the buttons sit at y 80, 0 and -80, and the close button drops 120.
		float buttonStep = this._languageButtonHeight + this._languageButtonYTerm;
		float addedHeight = (float)count * buttonStep;
		this._backgroundImageView.height += addedHeight;
		this._titleLabel.transform.localPosition = new Vector3(this._titleLabel.transform.localPosition.x, this._titleLabel.transform.localPosition.y + addedHeight * 0.5f, this._titleLabel.transform.localPosition.z);
		float buttonY = this._languageButtonYPosition + addedHeight * 0.5f;
		string languageType = LSUIHandler.Inst.language.GetLanguageType();
		for (int i = 0; i < this._languageDataList.Count; i++)
		{
			LanguageButton component = UnityEngine.Object.Instantiate<GameObject>(this._languageButtonPrefab).GetComponent<LanguageButton>();
			// An instance without a LanguageButton gets no position or selection and does not
			// advance buttonY.
			if (!(component == null))
			{
				bool isCurrent = this._languageDataList[i].LanguageType == languageType;
				if (isCurrent)
				{
					this._selectedLanguageData = this._languageDataList[i];
				}
				this._languageButtonList.Add(component);
				component.SetLanguageData(this._languageDataList[i], isCurrent, new Action<LanguageButton, _Datatable.Language>(this.TouchLanguageButton));
				component.transform.parent = this._backgroundImageView.transform;
				component.transform.localPosition = new Vector3(0f, buttonY, -0.1f);
				buttonY -= buttonStep;
			}
		}
		this._closeButton.transform.localPosition = new Vector3(this._closeButton.transform.localPosition.x, this._closeButton.transform.localPosition.y - addedHeight * 0.5f, this._closeButton.transform.localPosition.z);
	}

	private void TouchLanguageButton(LanguageButton languageButton, _Datatable.Language languageData)
	{
		// Re-tapping the already selected language does nothing; otherwise only the tapped button
		// is marked selected.
		if (this._selectedLanguageData == languageData)
		{
			return;
		}
		this._selectedLanguageData = languageData;
		for (int i = 0; i < this._languageButtonList.Count; i++)
		{
			this._languageButtonList[i].SetSelected(this._languageButtonList[i] == languageButton);
		}
	}

	private void TouchConfirmButton(UIButton button)
	{
		// With no choice, or a choice equal to the current language, the popup just closes.
		if (this._selectedLanguageData == null || this._selectedLanguageData.LanguageType == LSUIHandler.Inst.language.GetLanguageType())
		{
			this.Hide();
		}
		else
		{
			SSAlertView.ShowConfirmCancelAlertView(UIText.GAMESETTING_LANGUAGE_CHANGE_NOTICE, delegate(UIAlertView alertView)
			{
				this.ChangeLanguage(this._selectedLanguageData);
			}, null);
		}
	}

	private void ChangeLanguage(_Datatable.Language languageData)
	{
		SceneManager.Inst.ShowLoadingView(0.3f);
		// The callback's flag is true on failure, in which case only an alert is shown and the
		// saved language is left alone. On success the choice is saved before the font check, and
		// the logout and restart into "CI" follow only when that check calls back.
		Datatable.Inst.SetLanguage(languageData.LanguageType, delegate(bool failure)
		{
			SceneManager.Inst.HideLoadingView();
			if (failure)
			{
				SSAlertView.ShowConfirmAlertView(UIText.GAMESETTING_LANGUAGE_CHANGE_FAILED, null);
			}
			else
			{
				LSUIHandler.Inst.language.SetLanguage(languageData);
				LSUIHandler.Inst.SaveData();
				DownloadManager.Inst.CheckFont(delegate
				{
					LSHandler.Inst.Logout();
					SceneManager.Inst.Restart("CI");
				});
			}
		});
	}
}
