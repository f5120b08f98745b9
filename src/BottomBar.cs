/*
 * Drives a singleton bottom bar that shows AP and MP gauges, regen countdowns, the usable feed
 * count and a feed highlight, and routes its buttons to scenes and popups. Awake keeps the first
 * instance and destroys later ones; CustomInit records the bar's resting height, creates a timer
 * around UpdateData and wires the regain popup's hide-end callback. Update feeds that timer each
 * frame, and UpdateData refreshes the display from LSHandler user data only while updates are
 * enabled, a login is active and the Bravatia bar is selected. Show and hide slide the bar
 * vertically, and _isShowComplete holds back the scene-change buttons until a show finishes.
 */
using UnityEngine;

using System;

public class BottomBar : MonoBehaviour
{
    /// <summary>
    /// Signature of the callback relayed when the regain popup finishes its hide animation.
    /// </summary>
    public delegate void endOfHideRegainPopupViewAnimationDelegateMethod();

    private static BottomBar _inst;
    /// <summary>
    /// Cleared by PauseAllUpdate and set by PlayAllUpdate; while false, UpdateData returns before
    /// reading any data.
    /// </summary>
    private bool _isEnableUpdate = true;
    /// <summary>
    /// True from the moment ShowAnimation starts until HideAnimation runs; both use it to ignore
    /// repeated calls, and UpdateData hides the feed highlight while it is false.
    /// </summary>
    private bool _isShow = true;
    public UIButton feedButton;
    public FeedHotEffector feedHotEffector;
    public UIView bottomBarView;

    public UILabel apLabel;
    public UILabel mpLabel;

    public Gauge apGauge;
    public Gauge mpGauge;
    public Gauge apRegainGauge;
    public Gauge mpRegainGauge;
    public UIImageLabel apRegainImageLabel;
    public UIImageLabel mpRegainImageLabel;

    public GameObject apRegainEffectObject;
    public GameObject mpRegainEffectObject;

    public RegainPopupView regainPopView;
    public UIImageLabel feedCountImageLabl;

    public DirectShopPopup directShopPopup;
    public HomePopup homePopup;
    public FeedAddEffector feedAddEffector;

    public ItemPopupView _ItemPopUpView;

    public GameObject DarkBravatiaBottomObj;
    public GameObject BravatiaBottomObj;



    /// <summary>
    /// Values cached by UpdateData on each refresh; the regain times are whole seconds.
    /// </summary>
    private int _maxAp, _maxMp;
    private int _currentAp, _currentMp;
    private int _apRegainTime, _mpRegainTime;
    /// <summary>
    /// Local y at initialization; ShowAnimation returns the bar here and HideAnimation moves it 120
    /// units below.
    /// </summary>
    private float _originalPositionY;
    /// <summary>
    /// False from HideAnimation until ShowAnimationComplete runs, so the Home, Feed and PVPMain
    /// handlers do nothing while the bar is hidden or still sliding in.
    /// </summary>
    private bool _isShowComplete = true;

    private UITableView _mainTableView;

    private STUpdateTimer _updateTimer;

    private Vector3 XTapBarScreenScale = new Vector3(1.0f, 0.82f, 1.0f);

    public static BottomBar Inst
    {
        get { return _inst; }
    }

    public endOfHideRegainPopupViewAnimationDelegateMethod endOfHideRegainPopupViewAnimationDelegate;

    public bool isShowRegainPopupView
    {
        get { return regainPopView.isShow; }
    }



    private void Awake()
    {
        // Only the first instance becomes the singleton; any later one destroys its own GameObject
        // and never initializes.
        if (_inst == null)
        {
            CustomInit();
        }
        else
        {
            Destroy(gameObject);
            return;
        }
    }

    private void Update()
    {
        // UpdateData runs through this timer rather than directly every frame.
        _updateTimer.CheckTimeData(Time.deltaTime);
    }

