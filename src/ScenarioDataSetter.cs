/*
 * Applies one scenario step's data to the story screen: servant portraits, backgrounds, condition
 * icons, and title, narration, dialogue or button text. Image commands arrive as ';'-separated
 * text with the left value first and the right second, and an empty slot leaves that side
 * unchanged. Each side remembers its last id, name or index and does not reload when it repeats.
 * Textures are requested from ResourceManager by image name, and a null result hands a fallback
 * name to fallbackSetTexture. Dialogue names come from the servant id last set on the speaking
 * side, so servants should be set before the text.
 */
using System;
using System.Collections.Generic;

using STExtensions;
using UnityEngine;

public class ScenarioDataSetter : MonoBehaviour {
	/// <summary>
	/// The condition image is an 8 by 8 grid of icons, which gives indexes 0 to 63.
	/// </summary>
	private const int ConditionTextureCount = 8;
	private const char TextSeparator = ';';
	
	[SerializeField]
	private UILabel _titleLabel;
	[SerializeField]
	private UILabel _narrationLabel;
	[SerializeField]
	private GameObject _nextArrowObject;
	
	[SerializeField]
	private GameObject _normalTextBox;
	[SerializeField]
	private UILabel _textBoxNameLabel;
	[SerializeField]
	private UILabel _textBoxMessageLabel;

	[SerializeField]
	private GameObject _buttonTextBox;
	[SerializeField]
	private UIButton _textButton;

	[SerializeField]
	private UIImageView _leftServantImageView;
	[SerializeField]
	private UIImageView _rightServantImageView;

	[SerializeField]
	private UIImageView _titleBackgroundImageView;
	[SerializeField]
	private UIImageView _backgroundImageView;
	[SerializeField]
	private UIImageView _subBackgroundImageView;

	[SerializeField]
	private UIImageView _etcSideLeftServantImageView;
	[SerializeField]
	private UIImageView _etcSideRightServantImageView;

	[SerializeField]
	private List<UIImageView> _leftConditionImageViews = new List<UIImageView>();
	[SerializeField]
	private List<UIImageView> _rightConditionImageViews = new List<UIImageView>();

	/// <summary>
	/// A value of -1 or an empty name means nothing is shown yet, so the first real value always
	/// loads.
	/// </summary>
	private int _idLeftServant = -1;
	private int _idRightServant = -1;
	private string _backgroundImageName = string.Empty;
	private string _subBackgroundImageName = string.Empty;
	private int _leftConditionIndex = -1;
	private int _rightConditionIndex = -1;

	/// <summary>
	/// Kept so that SetDefaultName can tell which side is speaking.
	/// </summary>
	private ScenarioManager.TextType _textType;

	/// <summary>
	/// Optional hooks used when a texture or servant name can't be found; with no hook the texture
	/// stays null and the name stays empty.
	/// </summary>
	public Action<string, UIImageView> fallbackSetTexture;
	public Func<string, string> fallbackSetName;

	public void Init() {
	}

	public void SetServantImage(string servantText) {
		// For example, "12;" splits into "12" and "", so only the left servant becomes 12;
		// int.Parse throws on a non-numeric value.
		string[] texts = servantText.Split(TextSeparator);
		if (texts.Length > 0 && !texts[0].IsEmpty()) {
			SetLeftServant(int.Parse(texts[0]));
		}
		if (texts.Length > 1 && !texts[1].IsEmpty()) {
			SetRightServant(int.Parse(texts[1]));
		}
	}

	public void SetBackgroundImage(string backgroundText) {
		// Background names are used directly as image names, with no table lookup.
		string[] texts = backgroundText.Split(TextSeparator);
		if (texts.Length > 0 && !texts[0].IsEmpty()) {
			SetBackground(texts[0]);
		}
		if (texts.Length > 1 && !texts[1].IsEmpty()) {
			SetSubBackground(texts[1]);
		}
	}

