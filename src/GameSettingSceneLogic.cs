/*
 * Drives the game settings screen. On entry it copies the shared settings in LSUIHandler into the
 * tabs, toggle buttons, sliders and checkboxes, and snapshots the values that are compared again
 * on exit. Sound toggles and sliders write straight into the shared settings and into
 * SoundManager. Checkbox changes and the charge alarm toggle save at once, while the event, game
 * and help push toggles update the UI and save only after the server call reports success.
 * Language changes run a confirmation, then a server call, then a local table reload. On teardown
 * the snapshot decides whether to save, and BGM started here is stopped if it was turned off.
 */
using System;
using System.Collections.Generic;

using Facebook.Unity;
using UnityEngine;

public class GameSettingSceneLogic : LSSceneLogic
{
    [SerializeField]
    TapButtons tapButtons;

    [SerializeField]
    UIImageLabel[] uidLabels;

    [SerializeField]
    UIButton facebookButton;

    [SerializeField]
    UILabel userPlatformLabel;

    [SerializeField]
    UIButton googleButton;

    [SerializeField]
    UIButton gameCenterButton;

    [SerializeField]
    SlideBar bgmSlideBar;

    [SerializeField]
    UIButton[] bgmButtons;

    [SerializeField]
    SlideBar seSlideBar;

    [SerializeField]
    UIButton[] seButtons;

    [SerializeField]
    SlideBar voiceSliderBar;

    [SerializeField]
    UIButton[] voiceButtons;

    [SerializeField]
    UIButton[] eventPushButtons;

    [SerializeField]
    UIButton[] ChargeAlarmPushButtons;

    [SerializeField]
    UIButton[] GameAlramPushButtons;

    [SerializeField]
    UIButton[] helpFeedPushButtons;

    [SerializeField]
    CheckBoxLabel subtitleCheckBoxLabel;

    [SerializeField]
    CheckBoxLabel rareVibrationCheckBoxLabel;

    [SerializeField]
    CheckBoxLabel inGameVibrateCheckBoxLabel;

    [SerializeField]
    CheckBoxLabel pushVibrateCheckBoxLabel;

    [SerializeField]
    CheckBoxLabel videoVibrateCheckBoxLabel;

    [SerializeField]
    CheckBoxLabel friendReccomendCheckBoxLabel;

    [SerializeField]
    private UIView changePasscodePopup;

    [SerializeField]
    private GameObject languagePageButtonGameObject;

    [SerializeField]
    private LanguageCountryPopup languageCountryPopup;

    [SerializeField]
    private ListPopup ChargeAlram_ListPopup;
    [SerializeField]
    private ListPopup GameAlram_ListPopup;
    [SerializeField]
    private ListPopup HelpAlram_ListPopup;


    [SerializeField]
    GameObject UITableViewSubAlramCellPrefab;

    [SerializeField]
    private GameObject adObject;

    /// <summary>
    /// Set at the very end of CustomInit. The volume handlers ignore calls until then, so slider
    /// callbacks raised while the bars are being filled in cannot overwrite the stored volumes.
    /// </summary>
    private bool isInited;
    /// <summary>
    /// True once BGM is playing, either because it was already on at entry or because the toggle
    /// started it here. It stops the toggle from restarting the track and tells DestroyScene
    /// whether there is BGM to stop.
    /// </summary>
    private bool isLoadedBgm;

    /// <summary>
    /// Snapshot taken in CustomInit of the packed on/off flags and the three volumes. DestroyScene
    /// compares the current values against these to decide whether a save is needed.
    /// </summary>
    private int oldGameSettingFlag;
    private float oldBgmVolume;
    private float oldSeVolume;
    private float oldVoiceVolume;

    /// <summary>
    /// Languages from the data table, in the same order the language popup lists them.
    /// selectedLanguageIndex indexes into this list and is -1 when the current language type is not
    /// found in it.
    /// </summary>
    private List<_Datatable.Language> languageDataList = new List<_Datatable.Language>();
    private int selectedLanguageIndex = -1;



    /// <summary>
    /// Picks the opening tab from the tab type left in LSUIHandler, falling back to the common tab
    /// for any other value. Only after that does it fill the controls through CustomInit.
    /// </summary>
    protected override void SceneInit()
    {
        base.SceneInit();

        SceneManager.Inst.SetDefaultBackbuttonDelegate();

        switch (LSUIHandler.Inst.gameSettingTapType)
        {
            case GameSettingTapType.Common:
                tapButtons.ShowCommonTap();
                break;
            case GameSettingTapType.Sound:
                tapButtons.ShowSoundTap();
                break;
            case GameSettingTapType.Push:
                tapButtons.ShowPushTap();
                break;
            default:
                tapButtons.ShowCommonTap();
                break;
        }

        CustomInit();
    }