    private void CustomInit()
    {
        _inst = this;

        _originalPositionY = transform.localPosition.y;

        // UpdateData is handed to the timer with a 0.33f interval; the timer only advances while
        // Update feeds it.
        _updateTimer = new STUpdateTimer(UpdateData, 0.33f);

        // Lets EndOfHideRegainPopupViewAnimation pass the popup's hide-end event on to outside
        // listeners.
        regainPopView.endOfHideRegainPopupViewAnimationDelegate = EndOfHideRegainPopupViewAnimation;
    }

    private enum WorldType
    {
        Bravatia,
        DarkBravatia
    }

    /// <summary>
    /// Defaults to Bravatia; only that value lets UpdateData refresh the display.
    /// </summary>
    private WorldType worldType;

    #region [Darklussid territory]
    #endregion

    /// <summary>
    /// Switching the bar objects and worldType together keeps UpdateData from writing Bravatia
    /// values while the dark bar is shown.
    /// </summary>
    public void SetDarkBravatiaBottomBar()
    {
        worldType = WorldType.DarkBravatia;
        BravatiaBottomObj.SetActive(false);
        DarkBravatiaBottomObj.SetActive(true);
    }

    public void SetBravatiaBottomBar()
    {
        worldType = WorldType.Bravatia;
        BravatiaBottomObj.SetActive(true);
        DarkBravatiaBottomObj.SetActive(false);
    }

    private void UpdateData()
    {
        if (_isEnableUpdate == false)
        {
            return;
        }

        // LoginManager.Inst is tested as a Unity object, so a missing or destroyed manager skips
        // the refresh.
        if (LoginManager.Inst && LoginManager.Inst.isLogin &&
            worldType == WorldType.Bravatia)
        {
            _maxAp = LSHandler.Inst.user.iAPMax;
            _maxMp = LSHandler.Inst.user.iMPMax;
            _currentAp = (int)LSHandler.Inst.user.iAPCur;
            _currentMp = (int)LSHandler.Inst.user.iMPCur;
            // Milliseconds become whole seconds by integer division, e.g. 45500 becomes 45; a
            // negative remainder is replaced by the full regen period from GameSetting.
            _apRegainTime = (int)(LSHandler.Inst.user.iAPNextRegenMilli / 1000);
            if (_apRegainTime < 0)
            {
                _apRegainTime = (int)GameSetting.Inst.APRegenSec;
            }
            _mpRegainTime = (int)(LSHandler.Inst.user.iMPNextRegenMilli / 1000);
            if (_mpRegainTime < 0)
            {
                _mpRegainTime = (int)GameSetting.Inst.MPRegenSec;
            }

            // Each gauge and its label are written only when the value or maximum differs from
            // what the gauge already holds, so unchanged ticks rebuild no text.
            if (apGauge.currentValue != _currentAp || apGauge.maxValue != _maxAp)
            {
                apGauge.SetValue(_currentAp, _maxAp);
                apLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0}/{1}", _currentAp, _maxAp);
            }

            if (apRegainGauge.currentValue != _apRegainTime || apRegainGauge.maxValue != GameSetting.Inst.APRegenSec)
            {
                apRegainGauge.SetValue(_apRegainTime, (float)GameSetting.Inst.APRegenSec);
                apRegainImageLabel.text = _apRegainTime.ToString();
            }

            if (mpGauge.currentValue != _currentMp || mpGauge.maxValue != _maxMp)
            {
                mpGauge.SetValue(_currentMp, _maxMp);
                mpLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0}/{1}", _currentMp, _maxMp);
            }

            if (mpRegainGauge.currentValue != _mpRegainTime || mpRegainGauge.maxValue != GameSetting.Inst.MPRegenSec)
            {
                mpRegainGauge.SetValue(_mpRegainTime, (float)GameSetting.Inst.MPRegenSec);
                mpRegainImageLabel.text = _mpRegainTime.ToString();
            }

            feedCountImageLabl.text = LSHandler.Inst.UseableFeedCount().ToString();

