/*
 * Keeps one top status bar alive and refreshes it from the logged-in user's data, switching what
 * the shared labels show between two worlds. Awake keeps the first instance and runs CustomInit.
 * CustomInit records the resting positions of the bar, both doors and the notification panel,
 * builds the scene-to-image table and creates a timer that Update ticks every frame so UpdateData
 * runs on a fixed interval. Every show, hide, door and notification animation returns to those
 * recorded positions, so CustomInit must run before any of them. worldType, set by SetBravatiaTopBar
 * or SetDarkBravatiaTopBar, decides which values UpdateData writes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TopBar : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake and never cleared here; Inst returns null until that Awake has run.
    /// </summary>
    private static TopBar _inst = null;
    public static TopBar Inst
    {
        get
        {
            return _inst;
        }
    }

    public UIView topBarView;
    public UIImageLabel levelLabel;
    public Gauge expGauge;
    public UIImageLabel servantLabel;
    public UIView leftDoorView;
    public UIView rightDoorView;
    public UIImageView sceneImageView;

    public UIImageLabel crystalLabel;
    public UIImageLabel goldLabel;
    public UIImageLabel friendLabel;

    public UIView notificationView;
    public UILabel notificationMessageLabel;

    public TopExpView topExpView;

    public TopIncentiveView topIncentiveView;

    public List<GameObject> IosXImageList;

    public UIImageView alterSidianIcon;
    public UIImageView darkBravatiaRightInformation;
    public UIImageView bravatiaRightInformation;

    public DarkCrystalPurchasePopup darkCrystalPurchasePopup;

    /// <summary>
    /// Added on top of the stored crystal count in the Bravatia display only, and kept until
    /// SetTemporaryCrystal is called again, for example with 0.
    /// </summary>
    private int _tempCrystal;
    
    /// <summary>
    /// Resting Y read from this component's own transform; ShowAnimation moves topBarView back to
    /// it and HideAnimation moves it 126 above it.
    /// </summary>
    private float _originalPositionY = 0f;
    /// <summary>
    /// Becomes true as soon as OpenDoorAnimation starts, not when the doors finish, and makes
    /// opening and closing one-shot until the other one is called.
    /// </summary>
    private bool _isOpenDoor = false;
    /// <summary>
    /// These four values are the closed door positions; the open positions are the same X values
    /// moved 148 outward.
    /// </summary>
    private float _originalLeftDoorPositionX = 0f;
    private float _originalLeftDoorPositionY = 0f;
    private float _originalRightDoorPositionX = 0f;
    private float _originalRightDoorPositionY = 0f;

    private Dictionary<string, string> _sceneImageDic = null;
    /// <summary>
    /// Table that TouchTopActionButton scrolls to the top; null while none is registered.
    /// </summary>
    private UITableView _mainTableView = null;
    private STUpdateTimer _updateTimer = default;
    /// <summary>
    /// Cleared by PauseAllUpdate; while false the timer keeps ticking but UpdateData writes
    /// nothing.
    /// </summary>
    private bool _isEnableUpdate = true;
    private enum WorldType
    {
        Bravatia = 0,
        DarkBravatia = 1
    }

    private WorldType worldType = WorldType.Bravatia;
    /// <summary>
    /// Starts true, so ShowAnimation does nothing until HideAnimation has run at least once.
    /// </summary>
    private bool _isShow = true;

    /// <summary>
    /// Replaced in CustomInit with the panel's real starting Y, which every notification slide
    /// starts from and returns to.
    /// </summary>
    private float _notificationViewOriginalPositionY = 569f;

    /// <summary>
    /// A later TopBar destroys its whole GameObject, so only the first instance is initialized and
    /// reachable through Inst.
    /// </summary>
    void Awake()
    {
        if (_inst == null)
        {
            _inst = this;
            CustomInit();
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Switches only worldType and the icon and information images; the label values change on the
    /// next UpdateData tick.
    /// </summary>
    public void SetDarkBravatiaTopBar()
    {
        this.worldType = WorldType.DarkBravatia;
        this.alterSidianIcon.gameObject.SetActive(true);
        this.darkBravatiaRightInformation.gameObject.SetActive(true);
        this.bravatiaRightInformation.gameObject.SetActive(false);        
    }

    public void SetBravatiaTopBar()
    {
        this.worldType = WorldType.Bravatia;
        this.alterSidianIcon.gameObject.SetActive(false);
        this.darkBravatiaRightInformation.gameObject.SetActive(false);
        this.bravatiaRightInformation.gameObject.SetActive(true);
    }

    public void CheckResolution(GameObject mainMainView, GameObject maincanvasView)
    {
    }

    Vector3 XscreenScale = new Vector3(0.82f, 0.82f, 1f);
    Vector3 XscreenScale1 = new Vector3(0.82f, 0.82f, 1f);
    
    Vector3 XTapBarScreenScale = new Vector3(1f, 0.82f, 1f);

    Vector3 xPosition = new Vector3(-263, -465, 1300f);

    /// <summary>
    /// Hands each frame's delta to the timer built in CustomInit with UpdateData and 0.33f, so the
    /// labels refresh on that interval rather than every frame.
    /// </summary>
    void Update()
    {
        _updateTimer.CheckTimeData(Time.deltaTime);
    }

    #region -------------------------------- Inspector에서 Custom 초기화 --------------------------------

    void CustomInit()
    {
        // Read once here so that later animations can always return to these spots, however far a
        // running animation has moved the views.
        _originalPositionY = this.transform.localPosition.y;

        _originalLeftDoorPositionX = this.leftDoorView.transform.localPosition.x;
        _originalLeftDoorPositionY = this.leftDoorView.transform.localPosition.y;
        _originalRightDoorPositionX = this.rightDoorView.transform.localPosition.x;
        _originalRightDoorPositionY = this.rightDoorView.transform.localPosition.y;

        _notificationViewOriginalPositionY = this.notificationView.transform.localPosition.y;

        MakeSceneImageDic();

        _updateTimer = new STUpdateTimer(UpdateData, 0.33f);
    }
    #endregion

    #region -------------------------------- 게임 진행 중 데이터에 맞춰 실시간 값 갱신 --------------------------------
    /// <summary>
    /// levelLabel, expGauge and goldLabel mean the same in both worlds; the other labels change
    /// meaning. In Bravatia they show servants owned over the maximum, crystals plus _tempCrystal,
    /// and friends over the maximum. In the dark world crystalLabel shows iDarkCrystal, friendLabel
    /// shows iDarkEther and servantLabel shows owned AlterSidians over the number of
    /// dtPvPServantInfo entries. Before login nothing is written, so the labels keep their previous
    /// text.
    /// </summary>
    void UpdateData()
    {
        if (_isEnableUpdate == false)
            return;

        if (LoginManager.Inst && LoginManager.Inst.isLogin)
        {
            if (this.worldType == WorldType.Bravatia)
            {
                this.levelLabel.text = LSHandler.Inst.user.iLV.ToString();
                this.expGauge.maxValue = LSHandler.Inst.user.iEXPMax;
                this.expGauge.currentValue = LSHandler.Inst.user.iEXPCur;
                this.servantLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0} / {1}", LSHandler.Inst.servants.Count, LSHandler.Inst.user.ServantMaxCount);

                // For example iCrystal 100 and _tempCrystal 20 display 120; the stored user value
                // itself is not changed.
                this.crystalLabel.text = (LSHandler.Inst.user.iCrystal + _tempCrystal).ToString();
                this.goldLabel.text = LSHandler.Inst.user.iGold.ToString();
                SetGoldMaxFontColor();
                this.friendLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0} / {1}", LSHandler.Inst.CountOfFriend(), LSHandler.Inst.user.FriendMaxCount);
            }
            else
            {
                this.levelLabel.text = LSHandler.Inst.user.iLV.ToString();
                this.expGauge.maxValue = LSHandler.Inst.user.iEXPMax;
                this.expGauge.currentValue = LSHandler.Inst.user.iEXPCur;
                this.servantLabel.text = string.Empty;
                this.crystalLabel.text = LSHandler.Inst.user.iDarkCrystal.ToString();
                this.goldLabel.text = LSHandler.Inst.user.iGold.ToString();
                SetGoldMaxFontColor();
                this.friendLabel.text = LSHandler.Inst.user.iDarkEther.ToString();

                // This value replaces the empty text set above, so the AlterSidian count is what
                // stays on screen.
                this.servantLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0} / {1}",  LSHandler.m_MyPVPData.m_AlterSidians.Count, Datatable.Inst.dtPvPServantInfo.Count);
            }
        }
    }

    /// <summary>
    /// Turns red once gold reaches the cap: with GoldMax 1000, both 1000 and 1200 show red and 999
    /// shows white.
    /// </summary>
    void SetGoldMaxFontColor()
    {
        if (LSHandler.Inst.user.iGold >= GameSetting.Inst.GoldMax)
            this.goldLabel.fontColor = Color.red;
        else
            this.goldLabel.fontColor = Color.white;
    }
    #endregion

    #region -------------------------------- 씬에 따라 변화되는 문 이미지 ID 저장 --------------------------------
    /// <summary>
    /// Dictionary.Add throws on a repeated key, so each scene name may appear only once here.
    /// Several scenes share one image, and OpenDoorAnimation gives any scene that is not listed
    /// main_top_etc.
    /// </summary>
    void MakeSceneImageDic()
    {
        _sceneImageDic = new Dictionary<string, string>();
        {
            _sceneImageDic.Add("Lesson", "main_top_school");
            _sceneImageDic.Add("SelectLesson", "main_top_school");
            _sceneImageDic.Add("PlayLesson", "main_top_school");
        }
        {
            _sceneImageDic.Add("MapSpots", "main_top_gate");
            _sceneImageDic.Add("ListSpots", "main_top_gate");
        }
        {
            _sceneImageDic.Add("Dorm", "main_top_dormitory");
            _sceneImageDic.Add("Servants", "main_top_dormitory");
            _sceneImageDic.Add("ServantDetail", "main_top_dormitory");
            _sceneImageDic.Add("SkillUPSelect", "main_top_dormitory");
            _sceneImageDic.Add("SkillUP", "main_top_dormitory");

            _sceneImageDic.Add("FusionServantsFusion", "main_top_dormitory");
            _sceneImageDic.Add("FusionServantsSelect", "main_top_dormitory");

            _sceneImageDic.Add("SellServants", "main_top_dormitory");
        }
        {
            _sceneImageDic.Add("Library", "main_top_library");
            _sceneImageDic.Add("Album", "main_top_library");
            _sceneImageDic.Add("AlbumDetail", "main_top_library");
            _sceneImageDic.Add("StoryList", "main_top_library");
            _sceneImageDic.Add("MileageReward", "main_top_library");
            _sceneImageDic.Add("Ranking", "main_top_library");
            _sceneImageDic.Add("CollectMission", "main_top_library");
        }
        {
            _sceneImageDic.Add("Atelier", "main_top_atelier");
            _sceneImageDic.Add("MyItem", "main_top_atelier");
        }
        {
            _sceneImageDic.Add("ShopMain", "main_top_shop");
            _sceneImageDic.Add("ServantShop", "main_top_shop");
            _sceneImageDic.Add("ItemShop", "main_top_shop");
            _sceneImageDic.Add("CrystalCharge", "main_top_shop");
            _sceneImageDic.Add("PaymentWall", "main_top_shop");
        }
        {
            _sceneImageDic.Add("Altar", "main_top_altar");
            _sceneImageDic.Add("Charge", "main_top_altar");
        }
        {
            _sceneImageDic.Add("ClubMenu", "main_top_guild");
            _sceneImageDic.Add("ClubRanking", "main_top_guild");
            _sceneImageDic.Add("ClubInformation", "main_top_guild");
            _sceneImageDic.Add("ClubSearch", "main_top_guild");
            _sceneImageDic.Add("ClubRequest", "main_top_guild");
            _sceneImageDic.Add("ClubManaging", "main_top_guild");
            _sceneImageDic.Add("ClubSetting", "main_top_guild");
            _sceneImageDic.Add("ClubMember", "main_top_guild");
            _sceneImageDic.Add("ClubInvite", "main_top_guild");
            _sceneImageDic.Add("ClubBoard", "main_top_guild");
            _sceneImageDic.Add("ClubHelp", "main_top_guild");
            _sceneImageDic.Add("ClubMine", "main_top_guild");
        }
        {
            _sceneImageDic.Add("FondForest", "main_top_forest");
        }
        {
            _sceneImageDic.Add("MonthlyPay", "main_top_shop");
            _sceneImageDic.Add("PackageShop", "main_top_shop");
            _sceneImageDic.Add("GoldCharge", "main_top_shop");
        }
        {
            _sceneImageDic.Add("ClubMenuMember", "main_top_guild");
            _sceneImageDic.Add("ClubRaidSummon", "main_top_guild");
            _sceneImageDic.Add("ReadyForClubRaidBattle", "main_top_guild");
            _sceneImageDic.Add("ClubRaidBoss", "main_top_guild");
        }
        {
            _sceneImageDic.Add("UserInformation", "main_top_etc");
            _sceneImageDic.Add("GameSetting", "main_top_etc");
        }
    }
    #endregion

    #region -------------------------------- 전체 활성화/비활성화 --------------------------------
    public void PlayAllUpdate()
    {
        _isEnableUpdate = true;
    }

    /// <summary>
    /// Gates only UpdateData; animations, touches and notifications keep working while paused.
    /// </summary>
    public void PauseAllUpdate()
    {
        _isEnableUpdate = false;
    }
    #endregion

    #region -------------------------------- TopBar Animation --------------------------------
    /// <summary>
    /// Blanks every value and sets the gauge to 0 of 1 so it reads empty. UpdateData refills them
    /// on its next tick unless PauseAllUpdate was called first.
    /// </summary>
    public void ApplySecretFilter()
    {
        this.levelLabel.text = string.Empty;
        this.expGauge.maxValue = 1f;
        this.expGauge.currentValue = 0f;
        this.servantLabel.text = string.Empty;
        this.crystalLabel.text = string.Empty;
        this.goldLabel.text = string.Empty;
        this.friendLabel.text = string.Empty;
    }

    /// <summary>
    /// Guarded by _isShow, so repeated calls do nothing. X and Z are kept and only Y returns to
    /// _originalPositionY, either eased over the given time or set at once.
    /// </summary>
    public void ShowAnimation( bool isAnimation = true, float time = 0.3f )
    {
        if ( _isShow )
            return;

        float positionX = this.topBarView.transform.localPosition.x;
        float positionY = _originalPositionY;

        if ( isAnimation == true )
        {
            topBarView.ChangePositionAnimation( time, positionX, positionY, UIView.AnimationCurveOption.EaseOut );
        }
        else
        {
            this.topBarView.transform.localPosition = new Vector3( positionX, positionY, this.topBarView.transform.localPosition.z );
        }
        _isShow = true;
    }

    /// <summary>
    /// Moves the bar 126 above its resting Y, so resting Y 0 gives 126. _isShow flips as soon as
    /// the move starts, not when an eased move ends.
    /// </summary>
    public void HideAnimation( bool isAnimation = true, float time = 0.3f )
    {
        if ( !_isShow )
            return;

        float positionX = this.topBarView.transform.localPosition.x;
        float positionY = _originalPositionY + 126f;

        if ( isAnimation == true )
        {
            topBarView.ChangePositionAnimation( time, positionX, positionY, UIView.AnimationCurveOption.EaseOut );
        }
        else
        {
            this.topBarView.transform.localPosition = new Vector3( positionX, positionY, this.topBarView.transform.localPosition.z );
        }
        _isShow = false;
    }

    /// <summary>
    /// The Home scene never opens the doors. The door image is picked first, then any running door
    /// animation is stopped and both doors are snapped to their closed spots, so every opening
    /// starts from the same place.
    /// </summary>
    public void OpenDoorAnimation(string sceneName)
    {
        if (_isOpenDoor || sceneName == "Home")
            return;

        if (_sceneImageDic.ContainsKey(sceneName))
            this.sceneImageView.SetTk2dImage(_sceneImageDic[sceneName]);
        else
            this.sceneImageView.SetTk2dImage("main_top_etc");        

        leftDoorView.StopAllAnimation(true);
        rightDoorView.StopAllAnimation(true);

        this.leftDoorView.transform.localPosition = new Vector3(_originalLeftDoorPositionX, _originalLeftDoorPositionY, this.leftDoorView.transform.localPosition.z);
        this.rightDoorView.transform.localPosition = new Vector3(_originalRightDoorPositionX, _originalRightDoorPositionY, this.rightDoorView.transform.localPosition.z);

        // Sequence: two shakes, each an outward jitter and a return taking 0.04 each, then both
        // doors slide 148 apart over 0.2. Each next step is started inside the callback passed to
        // the right door's call.
        float shakeAniTime = 0.04f;
        float moveAniTime = 0.20f;
        // Random.Range with int arguments excludes the maximum, so each jitter is 2, 3 or 4 units.
        // In the first shake the left door moves up-left and the right door down-right; the second
        // shake flips the vertical direction.
        this.leftDoorView.ChangePositionAnimation(shakeAniTime, _originalLeftDoorPositionX - UnityEngine.Random.Range(2, 5), _originalLeftDoorPositionY + UnityEngine.Random.Range(2, 5), UIView.AnimationCurveOption.Linear);
        this.rightDoorView.ChangePositionAnimation(shakeAniTime, _originalRightDoorPositionX + UnityEngine.Random.Range(2, 5), _originalRightDoorPositionY - UnityEngine.Random.Range(2, 5), UIView.AnimationCurveOption.Linear, 
            () =>
            {
                this.leftDoorView.ChangePositionAnimation(shakeAniTime, _originalLeftDoorPositionX, _originalLeftDoorPositionY, UIView.AnimationCurveOption.Linear);
                this.rightDoorView.ChangePositionAnimation(shakeAniTime, _originalRightDoorPositionX, _originalRightDoorPositionY, UIView.AnimationCurveOption.Linear, 
                    () =>
                    {
                        this.leftDoorView.ChangePositionAnimation(shakeAniTime, _originalLeftDoorPositionX - UnityEngine.Random.Range(2, 5), _originalLeftDoorPositionY - UnityEngine.Random.Range(2, 5), UIView.AnimationCurveOption.Linear);
                        this.rightDoorView.ChangePositionAnimation(shakeAniTime, _originalRightDoorPositionX + UnityEngine.Random.Range(2, 5), _originalRightDoorPositionY + UnityEngine.Random.Range(2, 5), UIView.AnimationCurveOption.Linear, 
                            () =>
                            {
                                this.leftDoorView.ChangePositionAnimation(shakeAniTime, _originalLeftDoorPositionX, _originalLeftDoorPositionY, UIView.AnimationCurveOption.Linear);
                                this.rightDoorView.ChangePositionAnimation(shakeAniTime, _originalRightDoorPositionX, _originalRightDoorPositionY, UIView.AnimationCurveOption.Linear,
                                    () => 
                                    {
                                        // Final open spots, 148 outward, which CloseDoorAnimation
                                        // snaps to before it closes.
                                        this.leftDoorView.ChangePositionAnimation(moveAniTime, _originalLeftDoorPositionX - 148f, _originalLeftDoorPositionY, UIView.AnimationCurveOption.Linear);
                                        this.rightDoorView.ChangePositionAnimation(moveAniTime, _originalRightDoorPositionX + 148f, _originalRightDoorPositionY, UIView.AnimationCurveOption.Linear);
                                    }
                                );
                            }
                        );
                    }
                );
            }
        );

        _isOpenDoor = true;
    }

    /// <summary>
    /// Snapping to the fully open spots rather than the current ones means a close during an
    /// unfinished opening still plays the full 0.2 slide.
    /// </summary>
    public void CloseDoorAnimation()
    {
        if (_isOpenDoor == false)
            return;

        leftDoorView.StopAllAnimation(true);
        rightDoorView.StopAllAnimation(true);

        this.leftDoorView.transform.localPosition = new Vector3(_originalLeftDoorPositionX - 148f, _originalLeftDoorPositionY, this.leftDoorView.transform.localPosition.z);
        this.rightDoorView.transform.localPosition = new Vector3(_originalRightDoorPositionX + 148f, _originalRightDoorPositionY, this.rightDoorView.transform.localPosition.z);

        this.leftDoorView.ChangePositionAnimation(0.2f, _originalLeftDoorPositionX, _originalLeftDoorPositionY, UIView.AnimationCurveOption.Linear);
        this.rightDoorView.ChangePositionAnimation(0.2f, _originalRightDoorPositionX, _originalRightDoorPositionY, UIView.AnimationCurveOption.Linear);

        _isOpenDoor = false;
    }

    public void SetMainTableView(UITableView tableView)
    {
        this._mainTableView = tableView;
    }

    public void ClearMainTableView()
    {
        this._mainTableView = null;
    }

    /// <summary>
    /// Does nothing when no table has been set through SetMainTableView, or after
    /// ClearMainTableView.
    /// </summary>
    void TouchTopActionButton(UIButton button)
    {
        if (this._mainTableView != null)
        {
            this._mainTableView.ScrollsToTop(true);
        }
    }

    #endregion

    #region -------------------------------- 경험치 버프 가이드/길드레이드 초대 가이드 관련 --------------------------------

    /// <summary>
    /// Down shows and up hides, so the exp panel is visible only while the button is held;
    /// PanExpEventButton slides it by the horizontal drag since the previous position.
    /// </summary>
    void TouchDownExpEventButton(UIButton button)
    {
        topExpView.Show();
    }
    
    void TouchUpExpEventButton(UIButton button)
    {
        topExpView.Hide();
    }

    void TouchChargeDarkCrystal(UIButton button)
    {
        darkCrystalPurchasePopup.Show();
    }

    /// <summary>
    /// Same press-to-show pattern as the exp button, with the title read from the UI text table,
    /// and PanIncentiveEventButton moves it the same way.
    /// </summary>
    void TouchDownIncentiveEventButton(UIButton button)
    {
        topIncentiveView.ShowIncentive(DatatableManager.GetUIText(UIText.TOP_BAR_INCENTIVE_TITLE));
    }

    void TouchUpIncentiveEventButton(UIButton button)
    {
        topIncentiveView.Hide();
    }

    void PanIncentiveEventButton(UIPanGestureRecognizer panGestureRecognizer)
    {
        topIncentiveView.Move(panGestureRecognizer.DistanceFromPreviousDragPosition.x);
    }

    void PanExpEventButton(UIPanGestureRecognizer panGestureRecognizer)
    {
        topExpView.Move(panGestureRecognizer.DistanceFromPreviousDragPosition.x);
    }

    #endregion

    #region -------------------------------- NotificationMessage 관련 --------------------------------

    public void ShowFriendFeedBattleMessage()
    {
        ShowNotificationMessage(DatatableManager.GetUIText(UIText.NOTI_REMOTE_FEED_BATTLE_FRIEND));
    }


    /// <summary>
    /// Invoke finds the method by its name string, so renaming ShowRaidNotificationMessage breaks
    /// this without a compile error; the delay is narrowed from double to float seconds.
    /// </summary>
    public void ShowFriendRaidFeedBattleMessage(double time)
    {
        this.Invoke("ShowRaidNotificationMessage", (float)time);
    }


    /// <summary>
    /// Shown only when the message-received setting is on, whereas ShowFriendFeedBattleMessage has
    /// no such check.
    /// </summary>
    public void ShowReceiveMessage()
    {
        if (LSUIHandler.Inst.gameSettingData.Check_Sub_MessageRecived)
            ShowNotificationMessage(DatatableManager.GetUIText(UIText.NOTI_REMOTE_MESSAGE));
    }

    /// <summary>
    /// Any running panel animation is stopped and the panel reset to its original Y, so a new
    /// message restarts the slide. The panel then moves 75 minus the 20 offset, 55 in all: from 569
    /// it ends at 514. The callback hands HideNotificationMessage to PerformEvent with 2f.
    /// </summary>
    public void ShowNotificationMessage(string notificationMessage)
    {
        if (LSUIHandler.Inst.gameSettingData.enableInGameVibrate)
            Handheld.Vibrate();

        this.notificationMessageLabel.text = notificationMessage;

        this.notificationView.StopAllAnimation(true);
        this.notificationView.transform.localPosition = new Vector3(this.notificationView.transform.localPosition.x, _notificationViewOriginalPositionY, this.notificationView.transform.localPosition.z);

        float offset = 20f;
        this.notificationView.ChangePositionAnimation(0.5f, this.notificationView.transform.localPosition.x, _notificationViewOriginalPositionY - 75f + offset, UIView.AnimationCurveOption.Linear,
            ()=> 
            {
                this.notificationView.PerformEvent(HideNotificationMessage, 2f);
            }
        );        
    }

    /// <summary>
    /// Same slide as ShowNotificationMessage with the raid text, but it returns before vibrating
    /// when the raid call setting is off.
    /// </summary>
    public void ShowRaidNotificationMessage()
    {
        if (LSUIHandler.Inst.gameSettingData.Check_Sub_RaidBossCall == false)
            return;

        if (LSUIHandler.Inst.gameSettingData.enableInGameVibrate)
            Handheld.Vibrate();

        float offset = 20f;

        this.notificationMessageLabel.text = DatatableManager.GetUIText(UIText.NOTI_REMOTE_RAID_MESSAGE);

        this.notificationView.StopAllAnimation(true);
        this.notificationView.transform.localPosition = new Vector3(this.notificationView.transform.localPosition.x, _notificationViewOriginalPositionY, this.notificationView.transform.localPosition.z);
        this.notificationView.ChangePositionAnimation(0.5f, this.notificationView.transform.localPosition.x, _notificationViewOriginalPositionY - 75f + offset, UIView.AnimationCurveOption.Linear,
            () =>
            {
                this.notificationView.PerformEvent(HideNotificationMessage, 2f);
            }
        );        
    }
    
    /// <summary>
    /// Slides back to the original Y over 0.5, and the callback sets that Y again directly so the
    /// panel ends exactly at rest.
    /// </summary>
    void HideNotificationMessage()
    {
        this.notificationView.ChangePositionAnimation(0.5f, notificationView.transform.localPosition.x, _notificationViewOriginalPositionY, UIView.AnimationCurveOption.Linear, () => { this.notificationView.transform.localPosition = new Vector3(this.notificationView.transform.localPosition.x, _notificationViewOriginalPositionY, this.notificationView.transform.localPosition.z); });
    }

    #endregion

    /// <summary>
    /// Affects only the Bravatia crystal label, from the next UpdateData tick.
    /// </summary>
    public void SetTemporaryCrystal(int crystal)
    {
        _tempCrystal = crystal;
    }
}