    /// <summary>
    /// Saves only when the packed flags or any of the three volumes differ from the snapshot.
    /// Settings outside the flag set, such as subtitle or rare vibration, are already saved by
    /// their own checkbox handlers when they change.
    /// </summary>
    public override void DestroyScene()
    {

        LSUIHandler.GameSettingData gameSettingData = LSUIHandler.Inst.gameSettingData;
        if (oldGameSettingFlag != GetGameSettingFlag(gameSettingData) ||
            oldBgmVolume != gameSettingData.bgmVolume ||
            oldSeVolume != gameSettingData.seVolume ||
            oldVoiceVolume != gameSettingData.voiceVolume)
        {
            LSUIHandler.Inst.SaveData();
        }

        // Runs when BGM was started but the user then turned it off, which left the volume at 0.
        // The stored volume is applied again before the track is stopped.
        if (isLoadedBgm && !gameSettingData.enablePlayBgm)
        {
            SoundManager.Inst.AdjustBGMVolume(gameSettingData.bgmVolume);
            SoundManager.Inst.StopBGM();
        }
    }

    /// <summary>
    /// Re-runs the account button setup because the Google label text comes from the UI text table
    /// and must be read again in the new language.
    /// </summary>
    public override void ChangedLanguage()
    {
        base.ChangedLanguage();

        FacebookButtonInit();
        GoogleButtonInit();
        GameCenterButtonInit();
    }

    /// <summary>
    /// isInited is set last, so any slider or control callback raised during this setup cannot
    /// change the stored settings. The snapshot of flags and volumes is taken from the shared data
    /// before any control is touched.
    /// </summary>
    private void CustomInit()
    {
        // Every UID label gets the same user id, formatted with the shared UID formatter.
        foreach (var uidLabel in uidLabels)
            uidLabel.text = string.Format(LSUIHandler.Inst.uidFormatter, LSHandler.Inst.user.clientUidUser);
        // Hidden here; GoogleButtonInit shows it again and sets its text.
        userPlatformLabel.gameObject.SetActive(false);

        FacebookButtonInit();
        GoogleButtonInit();
        GameCenterButtonInit();

        LSUIHandler.GameSettingData gameSettingData = LSUIHandler.Inst.gameSettingData;
        isLoadedBgm = gameSettingData.enablePlayBgm;
        oldGameSettingFlag = GetGameSettingFlag(gameSettingData);
        oldBgmVolume = gameSettingData.bgmVolume;
        oldSeVolume = gameSettingData.seVolume;
        oldVoiceVolume = gameSettingData.voiceVolume;

        // Each on/off group shows button 1 when the setting is on and button 0 when it is off. For
        // example, enablePlayBgm true activates bgmButtons[1] and hides every other BGM button.
        ToggleButton(gameSettingData.enablePlayBgm ? 1 : 0, bgmButtons);
        bgmSlideBar.SetEnable(gameSettingData.enablePlayBgm);
        bgmSlideBar.currentValue = gameSettingData.bgmVolume;

        ToggleButton(gameSettingData.enablePlaySe ? 1 : 0, seButtons);
        seSlideBar.SetEnable(gameSettingData.enablePlaySe);
        seSlideBar.currentValue = gameSettingData.seVolume;

        ToggleButton(gameSettingData.enablePlayVoice ? 1 : 0, voiceButtons);
        voiceSliderBar.SetEnable(gameSettingData.enablePlayVoice);
        voiceSliderBar.currentValue = gameSettingData.voiceVolume;

        // The push toggles use the same mapping but have no sliders.
        ToggleButton(gameSettingData.enableEventAlramPush ? 1 : 0, eventPushButtons);
        ToggleButton(gameSettingData.enableChargeAlramPush ? 1 : 0, ChargeAlarmPushButtons);
        ToggleButton(gameSettingData.enableGameAlramPush ? 1 : 0, GameAlramPushButtons);
        ToggleButton(gameSettingData.enableHelpAlramPush ? 1 : 0, helpFeedPushButtons);

        subtitleCheckBoxLabel.onChangeDelegate = SubtitleCheck;
        subtitleCheckBoxLabel.SetCheckBox(gameSettingData.enableVoiceSubtitle);

        rareVibrationCheckBoxLabel.onChangeDelegate = RareVibrationCheck;
        rareVibrationCheckBoxLabel.SetCheckBox(gameSettingData.enableGachaRareVibration);

        pushVibrateCheckBoxLabel.onChangeDelegate = PushVibrateCheck;
        pushVibrateCheckBoxLabel.SetCheckBox(gameSettingData.enablePushVibrate);

        inGameVibrateCheckBoxLabel.onChangeDelegate = InGameVibrateCheck;
        inGameVibrateCheckBoxLabel.SetCheckBox(gameSettingData.enableInGameVibrate);

        videoVibrateCheckBoxLabel.onChangeDelegate = VideoADCheck;
        videoVibrateCheckBoxLabel.SetCheckBox(gameSettingData.enableVideoADFeed);

        friendReccomendCheckBoxLabel.onChangeDelegate = FriendReccomendCheck;
        friendReccomendCheckBoxLabel.SetCheckBox(gameSettingData.enableFriendReccomend);

        // The ad section is always shown, but its video checkbox appears only when
        // DatatableManager reports that video ads are in use.
        adObject.SetActive(true);
        videoVibrateCheckBoxLabel.gameObject.SetActive(DatatableManager.GetCurrentCountUseVideoAD());

        string currentLanguageType = LSUIHandler.Inst.language.GetLanguageType();
        languageDataList = DatatableManager.GetLanguageDataList();

        // FindIndex gives -1 when the current language type is missing from the table. In that
        // case SelectLanguage treats any non-negative pick as a change.
        selectedLanguageIndex = languageDataList.FindIndex(oneLanguageData => oneLanguageData.LanguageType == currentLanguageType);
        // The language entry is hidden unless there is more than one language to choose from.
        languagePageButtonGameObject.SetActive(languageDataList.Count > 1);

        isInited = true;
    }