	public void SetConditionImage(string conditionText) {
		string[] texts = conditionText.Split(TextSeparator);
		if (texts.Length > 0 && !texts[0].IsEmpty()) {
			SetLeftCondition(int.Parse(texts[0]));
		}
		if (texts.Length > 1 && !texts[1].IsEmpty()) {
			SetRightCondition(int.Parse(texts[1]));
		}
	}

	public void SetText(ScenarioManager.TextType textType, string text) {
		_textType = textType;
		// The arrow height is reset on every call, and only Title moves it up, to 153.
		_nextArrowObject.transform.localPosition = new Vector3(_nextArrowObject.transform.localPosition.x, 0, _nextArrowObject.transform.localPosition.z);
		switch (_textType) {
		case ScenarioManager.TextType.Title:
			_titleLabel.text = text;
			_nextArrowObject.transform.localPosition = new Vector3(_nextArrowObject.transform.localPosition.x, 153, _nextArrowObject.transform.localPosition.z);
			break;
		case ScenarioManager.TextType.Narration:
			_narrationLabel.text = text;
			break;
		case ScenarioManager.TextType.LeftTextBox:
		case ScenarioManager.TextType.RightTextBox:
			_buttonTextBox.SetActive(false);
			_normalTextBox.SetActive(true);
			_textBoxMessageLabel.text = text;
			// Shows the name of the servant already on that side; for example, RightTextBox uses
			// the id last set by SetServantImage.
			SetDefaultName();
			break;
		case ScenarioManager.TextType.PlayerTextBox:
		case ScenarioManager.TextType.NonSpeakerTextBox:
			_buttonTextBox.SetActive(false);
			_normalTextBox.SetActive(true);
			_textBoxMessageLabel.text = text;
			// These text types show no speaker name.
			SetName(string.Empty);
			break;
		case ScenarioManager.TextType.ButtonTextBox:
			// The button box replaces the normal box, and its text becomes the button's
			// Normal-state title.
			_buttonTextBox.SetActive(true);
			_normalTextBox.SetActive(false);
			_textButton.SetTitle(UIControl.UIControlState.Normal, text);
			break;
		}
	}

	public void SetDefaultName() {
		switch (_textType) {
		case ScenarioManager.TextType.LeftTextBox:
			SetServantName(_idLeftServant);
			break;
		case ScenarioManager.TextType.RightTextBox:
			SetServantName(_idRightServant);
			break;
		}
	}

	public void SetName(string text) {
		_textBoxNameLabel.text = text;
	}

	public void SetServantName(int idServant) {
		// An empty name from the table falls back to fallbackSetName, given the id as text.
		_textBoxNameLabel.text = DatatableManager.GetServantNameByID(idServant);
		if (_textBoxNameLabel.text.IsEmpty()) {
			_textBoxNameLabel.text = CallFallbackSetName(idServant.ToString());
		}
	}

	/// <summary>
	/// Unlike the main portraits, these slots keep no last value and reload on every call.
	/// </summary>
	public void SetEtcSideServant(string[] idServants) {
		if (idServants.Length > 0 && !idServants[0].IsEmpty()) {
			string imageName = DatatableManager.GetServantImageNameByID(int.Parse(idServants[0]), ServantImageType.Battle);
			SetTexture(imageName, _etcSideLeftServantImageView, idServants[0]);
		}
		if (idServants.Length > 1 && !idServants[1].IsEmpty()) {
			string imageName = DatatableManager.GetServantImageNameByID(int.Parse(idServants[1]), ServantImageType.Battle);
			SetTexture(imageName, _etcSideRightServantImageView, idServants[1]);
		}
	}

	private void SetLeftServant(int idServant) {
		// A repeated id is ignored, so sending the same id again does not retry a load that
		// failed.
		if (_idLeftServant == idServant) {
			return;
		}
		_idLeftServant = idServant;
		SetTexture(DatatableManager.GetServantImageNameByID(_idLeftServant, ServantImageType.Battle), _leftServantImageView, _idLeftServant.ToString());
	}

