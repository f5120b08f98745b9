/*
 * Renders one side story row and decides its state. The state is CLOSE while any listed servant
 * fails the max-level book check, ABLE once all pass but the user's substorys lacks the story, and
 * OPEN once it is there. SetData sets the state before the voice buttons, because the button logic
 * reads that state. A static dictionary shared by every cell caches whether each voice path exists
 * locally, and the list scene resets and updates it. PlayOpenAnimation moves a cell from ABLE to
 * OPEN without a new SetData.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UITableViewSubStoryListCell : UITableViewCell
{
    /// <summary>
    /// In the open animation the top glow slides from x 0 to this value and the bottom glow slides
    /// back from it to 0.
    /// </summary>
    static float GlowMaxPosition = 463f;

    public enum CellState
    {
        CLOSE = 0,
        ABLE,
        OPEN,
    }

    [SerializeField]
    UILabel _titleLabel;
    [SerializeField]
    UIImageView _bannerImageView;
    [SerializeField]
    UISlicedImageView _disableCoverImageView;

    [SerializeField]
    UIImageView _lockImageView;
    [SerializeField]
    UIImageView _newMarkImageView;

    [SerializeField]
    UIImageView _topGlowImageView;
    [SerializeField]
    UIImageView _bottomGlowImageView;

    [SerializeField]
    UIButton _soundDownButton;

    [SerializeField]
    List<ServantThumbnailSmall> thumbnailList;

    [SerializeField]
    UIButton voiceInformationButton;

    /// <summary>
    /// Keyed by voice path, with true when the file is known to exist. Static, so every cell and
    /// the list scene share it.
    /// </summary>
    static Dictionary<string, bool> dtVoiceState = new Dictionary<string, bool>();

    Action<_Datatable.SubStory> _touchInformationDelegate;
    Action<_Datatable.SubStory> _touchVoiceEntryButtonDelegate;
    Action<int> _touchSoundDownDelegate;
    _Datatable.SubStory _subStory;

    CellState _currentCellState;

    public CellState getCellState
    {
        get
        {
            return _currentCellState;
        }
    }

    public static void ResetVoiceDownloadState()
    {
        dtVoiceState.Clear();
    }

    public static void SetVoiceDownloadState(string path, bool isExist)
    {
        dtVoiceState[path] = isExist;
    }

    public void SetData(_Datatable.SubStory subStory,
                        Action<_Datatable.SubStory> touchInformationDelegate, Action<int> touchSoundDownDelegate, Action<_Datatable.SubStory> touchVoiceEntryDelegate)
    {
        _subStory = subStory;

        _touchInformationDelegate = touchInformationDelegate;
        _touchSoundDownDelegate = touchSoundDownDelegate;
        _touchVoiceEntryButtonDelegate = touchVoiceEntryDelegate;

        _titleLabel.text = (_subStory == null) ? string.Empty : _subStory.Title;
        // Reset because a reused cell may have been left at alpha 0 by an earlier open animation.
        _disableCoverImageView.alpha = 1f;
        _newMarkImageView.gameObject.SetActive(_subStory.IsNew != 0);

        SetCellState();
        SetBanner();
        SetDownloadButtonAndVoiceInformationButton();
        SetServantThumbnail();
    }

    public void PlayOpenAnimation(System.Action endOfAnimation)
    {
        // Only ABLE cells animate. In any other state endOfAnimation is never invoked.
        if (_currentCellState != CellState.ABLE)
            return;

        _topGlowImageView.gameObject.SetActive(true);
        _bottomGlowImageView.gameObject.SetActive(true);
        _disableCoverImageView.gameObject.SetActive(true);

        _topGlowImageView.transform.localPosition = new Vector3(0f, _topGlowImageView.transform.localPosition.y, _topGlowImageView.transform.localPosition.z);
        _bottomGlowImageView.transform.localPosition = new Vector3(GlowMaxPosition, _bottomGlowImageView.transform.localPosition.y, _bottomGlowImageView.transform.localPosition.z);
        _topGlowImageView.alpha = 1f;
        _bottomGlowImageView.alpha = 1f;
        _disableCoverImageView.alpha = 1f;

        _topGlowImageView.ChangeAlphaAnimation(0.3f, 0f, UIView.AnimationCurveOption.EaseIn);

        _topGlowImageView.ChangePositionAnimation(0.3f, GlowMaxPosition , _topGlowImageView.transform.localPosition.y , UIView.AnimationCurveOption.EaseOut);

        _bottomGlowImageView.ChangeAlphaAnimation(0.3f, 0f, UIView.AnimationCurveOption.EaseIn);

        // When the bottom glow ends, the state becomes OPEN before the buttons refresh, so the
        // download button can appear. The cover then fades over 0.3s and is deactivated before the
        // callback runs.
        _bottomGlowImageView.ChangePositionAnimation(0.3f, 0f, _bottomGlowImageView.transform.localPosition.y, UIView.AnimationCurveOption.EaseOut, delegate () {
            _topGlowImageView.gameObject.SetActive(false);
            _bottomGlowImageView.gameObject.SetActive(false);
            _currentCellState = CellState.OPEN;
            SetDownloadButtonAndVoiceInformationButton();
            _disableCoverImageView.ChangeAlphaAnimation(0.3f, 0f, UIView.AnimationCurveOption.EaseOut, delegate () {
                _disableCoverImageView.gameObject.SetActive(false);

                if (endOfAnimation != null)
                    endOfAnimation();
            });
        });
    }

    void SetBanner()
    {
        if (_subStory == null)
            return;

        ResourceManager.Inst.LoadTexture(_subStory.BannerPath, SetTexture);
    }

    void SetCellState()
    {
        _currentCellState = CheckAbleSubStory();
        switch (_currentCellState)
        {
            case CellState.CLOSE:
                _lockImageView.gameObject.SetActive(true);
                _disableCoverImageView.gameObject.SetActive(true);
                break;
            case CellState.ABLE:
                _lockImageView.gameObject.SetActive(false);
                _disableCoverImageView.gameObject.SetActive(true);
                break;
            case CellState.OPEN:
                _lockImageView.gameObject.SetActive(false);
                _disableCoverImageView.gameObject.SetActive(false);
                break;
        }
    }

    void SetDownloadButtonAndVoiceInformationButton()
    {
        // Hidden first, so the early return for a story without a voice path leaves it hidden.
        _soundDownButton.gameObject.SetActive(false);

        string storyVoicePath = DatatableManager.GetStoryVoicePath(_subStory.StoryTextID);
        if (string.IsNullOrEmpty(storyVoicePath))
        {
            return;
        }

        bool isExistsFile = false;
        bool isUseStoryVoice = true;
        // A story that does not use voice skips the file check and counts as missing. Otherwise
        // the cached answer is used, or the file is checked once and the answer cached.
        if (!DatatableManager.IsUseStoryVoice(_subStory.StoryTextID))
        {
            isUseStoryVoice = false;
        }
        else if (dtVoiceState.ContainsKey(storyVoicePath))
        {
            isExistsFile = dtVoiceState[storyVoicePath];
        }
        else
        {
            isExistsFile = ResourceManager.Inst.IsExistVoice(storyVoicePath);
            dtVoiceState[storyVoicePath] = isExistsFile;
        }

        // Only OPEN cells show the button, and only when the file is missing.
        if (_currentCellState == CellState.CLOSE)
        {
            _soundDownButton.gameObject.SetActive(false);
        }
        else if (_currentCellState == CellState.ABLE)
        {
            _soundDownButton.gameObject.SetActive(false);
        }
        else
        {
            _soundDownButton.gameObject.SetActive(!isExistsFile);
        }

        // Selected marks a story without voice. Such a story counts as missing, so an OPEN cell
        // shows the button, and TouchSoundDownButton then shows a not-ready alert instead of
        // downloading.
        _soundDownButton.isSelected = !isUseStoryVoice;
        voiceInformationButton.gameObject.SetActive(isUseStoryVoice);
    }

    void SetTexture(Texture texture)
    {
        _bannerImageView.image = texture;

        // A null texture clears the image and leaves the earlier clipping as it was.
        if (texture == null)
            return;

        // The clipping values are insets from each edge. Example: a 1024x512 texture with Banner_X
        // 100, Banner_Width 600, Banner_Y 50 and Banner_Height 200 gives top 50, bottom 262, left
        // 100 and right 324.
        _bannerImageView.clippingRegionRight = _bannerImageView.clippingRegionLeft
            = _bannerImageView.clippingRegionBottom = _bannerImageView.clippingRegionTop = 0;

        float textureWidth = texture.width;
        float textureHeight = texture.height;

        _bannerImageView.isUseClipping = true;
        _bannerImageView.clippingRegionTop = (float)_subStory.Banner_Y;
        _bannerImageView.clippingRegionBottom = textureHeight - (float)(_subStory.Banner_Y + _subStory.Banner_Height);
        _bannerImageView.clippingRegionLeft = (float)_subStory.Banner_X;
        _bannerImageView.clippingRegionRight = textureWidth - (float)(_subStory.Banner_X + _subStory.Banner_Width);
    }

    void SetServantThumbnail()
    {
        // Slot i shows ServantID_i and is hidden when that ID is 0. The flag passed is true when
        // the servant fails the max-level book check. Needs at least five entries in
        // thumbnailList.
        if (_subStory.ServantID_0 != 0)
        {
            thumbnailList[0].setData(_subStory.ServantID_0, !LSHandler.Inst.user.CheckServantMaxLvBook(_subStory.ServantID_0));
            thumbnailList[0].gameObject.SetActive(true);
        }
        else
            thumbnailList[0].gameObject.SetActive(false);
        if (_subStory.ServantID_1 != 0)
        {
            thumbnailList[1].setData(_subStory.ServantID_1, !LSHandler.Inst.user.CheckServantMaxLvBook(_subStory.ServantID_1));
            thumbnailList[1].gameObject.SetActive(true);
        }
        else
            thumbnailList[1].gameObject.SetActive(false);
        if (_subStory.ServantID_2 != 0)
        {
            thumbnailList[2].setData(_subStory.ServantID_2, !LSHandler.Inst.user.CheckServantMaxLvBook(_subStory.ServantID_2));
            thumbnailList[2].gameObject.SetActive(true);
        }
        else
            thumbnailList[2].gameObject.SetActive(false);
        if (_subStory.ServantID_3 != 0)
        {
            thumbnailList[3].setData(_subStory.ServantID_3, !LSHandler.Inst.user.CheckServantMaxLvBook(_subStory.ServantID_3));
            thumbnailList[3].gameObject.SetActive(true);
        }
        else
            thumbnailList[3].gameObject.SetActive(false);
        if (_subStory.ServantID_4 != 0)
        {
            thumbnailList[4].setData(_subStory.ServantID_4, !LSHandler.Inst.user.CheckServantMaxLvBook(_subStory.ServantID_4));
            thumbnailList[4].gameObject.SetActive(true);
        }
        else
            thumbnailList[4].gameObject.SetActive(false);
    }

    CellState CheckAbleSubStory()
    {
        if (_subStory == null)
        {
            return CellState.CLOSE;
        }

        List<int> conditionServantList = new List<int>();

        if (_subStory.ServantID_0 != 0)
            conditionServantList.Add(_subStory.ServantID_0);
        if (_subStory.ServantID_1 != 0)
            conditionServantList.Add(_subStory.ServantID_1);
        if (_subStory.ServantID_2 != 0)
            conditionServantList.Add(_subStory.ServantID_2);
        if (_subStory.ServantID_3 != 0)
            conditionServantList.Add(_subStory.ServantID_3);
        if (_subStory.ServantID_4 != 0)
            conditionServantList.Add(_subStory.ServantID_4);

        // With no servants listed, this loop passes, and the state depends only on whether the
        // user's substorys holds the story ID.
        for (int i = 0; i < conditionServantList.Count; ++i)
        {
            if (!LSHandler.Inst.user.CheckServantMaxLvBook(conditionServantList[i]))
            {
                return CellState.CLOSE;
            }
        }

        if (!LSHandler.Inst.substorys.ContainsKey(_subStory.ID))
        {       
            return CellState.ABLE;
        }

        return CellState.OPEN;
    }

    void TouchInformationButton(UIButton button)
    {
        if (_touchInformationDelegate != null)
            _touchInformationDelegate(_subStory);
    }

    void TouchSoundDownButton(UIButton button)
    {
        // isSelected was set by SetDownloadButtonAndVoiceInformationButton for stories that do not
        // use voice.
        if (button.isSelected)
        {
            SSAlertView.ShowConfirmAlertView(UIText.STORY_NOT_READY_VOICE);
        }
        else if (_touchSoundDownDelegate != null)
        {
            _touchSoundDownDelegate(_subStory.StoryTextID);
        }
    }

    void TouchVoiceEntryButton(UIButton button)
    {
        if (_touchVoiceEntryButtonDelegate != null)
        {
            _touchVoiceEntryButtonDelegate(_subStory);
        }
    }
}
