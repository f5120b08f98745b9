/*
 * Scene logic for choosing a country and a language before the game continues. SceneInit
 * preselects the country matching the device country code and the language matching the current
 * setting, titles the two buttons and shows a help alert. Each button opens the shared
 * LanguageCountryPopup with a list of names and the current index, and the choice comes back
 * through SelectCountry or SelectLanguage. A language change needs a confirmation and a datatable
 * reload. The next button needs a country, confirms it, saves its code and loads the next scene.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CountrySelectLogic : LSSceneLogic
{

	private List<_Datatable.Country>	_countryDataList = new List<_Datatable.Country>();
	/// <summary>
	/// -1 means nothing is selected; otherwise it is an index into _countryDataList.
	/// </summary>
	private int 						_selectedCountryIndex = -1;

	private List<_Datatable.Language>	_languageDataList = new List<_Datatable.Language>();
	private int 						_selectedLanguageIndex = -1;

	[SerializeField]
	private LanguageCountryPopup	_languageCountryPopup;

	[SerializeField]
	private UIView		_contentPopup;

	[SerializeField]
	private UIButton	_languageSelectButton;

	[SerializeField]
	private UIButton	_countrySelectButton;

	/// <summary>
	/// Reapplies both titles so that an empty country falls back to the "none" text in the new
	/// language.
	/// </summary>
	public override void ChangedLanguage()
	{
		base.ChangedLanguage();

		SetCountryButtonTitle(_selectedCountryIndex < 0 ? string.Empty : _countryDataList[_selectedCountryIndex].CountryName);
		SetLanguageButtonTitle(_selectedLanguageIndex < 0 ? string.Empty : _languageDataList[_selectedLanguageIndex].LanguageName);
	}
	
	protected override void SceneInit()
	{
		base.SceneInit();

		// The code is upper-cased before matching CountryCode. FindIndex returns -1 when nothing
		// matches, which leaves the button showing the "none" text.
		string defaultCountryCode = STPluginManager.inst.GetCountryCode().ToUpper();
		string currentLanguageType = LSUIHandler.Inst.language.GetLanguageType();

		_countryDataList = DatatableManager.GetCountryDataList();
		_selectedCountryIndex = _countryDataList.FindIndex((_Datatable.Country oneCountryData) => { return oneCountryData.CountryCode == defaultCountryCode; });

		_languageDataList = DatatableManager.GetLanguageDataList();
		_selectedLanguageIndex = _languageDataList.FindIndex((_Datatable.Language oneLanguageData) => { return oneLanguageData.LanguageType == currentLanguageType; });

		SetCountryButtonTitle(_selectedCountryIndex < 0 ? string.Empty : _countryDataList[_selectedCountryIndex].CountryName);
		SetLanguageButtonTitle(_selectedLanguageIndex < 0 ? string.Empty : _languageDataList[_selectedLanguageIndex].LanguageName);

		SSEventChecker.inst.CheckStep(SSEventChecker.Step.Show_LanguageCountryInformation);
		SSAlertView.ShowConfirmAlertView(UIText.COUNTRY_HELP_POPUP_TITLE);
	}
	
	protected override void ShowAnimation (Action endOfShowAnimation, System.Action endedShowAnimationEvent)
	{
		// The callback passed on runs the popup show animation of _contentPopup.
		base.ShowAnimation(endOfShowAnimation, () => 
		{ 
			AnimationEffect.PopupShowAnimation(_contentPopup);
		});
	}

	private void NextScene()
	{
		SSEventChecker.inst.CheckStep(SSEventChecker.Step.Select_LanguageCountry);

		// isAgree 0 leads to Provision. Otherwise a failed LoadAccount leads to StartMenu and a
		// successful one to Intro.
		if(LSUIHandler.Inst.provisionData.isAgree == 0)
		{
			SceneManager.Inst.LoadSceneAsync("Provision");
		}
		else
		{
			if(LSHandler.Inst.LoadAccount() == false)
			{
				SceneManager.Inst.LoadSceneAsync("StartMenu");
			}
			else
			{
				SceneManager.Inst.LoadSceneAsync("Intro");
			}
		}
	}

	private void SetCountryButtonTitle(string name)
	{
		// Null or empty shows the localized "none" text. The language button has no such fallback
		// and shows the empty title as is.
		if(name == null || name == string.Empty)
		{
			_countrySelectButton.SetTitle(UIControl.UIControlState.Normal, DatatableManager.GetUIText(UIText.COUNTRY_CONTENT_COUNTRY_NONE_NAME));
		}
		else
		{
			_countrySelectButton.SetTitle(UIControl.UIControlState.Normal, name);
		}
	}

	private void SetLanguageButtonTitle(string name)
	{
		_languageSelectButton.SetTitle(UIControl.UIControlState.Normal, name);
	}

	/// <summary>
	/// Takes the index as given, including -1 with an empty name when the popup had no valid
	/// selection, which shows "none".
	/// </summary>
	private void SelectCountry(int index, string name)
	{
		_selectedCountryIndex = index;
		SetCountryButtonTitle(name);
	}

	private void SelectLanguage(int index, string name)
	{
		// A negative or unchanged index is ignored. Otherwise the index is stored only after the
		// language change succeeds.
		if(index < 0 || index == _selectedLanguageIndex)
			return;

		SSAlertView.ShowConfirmAlertView(UIText.GAMESETTING_LANGUAGE_CHANGE_NOTICE, (UIAlertView alertView) => 
			{
				ChangeLanguage(_languageDataList[index], () => { _selectedLanguageIndex = index;});
			}
		);
	}

	private void ChangeLanguage(_Datatable.Language languageData, System.Action success)
	{
		// GameSetting is reset and the loading view hidden on both outcomes. On success the
		// caller's callback runs before the new language is saved.
		SceneManager.Inst.ShowLoadingView(0.3f);

		Datatable.Inst.SetLanguage(languageData.LanguageType, (bool failure) =>
		{
			GameSetting.Inst.Reset();
			SceneManager.Inst.HideLoadingView();

			if(failure)
			{
				SSAlertView.ShowConfirmAlertView(UIText.GAMESETTING_LANGUAGE_CHANGE_FAILED);
			}
			else
			{
				if(success != null)
				{
					success();
				}

				LSUIHandler.Inst.language.SetLanguage(languageData);
				LSUIHandler.Inst.SaveData();
			}
		});
	}


	#region action
	private void TouchLanguageSelectButton(UIButton button)
	{
		// Names are added in data-list order, so the index returned by the popup maps straight
		// back into _languageDataList.
		List<string> languageDataList = new List<string>();

		for(int index=0; index<_languageDataList.Count; ++index)
		{
			languageDataList.Add(_languageDataList[index].LanguageName);
		}

		_languageCountryPopup.Show
		(
			DatatableManager.GetUIText(UIText.GAMESETTING_LANGUAGE_CHANGE_TITLE),
			languageDataList,
			_selectedLanguageIndex,
			SelectLanguage
		);
	}

	private void TouchCountrySelectButton(UIButton button)
	{
		// Same order as _countryDataList, so the returned index maps straight back into it.
		List<string> countryDataList = new List<string>();

		for(int index=0; index<_countryDataList.Count; ++index)
		{
			countryDataList.Add(_countryDataList[index].CountryName);
		}

		_languageCountryPopup.Show
		(
			DatatableManager.GetUIText(UIText.COUNTRY_SELECT_TITLE), 
			countryDataList, 
			_selectedCountryIndex, 
			SelectCountry
		);
	}

	private void TouchNextButton(UIButton button)
	{
		// Without a country only a warning appears. Otherwise the code is saved and the scene
		// changes only after the user confirms the formatted message.
		if(_selectedCountryIndex < 0)
		{
			SSAlertView.ShowConfirmAlertView(UIText.COUNTRY_NONE_SELECT_WARNING_MESSAGE);
			return;
		}

		string message = LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.COUNTRY_SELECT_WARNING_MESSAGE), _countryDataList[_selectedCountryIndex].CountryName);

		SSAlertView.ShowConfirmCancelAlertView(message, (UIAlertView alertView) => {

			LSUIHandler.Inst.country.countryCode = _countryDataList[_selectedCountryIndex].CountryCode;
			LSUIHandler.Inst.SaveData();

			NextScene();
		}, null);

	}
	#endregion
}