    /// <summary>
    /// Always shows the Facebook button. When the user is already logged in, the disabled-state
    /// title becomes the Facebook name and the button is disabled, so it reads as a label. The
    /// login callback in TouchFacebookButton re-runs this, so the button changes only if
    /// FB.IsLoggedIn is then true.
    /// </summary>
    private void FacebookButtonInit()
    {
        facebookButton.gameObject.SetActive(true);
        
        if (!FB.IsLoggedIn)
            return;

        facebookButton.SetTitle(UIControl.UIControlState.Disabled, ALFacebookManager.Inst.fbName);
        facebookButton.isDisabled = true;
    }

    /// <summary>
    /// Shows the platform label with its localized text and the Google button. When the user is
    /// already authenticated, the button shows the player name in its disabled state and is
    /// disabled.
    /// </summary>
    private void GoogleButtonInit()
    {
        userPlatformLabel.gameObject.SetActive(true);
        userPlatformLabel.text = DatatableManager.GetUIText(UIText.GAMESETTING_GOOGLELOGIN);

        googleButton.gameObject.SetActive(true);        
        
        if (!STGooglePlayGameServicesManager.inst.isAuthenticated)
            return;

        googleButton.SetTitle(UIControl.UIControlState.Disabled, STGooglePlayGameServicesManager.inst.userName);
        googleButton.isDisabled = true;
    }

