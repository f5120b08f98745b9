/*
 * Popup for choosing a voice language and managing its downloaded voice files. ShowPopup binds the
 * serialized rows to languages. CheckVoiceDownload then shows the view, asks DownloadManager which
 * files each language still lacks, and shows download buttons wherever that list is non-empty.
 * Every handler shares _downloadVoiceFileNames, keyed by language type; it decides whether confirm
 * saves at once or asks to download, and it shrinks as downloads progress. Download and delete
 * disable the menu buttons and the Android back button until their completion callback runs.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using STExtensions;
using UnityEngine;

public class VoiceLanguageSelectPopup : MonoBehaviour
{
	[SerializeField]
	private List<VoiceLanguageButton> _voiceLanguageButtons = new List<VoiceLanguageButton>();

	[SerializeField]
	private UIView _thisView;

	[SerializeField]
	private Gauge _downloadGauge;

	[SerializeField]
	private Gauge _deleteGauge;

	[SerializeField]
	private UIButton _deleteButton;

	[SerializeField]
	private UIButton _confirmButton;

	[SerializeField]
	private UIButton _cancelButton;

	private Action _hidePopupDelegate;

	/// <summary>
	/// Rows bound to a language; rows beyond the language count stay unbound and the handlers never
	/// touch them.
	/// </summary>
	private List<VoiceLanguageButton> _useVoiceLanguageButtons = new List<VoiceLanguageButton>();

	private Dictionary<string, List<string>> _downloadVoiceFileNames = new Dictionary<string, List<string>>();

	private bool _isShow
	{
		get
		{
			return this._thisView.gameObject.activeInHierarchy;
		}
	}

	public void ShowPopup(Action hidePopupDelegate)
	{
		// Returning while visible keeps a repeated call from rebinding rows or restarting the
		// check.
		if (this._thisView.gameObject.activeInHierarchy)
		{
			return;
		}
		this._hidePopupDelegate = hidePopupDelegate;
		List<_Datatable.Language> voiceLanguages = this.GetVoiceLanguages();
		for (int i = 0; i < this._voiceLanguageButtons.Count; i++)
		{
			// Rows and languages are paired by index, so the smaller count decides how many rows
			// are bound.
			if (i >= voiceLanguages.Count)
			{
				break;
			}
			this._voiceLanguageButtons[i].SetData(voiceLanguages[i], new VoiceLanguageButton.VoiceLanguageTapDelegateMethod(this.TouchVoiceLanguageButton), new VoiceLanguageButton.DownloadButtonDelegateMethod(this.TouchDownloadButton), new VoiceLanguageButton.CancelDownloadButtonDelegateMethod(this.TouchCancelDownloadButton));
			this._useVoiceLanguageButtons.Add(this._voiceLanguageButtons[i]);
		}
		this.CheckVoiceDownload();
	}

	public void HidePopup()
	{
		if (!this._thisView.gameObject.activeInHierarchy)
		{
			return;
		}
		AnimationEffect.PopupHideAnimation(this._thisView, null);
		if (this._hidePopupDelegate != null)
		{
			this._hidePopupDelegate();
		}
	}

	private List<_Datatable.Language> GetVoiceLanguages()
	{
		List<_Datatable.Language> voiceLanguageDataList = DatatableManager.GetLanguageDataList();
		voiceLanguageDataList.Sort((_Datatable.Language voiceLanguage1, _Datatable.Language voiceLanguage2) => voiceLanguage1.ID.CompareTo(voiceLanguage2.ID));
		// The entry with a null or empty LanguageType is held out while the list is trimmed and
		// appended afterwards, so it is kept and comes last. Its empty type is the one
		// SetUnusedVoice selects.
		_Datatable.Language voiceLanguage3 = voiceLanguageDataList.Find((_Datatable.Language voiceLanguage) => voiceLanguage.LanguageType == null || voiceLanguage.LanguageType == string.Empty);
		if (voiceLanguage3 != null)
		{
			voiceLanguageDataList.Remove(voiceLanguage3);
		}
		if (voiceLanguageDataList.Count > 1)
		{
			voiceLanguageDataList.RemoveToEnd(1);
		}
		if (voiceLanguage3 != null)
		{
			voiceLanguageDataList.Add(voiceLanguage3);
		}
		return voiceLanguageDataList;
	}

	private void InitDownloadButton()
	{
		for (int i = 0; i < this._useVoiceLanguageButtons.Count; i++)
		{
			this._useVoiceLanguageButtons[i].SetDownloadButtonState(VoiceLanguageButton.DownloadButtonState.None);
		}
	}

	private void SetDownloadButton()
	{
		// Without a dictionary, every row stays in the None state that InitDownloadButton set.
		if (this._downloadVoiceFileNames == null)
		{
			return;
		}
		for (int i = 0; i < this._useVoiceLanguageButtons.Count; i++)
		{
			string languageType = this._useVoiceLanguageButtons[i].languageType;
			// A language shows Download only when it has at least one pending file name.
			if (!this._downloadVoiceFileNames.ContainsKey(languageType) || this._downloadVoiceFileNames[languageType] == null || this._downloadVoiceFileNames[languageType].Count <= 0)
			{
				this._useVoiceLanguageButtons[i].SetDownloadButtonState(VoiceLanguageButton.DownloadButtonState.None);
			}
			else
			{
				this._useVoiceLanguageButtons[i].SetDownloadButtonState(VoiceLanguageButton.DownloadButtonState.Download);
			}
		}
	}

	private void CheckVoiceDownload()
	{
		this.InitDownloadButton();
		// The loading view stays up until the check calls back. When the view is already visible
		// the check runs at once; otherwise it waits for the show animation to finish.
		SceneManager.Inst.ShowLoadingView(-1f);
		if (this._isShow)
		{
			DownloadManager.Inst.CheckVoice(delegate(Dictionary<string, List<string>> downloadVoices)
			{
				SceneManager.Inst.HideLoadingView();
				this._downloadVoiceFileNames = downloadVoices;
				this.SetDownloadButton();
			});
		}
		else
		{
			AnimationEffect.PopupShowAnimation(this._thisView, delegate
			{
				DownloadManager.Inst.CheckVoice(delegate(Dictionary<string, List<string>> downloadVoices)
				{
					SceneManager.Inst.HideLoadingView();
					this._downloadVoiceFileNames = downloadVoices;
					this.SetDownloadButton();
				});
			});
		}
	}

	private void SetDisableMenuButton(bool isDisable)
	{
		UIButton cancelButton = this._cancelButton;
		bool flag = isDisable;
		this._confirmButton.isDisabled = flag;
		this._deleteButton.isDisabled = flag;
		cancelButton.isDisabled = flag;
		// The Android back button follows the menu buttons: off while they are disabled, on again
		// when they are enabled.
		SceneManager.Inst.SetActiveAndroidBackButton(!isDisable);
	}

	private void SetUnusedVoice()
	{
		// Runs when a delete starts: the saved voice language is cleared and the row with an empty
		// language type becomes selected.
		LSUIHandler.Inst.gameSettingData.voiceLanguageType = string.Empty;
		LSUIHandler.Inst.SaveData();
		for (int i = 0; i < this._useVoiceLanguageButtons.Count; i++)
		{
			this._useVoiceLanguageButtons[i].SetSelected(this._useVoiceLanguageButtons[i].languageType == string.Empty);
		}
	}

	private void ProcessDownloadGaugeBar(int current, int max, long size)
	{
		// Only the current count is used; the gauge's maximum was set from the file count when the
		// download started.
		this._downloadGauge.currentValue = (float)current;
	}

	private void ProcessDeleteGaugeBar(int current, int max)
	{
		this._deleteGauge.currentValue = (float)current;
	}

	private void TouchVoiceLanguageButton(VoiceLanguageButton voiceLanguageButton, string languageType)
	{
		for (int i = 0; i < this._useVoiceLanguageButtons.Count; i++)
		{
			this._useVoiceLanguageButtons[i].SetSelected(this._useVoiceLanguageButtons[i] == voiceLanguageButton);
		}
	}

	private void TouchDownloadButton(VoiceLanguageButton voiceLanguageButton)
	{
		string languageType = voiceLanguageButton.languageType;
		// Returns when the language has no pending files.
		if (!this._downloadVoiceFileNames.ContainsKey(languageType) || this._downloadVoiceFileNames[languageType] == null || this._downloadVoiceFileNames[languageType].Count <= 0)
		{
			return;
		}
		this.SetDisableMenuButton(true);
		// Places the gauge 20 units below the tapped row.
		this._downloadGauge.transform.localPosition = new Vector3(this._downloadGauge.transform.localPosition.x, voiceLanguageButton.transform.localPosition.y - 20f, this._downloadGauge.transform.localPosition.z);
		this._downloadGauge.gameObject.SetActive(true);
		this._downloadGauge.maxValue = (float)this._downloadVoiceFileNames[languageType].Count;
		this._downloadGauge.currentValue = 0f;
		DownloadManager.Inst.DownloadVoice(this._downloadVoiceFileNames[languageType], delegate(int current, int max, long size)
		{
			// Each progress step drops the first pending name, so the list holds only files not
			// yet reported. With 5 files, 3 remain after 2 steps, and a cancel or a later confirm
			// sees just those.
			this._downloadVoiceFileNames[languageType].RemoveAt(0);
			this.ProcessDownloadGaugeBar(current, max, size);
		}, delegate(bool result)
		{
			this._downloadGauge.gameObject.SetActive(false);
			// On success the button hides; on failure it offers Download again.
			if (result)
			{
				voiceLanguageButton.SetDownloadButtonState(VoiceLanguageButton.DownloadButtonState.None);
			}
			else
			{
				voiceLanguageButton.SetDownloadButtonState(VoiceLanguageButton.DownloadButtonState.Download);
			}
			this.SetDisableMenuButton(false);
		});
		// Switched to Cancel after the download starts, so the next tap on this button runs
		// TouchCancelDownloadButton.
		voiceLanguageButton.SetDownloadButtonState(VoiceLanguageButton.DownloadButtonState.Cancel);
	}

	private void TouchCancelDownloadButton(VoiceLanguageButton voiceLanguageButton)
	{
		string key = voiceLanguageButton.languageType;
		if (!this._downloadVoiceFileNames.ContainsKey(key) || this._downloadVoiceFileNames[key] == null || this._downloadVoiceFileNames[key].Count <= 0)
		{
			return;
		}
		this._downloadGauge.gameObject.SetActive(false);
		// Cancels only the names still listed, meaning files not yet reported by the progress
		// callback.
		DownloadManager.Inst.CancelDownloadVoice(this._downloadVoiceFileNames[key]);
		voiceLanguageButton.SetDownloadButtonState(VoiceLanguageButton.DownloadButtonState.Download);
		this.SetDisableMenuButton(false);
	}

	private void TouchDeleteVoiceButton(UIButton button)
	{
		this.SetDisableMenuButton(true);
		// Download buttons stay hidden while deleting; CheckVoiceDownload restores them in the
		// completion callback.
		this.InitDownloadButton();
		DownloadManager.Inst.RemoveVoice(delegate(int count)
		{
			// Called with the number of files to delete; clears the voice setting and sizes the
			// delete gauge to that count.
			this.SetUnusedVoice();
			this._deleteGauge.gameObject.SetActive(true);
			this._deleteGauge.maxValue = (float)count;
			this._deleteGauge.currentValue = 0f;
		}, new Action<int, int>(this.ProcessDeleteGaugeBar), delegate
		{
			this._deleteGauge.gameObject.SetActive(false);
			this.CheckVoiceDownload();
			this.SetDisableMenuButton(false);
		});
	}

	private void TouchConfirmButton(UIButton button)
	{
		VoiceLanguageButton voiceLanguageButton = null;
		// The first selected row wins; with none selected, confirm does nothing.
		for (int i = 0; i < this._useVoiceLanguageButtons.Count; i++)
		{
			if (this._useVoiceLanguageButtons[i].isSelected)
			{
				voiceLanguageButton = this._useVoiceLanguageButtons[i];
				break;
			}
		}
		if (voiceLanguageButton == null)
		{
			return;
		}
		// A language with no pending files is saved and the popup closes. Otherwise, on accept,
		// the download starts without saving; the choice is saved only once a later confirm finds
		// no files pending.
		if (!this._downloadVoiceFileNames.ContainsKey(voiceLanguageButton.languageType) || this._downloadVoiceFileNames[voiceLanguageButton.languageType] == null || this._downloadVoiceFileNames[voiceLanguageButton.languageType].Count <= 0)
		{
			LSUIHandler.Inst.gameSettingData.voiceLanguageType = voiceLanguageButton.languageType;
			LSUIHandler.Inst.SaveData();
			this.HidePopup();
		}
		else
		{
			SSAlertView.ShowConfirmCancelAlertView(UIText.GAMESETTING_VOICE_DOWNLOAD_CHECK_MESSAGE, delegate(UIAlertView alertView)
			{
				this.TouchDownloadButton(voiceLanguageButton);
			}, null);
		}
	}

	private void TouchCancelButton(UIButton button)
	{
		this.HidePopup();
	}
}