	private void SetRightServant(int idServant) {
		if (_idRightServant == idServant) {
			return;
		}
		_idRightServant = idServant;
		SetTexture(DatatableManager.GetServantImageNameByID(_idRightServant, ServantImageType.Battle), _rightServantImageView, _idRightServant.ToString());
	}

	private void SetBackground(string name) {
		if (_backgroundImageName == name) {
			return;
		}
		_backgroundImageName = name;
		// The same image fills both the title background and the main background views.
		SetTexture(_backgroundImageName, _titleBackgroundImageView, _backgroundImageName);
		SetTexture(_backgroundImageName, _backgroundImageView, _backgroundImageName);
	}

	private void SetSubBackground(string name) {
		if (_subBackgroundImageName == name) {
			return;
		}
		_subBackgroundImageName = name;
		SetTexture(_subBackgroundImageName, _subBackgroundImageView, _subBackgroundImageName);
	}

	private void SetLeftCondition(int index) {
		if (_leftConditionIndex == index) {
			return;
		}
		_leftConditionIndex = index;
		// Every view in the list gets the same sheet and the same cell.
		string imageName = GetConditionImageName(_leftConditionIndex);
		for (int i = 0; i < _leftConditionImageViews.Count; ++i) {
			SetTexture(imageName, _leftConditionImageViews[i], imageName);
			SetTextureIndex(_leftConditionImageViews[i], ConditionTextureCount, ConditionTextureCount, _leftConditionIndex);
		}
	}

	private void SetRightCondition(int index) {
		if (_rightConditionIndex == index) {
			return;
		}
		_rightConditionIndex = index;
		string imageName = GetConditionImageName(_rightConditionIndex);
		for (int i = 0; i < _rightConditionImageViews.Count; ++i) {
			SetTexture(imageName, _rightConditionImageViews[i], imageName);
			SetTextureIndex(_rightConditionImageViews[i], ConditionTextureCount, ConditionTextureCount, _rightConditionIndex);
		}
	}

	private string GetConditionImageName(int index) {
		// Indexes past the 8x8 grid get an empty image name.
		if (index < 64) {
			return GameSetting.Inst.StoryConditionImage;
		}
		return string.Empty;
	}

	private void SetTexture(string imageName, UIImageView imageView, string fallbackName) {
		// The view is always given the result, even null, before the fallback has a chance to
		// replace it.
		ResourceManager.Inst.LoadTexture(imageName, delegate(Texture texture) {
			imageView.image = texture;
			if (texture == null) {
				CallFallbackSetTexture(fallbackName, imageView);
			}
		} );
	}

	private void SetTextureIndex(UIImageView imageView, int widthCount, int heightCount, int index) {
		// Treats the view's width and height as one cell and clips away the rest of the sheet. For
		// index 10: x = 2 and y = 1, so the top clip is 1 cell, the bottom (8-1)-1 = 6 cells, the
		// left 2 cells and the right (8-2)-1 = 5 cells, which leaves column 2 of row 1.
		int x = index % widthCount;
		int y = index / widthCount;
		imageView.clippingRegionTop = y * imageView.height;
		imageView.clippingRegionBottom = (heightCount - y) * imageView.height - imageView.height;
		imageView.clippingRegionLeft = x * imageView.width;
		imageView.clippingRegionRight = (widthCount - x) * imageView.width - imageView.width;
	}

	private void CallFallbackSetTexture(string name, UIImageView imageView) {
		if (fallbackSetTexture != null) {
			fallbackSetTexture(name, imageView);
		}
	}

	/// <summary>
	/// Without a hook the name stays empty.
	/// </summary>
	private string CallFallbackSetName (string name) {
		if (fallbackSetName != null) {
			return fallbackSetName(name);
		}
		return string.Empty;
	}
}