            // The highlight shows only while the bar is shown and a qualifying feed is running.
            feedHotEffector.gameObject.SetActive(_isShow && CheckFeedHot());
        }
        else
        {
            #region [DarkBravatiaBottomBar]
            #endregion
        }
    }

    public void PlayAllUpdate()
    {
        _isEnableUpdate = true;
    }

    public void PauseAllUpdate()
    {
        _isEnableUpdate = false;
    }

    /// <summary>
    /// Blanks the labels and empties both main gauges; since UpdateData redraws any gauge whose
    /// value differs from the user data, the next tick can undo this unless PauseAllUpdate has been
    /// called.
    /// </summary>
    public void ApplySecretFilter()
    {
        apLabel.text = string.Empty;
        mpLabel.text = string.Empty;
        feedCountImageLabl.text = string.Empty;
        mpGauge.maxValue = apGauge.maxValue = 1.0f;
        mpGauge.currentValue = apGauge.currentValue = 0.0f;
    }

    public void ShowAnimation(bool isAnimation = true, float time = 0.3f)
    {
        if (_isShow == true)
        {
            return;
        }

        // Keeps the current x and returns only y to the recorded rest height.
        float originalX = bottomBarView.transform.localPosition.x;
        float originalY = _originalPositionY;

        if (isAnimation == true)
        {
            // _isShowComplete turns true only in the completion callback, so the scene buttons
            // stay blocked until the slide ends.
            bottomBarView.ChangePositionAnimation(time, originalX, originalY, UIView.AnimationCurveOption.EaseOut, ShowAnimationComplete);
        }
        else
        {
            // Without animation the bar is placed directly and completion runs at once.
            bottomBarView.transform.localPosition = new Vector3(originalX, originalY, bottomBarView.transform.localPosition.z);

            ShowAnimationComplete();
        }

        // Set immediately, before any animation finishes, so a second call during the slide is
        // ignored.
        _isShow = true;
    }

    public void ShowAnimationComplete()
    {
        _isShowComplete = true;
    }

    public void HideAnimation(bool isAnimation = true, float time = 0.3f)
    {
        if (_isShow == false)
        {
            return;
        }

        float originalX = bottomBarView.transform.localPosition.x;
        // Target is 120 units below the rest height; x and z are kept.
        float targetY = _originalPositionY - 120.0f;

        if (isAnimation == true)
        {
            bottomBarView.ChangePositionAnimation(time, originalX, targetY, UIView.AnimationCurveOption.EaseOut, null);
        }
        else
        {
            bottomBarView.transform.localPosition = new Vector3(originalX, targetY, bottomBarView.transform.localPosition.z);
        }

        _isShow = false;
        // Blocks the scene-changing buttons until a later ShowAnimation completes.
        _isShowComplete = false;
    }

    public void HidePopups()
    {
        HideRegainView();
        HideDirectShowPopup();
    }

    /// <summary>
    /// Does nothing while the popup is already showing; only the AP and MP types open it.
    /// </summary>
    public void ShowRegainView(RegainPopupView.RegainPopupViewType type)
    {
        if (regainPopView.isShow == true)
        {
            return;
        }

        switch (type)
        {
            case RegainPopupView.RegainPopupViewType.APType:
                regainPopView.Show(RegainPopupView.RegainPopupViewType.APType);
                break;

            case RegainPopupView.RegainPopupViewType.MPType:
                regainPopView.Show(RegainPopupView.RegainPopupViewType.MPType);
                break;
        }
    }

    public void HideRegainView()
    {
        regainPopView.Hide();
    }

    public void ShowDirectShopPopup(int idItemShop, Action<bool> hidePopupDelegate)
    {
        directShopPopup.Show(idItemShop, hidePopupDelegate);
    }

    public void HideDirectShowPopup()
    {
        directShopPopup.Hide();
    }

    /// <summary>
    /// A positive id from homePopup.Check opens that popup with the delegate; otherwise the
    /// delegate, if given, runs at once so the caller's flow continues without a popup.
    /// </summary>
    public void CheckHomePopup(System.Action hideDelegate = null)
    {
        int idHomePopup = homePopup.Check();
        if (idHomePopup > 0)
        {
            if (hideDelegate == null)
            {
                ShowHomePopup(idHomePopup, null);
            }
            else
            {
                ShowHomePopup(idHomePopup, hideDelegate);
            }
        }
        else
        {
            if (hideDelegate != null)
            {
                hideDelegate.Invoke();
            }
        }
    }

    public void ShowHomePopup(int idHomePopup, System.Action hideDelegate)
    {
        homePopup.Show(idHomePopup, hideDelegate);
    }

    public void HideHomePopup()
    {
        homePopup.Hide();
    }

    public void SetNolimitedHomePopup()
    {
        homePopup.SetNolimited();
    }

    public void PlayRegainApAnimation()
    {
        // Deactivating first lets the activation take effect even when the effect object is still
        // active from an earlier play.
        apRegainEffectObject.SetActive(false);
        apRegainEffectObject.SetActive(true);
    }

    public void PlayRegainMpAnimation()
    {
        mpRegainEffectObject.SetActive(false);
        mpRegainEffectObject.SetActive(true);
    }

    public void PlayAddFeedAnimation(Vector2 startWorldPosition)
    {
        feedAddEffector.PlayAddAnimation(startWorldPosition);
    }

    public void SetMainTableView(UITableView tableView)
    {
        _mainTableView = tableView;
    }

    public void ClearMainTableView()
    {
        _mainTableView = null;
    }

    /// <summary>
    /// Returns true if any started feed is a Notice or Goods feed, or a Custom feed whose object is
    /// a FeedCustomVideoAD; every feed is scanned and a match only decides the result.
    /// </summary>
    private bool CheckFeedHot()
    {
        LSHandler.Feed feed = null;
        var it = LSHandler.Inst.feeds.GetEnumerator();

        while (it.MoveNext())
        {
            LSHandler.Feed _f = it.Current.Value;

            if (_f.isStarted == true)
                if (_f.idFeed == (int)ServerFeedType.Notice || _f.idFeed == (int)ServerFeedType.Goods || (_f.idFeed == (int)ServerFeedType.Custom && _f is LSHandler.FeedCustomVideoAD))
                {
                    feed = _f;
                }
        }

        return (feed != null);
    }

    /// <summary>
    /// Scrolls the registered table to its bottom; nothing happens when no table is set or a
    /// tutorial is running.
    /// </summary>
    private void TouchBottomActionButton(UIButton button)
    {
        if (_mainTableView != null)
        {
            if (TutorialManager.isProgress == false)
            {
                _mainTableView.ScrollsToBottom(true);
            }
        }
    }

    private void TouchHomeButton(UIButton button)
    {
        if (_isShowComplete == true)
        {
            SceneManager.Inst.LoadSceneAsync("Home");
        }
    }

    private void TouchFeedButton(UIButton button)
    {
        if (_isShowComplete == true)
        {
            SceneManager.Inst.LoadSceneAsync_Single("Feed");
        }
    }

    private void TouchDarkBravatiaMain(UIButton button)
    {
        if (_isShowComplete == true)
        {
            SceneManager.Inst.LoadSceneAsync_Single("PVPMain");
        }
    }

    /// <summary>
    /// Opens the AP regain popup only while current AP is below its maximum; the MP handler below
    /// does the same for MP.
    /// </summary>
    private void TouchAPButton(UIButton button)
    {
        if (LSHandler.Inst.user.iAPCur >= LSHandler.Inst.user.iAPMax)
        {
            return;
        }

        ShowRegainView(RegainPopupView.RegainPopupViewType.APType);
    }

    private void TouchMPButton(UIButton button)
    {
        if (LSHandler.Inst.user.iMPCur >= LSHandler.Inst.user.iMPMax)
        {
            return;
        }

        ShowRegainView(RegainPopupView.RegainPopupViewType.MPType);
    }

    /// <summary>
    /// Relays the regain popup's hide-end event, wired in CustomInit, to whoever set the public
    /// delegate.
    /// </summary>
    private void EndOfHideRegainPopupViewAnimation()
    {
        if (endOfHideRegainPopupViewAnimationDelegate != null)
        {
            endOfHideRegainPopupViewAnimationDelegate();
        }
    }
}
