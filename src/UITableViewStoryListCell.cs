/*
 * Shows one story entry in a list and decides whether that entry gets a voice download button and
 * a voice information button. setData stores the entry and two callbacks, then runs
 * SetVoiceDownButtonAndVoiceInformationButton, and the touch handlers pass a story ID back through
 * those callbacks. A static cache shared by every cell means each voice path's file is checked
 * only once until the cache is cleared.
 */
using UnityEngine;
using System.Collections.Generic;
using STExtensions;

public class UITableViewStoryListCell : UITableViewCell
{
	[SerializeField] ServantThumbnail servantThumbnail;
	[SerializeField] UIImageLabel numberLabel;
	[SerializeField] UILabel titleLabel;
	[SerializeField] UIButton _voiceDownButton;
	[SerializeField] UIButton _voiceInformationButton;
	/// <summary>
	/// Maps a voice path to whether its file was found; filled as cells first check a path, or
	/// through SetVoiceDownloadState.
	/// </summary>
	static Dictionary<string, bool> dtVoiceState = new Dictionary<string, bool>();

	System.Action<int> _touchVoiceDownDelegate;
	System.Action<int> _touchVoiceinformationDelegate;
	_Datatable.StoryText _storyText;

	/// <summary>
	/// 스크립트 읽을 때 한번 음성을 다운로드 받았는지 체크한다
	/// </summary>
	public static void ResetVoiceDownloadState()
	{
		dtVoiceState.Clear();
	}

	public static void SetVoiceDownloadState(string path, bool isExist)
	{
		dtVoiceState[path] = isExist;
	}
	
	public void setData(_Datatable.StoryText storyText, System.Action<int> touchVoiceDownDelegate, System.Action<int> touchVoiceInformationDelegate)
	{
		_storyText = storyText;
		_touchVoiceDownDelegate = touchVoiceDownDelegate;
		_touchVoiceinformationDelegate = touchVoiceInformationDelegate;

		if(storyText.Servant.IsEmpty())
		{
			servantThumbnail.setData(0, false, false);
		}
		else
		{
			servantThumbnail.setData(int.Parse(storyText.Servant), false, false);
		}

		numberLabel.text = storyText.Chapter.ToString();
		titleLabel.text = storyText.Text;

		// Keeping the story ID in the marker lets TouchVoiceInformationButton report the story
		// straight from the tapped button.
		_voiceInformationButton.marker = _storyText.ID;

		SetVoiceDownButtonAndVoiceInformationButton();
	}

	public void SetVoiceDownButtonAndVoiceInformationButton()
	{
		// Hidden first, so entries with no voice path or an ID below 10000000 end up with no
		// download button.
		_voiceDownButton.gameObject.SetActive(false);
		
		string voicePath = DatatableManager.GetStoryVoicePath(_storyText.ID);
		
		if (string.IsNullOrEmpty(voicePath))
			return;
		
		if (_storyText.ID < 10000000)
		{
			// 원본 보이스는 다운로드 하지 않고 앱에 파일로 갖는다
			return;
		}
		
		bool exist = false;
		bool isUseVoice = true;
		
		// 설정값에서 보이스 사용 OFF, 보이스 사용 불가능 체크
		if (!DatatableManager.IsUseStoryVoice(_storyText.ID))
		{
			isUseVoice = false;
		}
		else if (dtVoiceState.ContainsKey(voicePath))
		{
			// 이미 dictionary에 보이스 다운로드 여부가 적혀 있으면 키값에서 값 가져온다
			exist = dtVoiceState[voicePath];
		}
		else
		{
			// 처음 보이스 다운로드 여부 체크할 때는 우선 값을 기록한다
			exist = ResourceManager.Inst.IsExistVoice(voicePath);
			dtVoiceState[voicePath] = exist;
		}
		
		_voiceDownButton.gameObject.SetActive(!exist);
		// With voice off, exist stays false, so the button shows as selected and the info button
		// hides; a tap then gives the not-ready alert instead of calling the download callback.
		_voiceDownButton.isSelected = !isUseVoice;
		_voiceInformationButton.gameObject.SetActive(isUseVoice);
	}

	public void TouchVoiceDownButton( UIButton button )
	{
		if(button.isSelected)
		{
			SSAlertView.ShowConfirmAlertView(UIText.STORY_NOT_READY_VOICE);
		}
		else if(_touchVoiceDownDelegate != null)
		{
			_touchVoiceDownDelegate(_storyText.ID);
		}
	}

	public void TouchVoiceInformationButton( UIButton button )
	{
		if(_touchVoiceinformationDelegate != null)
		{
			_touchVoiceinformationDelegate(button.marker);
		}
	}
}