    /// <summary>
    /// The Game Center button is always hidden, even after a successful authentication in
    /// TouchGameCenterButton.
    /// </summary>
    private void GameCenterButtonInit()
    {
        gameCenterButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Packs nine on/off settings into one int by adding each enabled setting's GameSettingFlag
    /// value. For example, with only BGM and SE on, the result is PlayBGM + PlaySE. Different
    /// combinations give different sums only if the enum values are distinct bits. The value is
    /// used only to detect changes between CustomInit and DestroyScene.
    /// </summary>
    private int GetGameSettingFlag(LSUIHandler.GameSettingData gameSettingData)
    {
        int gameSettingFlag = 0;

        if (gameSettingData.enablePlayBgm)
            gameSettingFlag += (int)GameSettingFlag.PlayBGM;
        if (gameSettingData.enablePlaySe)
            gameSettingFlag += (int)GameSettingFlag.PlaySE;
        if (gameSettingData.enablePlayVoice)
            gameSettingFlag += (int)GameSettingFlag.PlayVoice;
        if (gameSettingData.enableEventAlramPush)
            gameSettingFlag += (int)GameSettingFlag.EventPush;
        if (gameSettingData.enableChargeAlramPush)
            gameSettingFlag += (int)GameSettingFlag.ChargePush;
        if (gameSettingData.enableHelpAlramPush)
            gameSettingFlag += (int)GameSettingFlag.HelpPush;
        if (gameSettingData.enableGameAlramPush)
            gameSettingFlag += (int)GameSettingFlag.GameAlram;
        if (gameSettingData.enablePushVibrate)
            gameSettingFlag += (int)GameSettingFlag.PushVibrate;
        if (gameSettingData.enableInGameVibrate)
            gameSettingFlag += (int)GameSettingFlag.InGameVibrate;

        return gameSettingFlag;
    }
    #region Touch/Event

    private void TouchBackButton()
    {
        SceneManager.Inst.BackSceneAsync(1, true);
    }

    /// <summary>
    /// Flips every BGM button's active state, which swaps the shown member of the pair; a tapped
    /// button with marker 0 means this tap turns BGM on. Turning on starts the main track at most
    /// once per visit and applies the stored volume. Turning off only mutes by setting the volume
    /// to 0, and DestroyScene stops the track on exit.
    /// </summary>
    private void TouchToggleBGMButton(UIButton button)
    {
        ToggleButton(bgmButtons);

        bool isEnable = button.marker == 0;

        LSUIHandler.Inst.gameSettingData.enablePlayBgm = isEnable;
        if (isEnable)
        {
            if (!isLoadedBgm)
            {
                SoundManager.Inst.PlayBGM(SoundBGM.MAIN, true);
                isLoadedBgm = true;
            }

            SoundManager.Inst.AdjustBGMVolume(LSUIHandler.Inst.gameSettingData.bgmVolume);
        }
        else
            SoundManager.Inst.AdjustBGMVolume(0);

        bgmSlideBar.SetEnable(isEnable);
    }

    /// <summary>
    /// Rounds to two decimals before storing; for example, 0.456 becomes Round(45.6) * 0.01 = 0.46.
    /// This keeps the exit comparison against the snapshot on two-decimal values.
    /// </summary>
    private void ChangeBGMVolume(float volume)
    {
        if (!isInited)
            return;

        volume = Mathf.Round(volume * 100.0f) * 0.01f;

        LSUIHandler.Inst.gameSettingData.bgmVolume = volume;

        SoundManager.Inst.AdjustBGMVolume(volume);
    }

    /// <summary>
    /// Uses the same flip and marker rule as BGM. Turning SE off stops the effects that are
    /// playing, while turning it on only records the flag and re-enables the slider.
    /// </summary>
    private void TouchToggleSEButton(UIButton button)
    {
        ToggleButton(seButtons);

        bool isEnable = button.marker == 0;

        LSUIHandler.Inst.gameSettingData.enablePlaySe = isEnable;

        if (!isEnable)
            SoundManager.Inst.StopAllEffect();

        seSlideBar.SetEnable(isEnable);
    }

    /// <summary>
    /// Rounded to two decimals like the BGM volume, then applied to effects.
    /// </summary>
    private void ChangeSEVolume(float volume)
    {
        if (!isInited)
            return;

        volume = Mathf.Round(volume * 100.0f) * 0.01f;

        LSUIHandler.Inst.gameSettingData.seVolume = volume;

        SoundManager.Inst.AdjustEffectVolume(volume);
    }

    /// <summary>
    /// Uses the same flip and marker rule as BGM. Turning voice off stops the voices that are
    /// playing, while turning it on only records the flag and re-enables the slider.
    /// </summary>
    private void TouchToggleVoiceButton(UIButton button)
    {
        ToggleButton(voiceButtons);

        bool isEnable = button.marker == 0;

        LSUIHandler.Inst.gameSettingData.enablePlayVoice = isEnable;

        if (!isEnable)
            SoundManager.Inst.StopAllVoice();

        voiceSliderBar.SetEnable(isEnable);
    }

    /// <summary>
    /// Rounded to two decimals like the BGM volume, then applied to voices.
    /// </summary>
    private void ChangeVoiceVolume(float volume)
    {
        if (!isInited)
            return;

        volume = Mathf.Round(volume * 100.0f) * 0.01f;

        LSUIHandler.Inst.gameSettingData.voiceVolume = volume;

        SoundManager.Inst.AdjustVoiceVolume(volume);
    }

    /// <summary>
    /// Does nothing when the user is already logged in. After the login call, FacebookButtonInit
    /// checks FB.IsLoggedIn again, so the button is disabled only if the login went through.
    /// </summary>
    private void TouchFacebookButton(UIButton button)
    {
        if (FB.IsLoggedIn)
            return;

        ALFacebookManager.Inst.FBLogin(() => FacebookButtonInit());
    }

    /// <summary>
    /// Does nothing when the user is already authenticated. On success the button becomes a
    /// disabled name label; on failure a confirm alert is shown whose close handler does nothing.
    /// </summary>
    private void TouchGoogleButton(UIButton button)
    {
        if (STGooglePlayGameServicesManager.inst.isAuthenticated)
            return;

        STGooglePlayGameServicesManager.inst.Authenticate(success => 
        {
            if (success)
                GoogleButtonInit();
            else
                SSAlertView.ShowConfirmAlertView(UIText.GOOGLE_NOT_UNIQUE, delegate (UIAlertView alertView) { });
        },
        false);
    }

    /// <summary>
    /// A loading view covers the authentication and is hidden in the callback whatever the outcome.
    /// On failure a confirm alert is shown.
    /// </summary>
    private void TouchGameCenterButton(UIButton button)
    {
        if (STGameCenterManager.inst.isAuthenticated)
            return;

        SceneManager.Inst.ShowLoadingView(0.3f);
        STGameCenterManager.inst.Authenticate(success =>
        {
            SceneManager.Inst.HideLoadingView();

            if (success)
                GameCenterButtonInit();
            else
                SSAlertView.ShowConfirmAlertView(UIText.GAMECENTER_LOGIN_FAIL, delegate (UIAlertView alertView) { });
        },
        false);
    }

    private void TouchChangeButton(UIButton button)
    {
        AnimationEffect.PopupShowAnimation(changePasscodePopup, null);
    }

    private void TouchRemoveUnuseResourceButton(UIButton button)
    {
        DownloadManager.Inst.CheckRemove();
    }

    private void TouchLogoutButton(UIButton button)
    {
    }

    /// <summary>
    /// Sends the new event value together with the current values of the other alarm settings. The
    /// button flip, the stored flag and the save happen only when the callback result is null,
    /// which is treated as success; with any other result, the screen and data stay as they were.
    /// The shown index is (marker + 1) % length: marker 0 with two buttons shows index 1, the on
    /// button.
    /// </summary>
    private void TouchToggleEventPushButton(UIButton button)
    {
        bool isEnable = button.marker == 0;

        SceneManager.Inst.ShowLoadingView(0.3f);
        LoginManager.Inst.AlarmSettingToServer(isEnable,
                                         LSUIHandler.Inst.gameSettingData.enableGameAlramPush,
                                         LSUIHandler.Inst.gameSettingData.enable_Sub_MessageRecived,
                                         LSUIHandler.Inst.gameSettingData.enableHelpAlramPush,
                                         LSUIHandler.Inst.gameSettingData.enable_Sub_RaidBossCall,
                                         LSUIHandler.Inst.gameSettingData.enable_Sub_FriendHelp,
        delegate (object result)
        {
            SceneManager.Inst.HideLoadingView();

            if (result == null)
            {
                ToggleButton((button.marker + 1) % eventPushButtons.Length, eventPushButtons);
                LSUIHandler.Inst.gameSettingData.enableEventAlramPush = isEnable;
                LSUIHandler.Inst.SaveData();
            }
        });

    }

    /// <summary>
    /// Unlike the other push toggles, this one makes no server call: it flips the buttons and saves
    /// immediately, using the same (marker + 1) % length index.
    /// </summary>
    private void TouchToggleChargeAlramPushButton(UIButton button)
    {
        ToggleButton((button.marker + 1) % ChargeAlarmPushButtons.Length, ChargeAlarmPushButtons);

        bool isEnable = button.marker == 0;

        LSUIHandler.Inst.gameSettingData.enableChargeAlramPush = isEnable;
        LSUIHandler.Inst.SaveData();
    }

    /// <summary>
    /// Follows the same server-confirmed flow as the event toggle, with the new help value passed
    /// as the fourth argument.
    /// </summary>
    private void TouchToggleHelpFeedPushButton(UIButton button)
    {
        bool isEnable = button.marker == 0;

        SceneManager.Inst.ShowLoadingView(0.3f);
        LoginManager.Inst.AlarmSettingToServer(LSUIHandler.Inst.gameSettingData.enableEventAlramPush,
                                        LSUIHandler.Inst.gameSettingData.enableGameAlramPush,
                                        LSUIHandler.Inst.gameSettingData.enable_Sub_MessageRecived,
                                        isEnable,
                                        LSUIHandler.Inst.gameSettingData.enable_Sub_RaidBossCall,
                                        LSUIHandler.Inst.gameSettingData.enable_Sub_FriendHelp,
        delegate (object result)
        {
            SceneManager.Inst.HideLoadingView();

            if (result == null)
            {

                ToggleButton((button.marker + 1) % helpFeedPushButtons.Length, helpFeedPushButtons);
                LSUIHandler.Inst.gameSettingData.enableHelpAlramPush = isEnable;
                LSUIHandler.Inst.SaveData();
            }
        });
    }

    /// <summary>
    /// Follows the same server-confirmed flow as the event toggle, with the new game alarm value
    /// passed as the second argument.
    /// </summary>
    private void TouchToggleGameAlramPushButton(UIButton button)
    {
        bool isEnable = button.marker == 0;

        SceneManager.Inst.ShowLoadingView(0.3f);
        LoginManager.Inst.AlarmSettingToServer(LSUIHandler.Inst.gameSettingData.enableEventAlramPush,
                                        isEnable,
                                        LSUIHandler.Inst.gameSettingData.enable_Sub_MessageRecived,
                                        LSUIHandler.Inst.gameSettingData.enableHelpAlramPush,
                                        LSUIHandler.Inst.gameSettingData.enable_Sub_RaidBossCall, 
                                        LSUIHandler.Inst.gameSettingData.enable_Sub_FriendHelp,
        delegate (object result)
        {
            SceneManager.Inst.HideLoadingView();

            if (result == null)
            {
                ToggleButton((button.marker + 1) % GameAlramPushButtons.Length, GameAlramPushButtons);
                LSUIHandler.Inst.gameSettingData.enableGameAlramPush = isEnable;
                LSUIHandler.Inst.SaveData();
            }
        });
    }

    /// <summary>
    /// Opens the charge alarm list, which gets its row count and cells from the callbacks below;
    /// the popup's button callback only hides it.
    /// </summary>
    private void TouchDetail_ChargeAlram(UIButton button)
    {
        
        ChargeAlram_ListPopup.Show(0, DatatableManager.GetUIText(UIText.GAMESETTING_CHARGEPUSH),
                CountOfListCell_ChargAlram, MakeListCell_ChargAlram, (UIButton btn) =>
                {
                    ChargeAlram_ListPopup.Hide();
                }
            );
    }

    private void TouchDetail_GameAlram(UIButton button)
    {
        GameAlram_ListPopup.Show(0, DatatableManager.GetUIText(UIText.GAMESETTING_GAMEALRAM),
                CountOfListCell_GameAlram, MakeListCell_GameAlram, (UIButton btn) =>
                {
                    GameAlram_ListPopup.Hide();
                }
            );

    }

    private void TouchDetail_HelpAlram(UIButton button)
    {
        HelpAlram_ListPopup.Show(0, DatatableManager.GetUIText(UIText.GAMESETTING_HELPPUSH),
                CountOfListCell_HelpAlram, MakeListCell_HelpAlram, (UIButton btn) =>
                {
                    HelpAlram_ListPopup.Hide();
                }
            );
    }

    #endregion


    #region Couting List Data and Making Cell

    /// <summary>
    /// Built on first access and reused afterwards. Its order is the row order in the charge alarm
    /// popup, and its Count is the row count.
    /// </summary>
    private List<AlramSubType> _ChargeAlramSubTypes = null;
    private List<AlramSubType> ChargeAlramSubTypes
    {
        get
        {
            if (_ChargeAlramSubTypes == null)
            {
                _ChargeAlramSubTypes = new List<AlramSubType>();
                _ChargeAlramSubTypes.Add(AlramSubType.AP_Charge);
                _ChargeAlramSubTypes.Add(AlramSubType.MP_Charge);
                _ChargeAlramSubTypes.Add(AlramSubType.PondForestFreeChange);
                _ChargeAlramSubTypes.Add(AlramSubType.AdvertiseFeedInit);
                _ChargeAlramSubTypes.Add(AlramSubType.JJLuckyDrawFree);
                _ChargeAlramSubTypes.Add(AlramSubType.FreeLuckyDraw);
            }
            return _ChargeAlramSubTypes;
        }
    }

    private int CountOfListCell_ChargAlram(UITableView tableView)
    {
        return ChargeAlramSubTypes.Count;
    }

    /// <summary>
    /// Takes a cell from the table's reuse pool under the UITableViewSubAlramCell key and
    /// instantiates the prefab only when the pool has none. The prefab must carry a
    /// UITableViewSubAlramCell component, and index must be below the list's count.
    /// </summary>
    private GameObject MakeListCell_ChargAlram(UITableView tableView, int index)
    {
        GameObject cell = tableView.GetCellObjectInReusedPool("UITableViewSubAlramCell");
        if (cell == null)
        {
            cell = (GameObject)Instantiate(UITableViewSubAlramCellPrefab);
        }
        UITableViewSubAlramCell jtvpcell = cell.GetComponent<UITableViewSubAlramCell>();
        jtvpcell.SetData(ChargeAlramSubTypes[index]);

        return (cell);
    }

    /// <summary>
    /// Built lazily like the charge list; it supplies the rows and row order of the game alarm
    /// popup.
    /// </summary>
    private List<AlramSubType> _GameAlramSubTypes = null;
    private List<AlramSubType> GameAlramSubTypes
    {
        get
        {
            if (_GameAlramSubTypes == null)
            {
                _GameAlramSubTypes = new List<AlramSubType>();
                _GameAlramSubTypes.Add(AlramSubType.FeedDestroy);
                _GameAlramSubTypes.Add(AlramSubType.NotExplore);
                _GameAlramSubTypes.Add(AlramSubType.ExploreComplete);
                _GameAlramSubTypes.Add(AlramSubType.MessageRecived);
            }
            return _GameAlramSubTypes;
        }
    }
    private int CountOfListCell_GameAlram(UITableView tableView)
    {
        return GameAlramSubTypes.Count;
    }

    /// <summary>
    /// Uses the same pool-or-instantiate pattern as the charge list, filled from the game alarm
    /// subtypes.
    /// </summary>
    private GameObject MakeListCell_GameAlram(UITableView tableView, int index)
    {
        GameObject cell = tableView.GetCellObjectInReusedPool("UITableViewSubAlramCell");
        if (cell == null)
        {
            cell = (GameObject)Instantiate(UITableViewSubAlramCellPrefab);
        }
        UITableViewSubAlramCell jtvpcell = cell.GetComponent<UITableViewSubAlramCell>();
        jtvpcell.SetData(GameAlramSubTypes[index]);

        return (cell);
    }

    /// <summary>
    /// Built lazily; it supplies the two rows of the help alarm popup.
    /// </summary>
    private List<AlramSubType> _HelpAlramSubTypes = null;
    private List<AlramSubType> HelpAlramSubTypes
    {
        get
        {
            if (_HelpAlramSubTypes == null)
            {
                _HelpAlramSubTypes = new List<AlramSubType>();
                _HelpAlramSubTypes.Add(AlramSubType.FriendHelp);
                _HelpAlramSubTypes.Add(AlramSubType.RaidBossCall);
            }
            return _HelpAlramSubTypes;
        }
    }
    private int CountOfListCell_HelpAlram(UITableView tableView)
    {
        return HelpAlramSubTypes.Count;
    }

    /// <summary>
    /// Uses the same pool-or-instantiate pattern, filled from the help alarm subtypes.
    /// </summary>
    private GameObject MakeListCell_HelpAlram(UITableView tableView, int index)
    {
        GameObject cell = tableView.GetCellObjectInReusedPool("UITableViewSubAlramCell");
        if (cell == null)
        {
            cell = (GameObject)Instantiate(UITableViewSubAlramCellPrefab);
        }
        UITableViewSubAlramCell jtvpcell = cell.GetComponent<UITableViewSubAlramCell>();
        jtvpcell.SetData(HelpAlramSubTypes[index]);

        return (cell);
    }


    #endregion

    #region CheckBox Delegate
    /// <summary>
    /// Each checkbox handler writes its one setting and saves at once, so these settings do not
    /// depend on the change check in DestroyScene.
    /// </summary>
    private void SubtitleCheck(CheckBoxLabel checkBoxLabel, bool checkboxState)
    {
        LSUIHandler.Inst.gameSettingData.enableVoiceSubtitle = checkboxState;
        LSUIHandler.Inst.SaveData();
    }

    private void RareVibrationCheck(CheckBoxLabel checkBoxLabel, bool checkboxState)
    {
        LSUIHandler.Inst.gameSettingData.enableGachaRareVibration = checkboxState;
        LSUIHandler.Inst.SaveData();
    }

    private void VideoADCheck(CheckBoxLabel checkBoxLabel, bool checkboxState)
    {
        LSUIHandler.Inst.gameSettingData.enableVideoADFeed = checkboxState;
        LSUIHandler.Inst.SaveData();
    }

    private void FriendReccomendCheck(CheckBoxLabel checkBoxLabel, bool checkboxState)
    {
        LSUIHandler.Inst.gameSettingData.enableFriendReccomend= checkboxState;
        LSUIHandler.Inst.SaveData();
    }

    private void InGameVibrateCheck(CheckBoxLabel checkBoxLabel, bool checkboxState)
    {
        LSUIHandler.Inst.gameSettingData.enableInGameVibrate = checkboxState;
        LSUIHandler.Inst.SaveData();
    }

    private void PushVibrateCheck(CheckBoxLabel checkBoxLabel, bool checkboxState)
    {
        LSUIHandler.Inst.gameSettingData.enablePushVibrate = checkboxState;
        LSUIHandler.Inst.SaveData();
    }
    #endregion

    #region Language

    /// <summary>
    /// Builds the display names in languageDataList order, so the index the popup returns maps back
    /// to the same entry.
    /// </summary>
    private void TouchLanguageButton(UIButton button)
    {
        List<string> languageDataNameList = new List<string>();
        for (int i = 0; i < languageDataList.Count; i++)
        {
            languageDataNameList.Add(languageDataList[i].LanguageName);
        }

        languageCountryPopup.Show(
            DatatableManager.GetUIText(UIText.GAMESETTING_LANGUAGE_CHANGE_TITLE)
            , languageDataNameList
            , selectedLanguageIndex
            , SelectLanguage
            );
    }

    /// <summary>
    /// Ignores a negative index and a re-pick of the current language. After the confirm alert,
    /// selectedLanguageIndex is updated only once both the server call and the local switch
    /// succeed.
    /// </summary>
    private void SelectLanguage(int index, string name)
    {
        if (index < 0 || index == selectedLanguageIndex)
            return;

        SSAlertView.ShowConfirmAlertView(UIText.GAMESETTING_LANGUAGE_CHANGE_NOTICE, delegate (UIAlertView alertView)
        {
            DoLanguageSet(languageDataList[index], delegate ()
            {
                selectedLanguageIndex = index;
            });
        });


    }

    /// <summary>
    /// Asks the server first. A null result means success and moves on to the local switch; any
    /// other result is cast to string and shown as the alert message.
    /// </summary>
    private void DoLanguageSet(_Datatable.Language languageData, System.Action success)
    {
        SceneManager.Inst.ShowLoadingView(0.3f);
        LSHandler.Inst.doLanguageSet(languageData.LanguageType, delegate (object doLanguageSetResult)
        {
            SceneManager.Inst.HideLoadingView();

            if (doLanguageSetResult == null)
            {
                ChangeLanguage(languageData, success);
            }
            else
                SSAlertView.ShowConfirmAlertView((string)doLanguageSetResult, delegate (UIAlertView alertView) { });
        });
    }

    /// <summary>
    /// Reloads the data tables for the new language. GameSetting is reset and the loading view is
    /// hidden whatever the outcome. On success the callback runs first, then the language is stored
    /// and saved, and the CI data is switched to it.
    /// </summary>
    private void ChangeLanguage(_Datatable.Language languageData, System.Action success)
    {
        SceneManager.Inst.ShowLoadingView(0.3f);
        Datatable.Inst.SetLanguage(languageData.LanguageType, delegate (bool failure)
        {
            GameSetting.Inst.Reset();

            SceneManager.Inst.HideLoadingView();

            if (failure)
            {
                SSAlertView.ShowConfirmAlertView(UIText.GAMESETTING_LANGUAGE_CHANGE_FAILED, delegate (UIAlertView alertView) { });
            }
            else
            {
                if (success != null)
                    success();

                LSUIHandler.Inst.language.SetLanguage(languageData);
                LSUIHandler.Inst.SaveData();
                LSUIHandler.Inst.ciData.SetCurrentLanguageCIData();  
            }
        });
    }

    #endregion

    #region ETC

    /// <summary>
    /// Shows only the button at index and hides the rest; an index outside the array hides them
    /// all.
    /// </summary>
    private void ToggleButton(int index, UIButton[] buttons)
    {
        for (int i = 0; i < buttons.Length; i += 1)
            buttons[i].gameObject.SetActive(i == index);
    }

    /// <summary>
    /// Inverts each button's own active state. When exactly one button of a pair is shown, this
    /// swaps them, but it does not force exactly one to be shown.
    /// </summary>
    private void ToggleButton(UIButton[] buttons)
    {
        for (int i = 0; i < buttons.Length; i += 1)
            buttons[i].gameObject.SetActive(!buttons[i].gameObject.activeSelf);
    }

    #endregion
}
