/*
 * Runs the startup loading screen. On scene init, CheckPermissions either opens a permission panel
 * or goes straight to ResourceInit; the panel's OK button requests the denied permissions, and the
 * request result schedules ResourceInit. ResourceInit starts loading on the Global singleton and
 * subscribes to its state, data-table and download-check events, which all drive the status label
 * and the shared gauge. When Global reports it is initialized, the version label is set, updated
 * terms may be confirmed, the download check runs, and its completion picks the next scene.
 * WillHideScene removes the subscriptions that ResourceInit added.
 */
using System;
using UnityEngine;

public class ResourceMakerLogic : LSSceneLogic {
    [SerializeField]
    private UISpriteAnimationImageView SpriteAnimationImageView;

    [SerializeField]
    private UILabel stateLabel;

    [SerializeField]
    private UILabel versionLabel;

    [SerializeField]
    private GameObject processGaugeGameObject;

    [SerializeField]
    private Gauge processGauge;

    [SerializeField]
    private UIImageLabel processGaugeImageLabel;

    [SerializeField]
    private GameObject permissionInfo;

    /// <summary>
    /// Created in CheckPermissions, where its OnResultAction is set to route the request result to
    /// OnRequestResult.
    /// </summary>
    private AndroidPermission permissionCheck;
    private const int SINGLE_PERMISSION = 0;
    private const int MULTIPLE_PERMISSION = 1;
    /// <summary>
    /// The denied subset found in CheckPermissions, kept so that OnPermissionInfoOK asks for
    /// exactly these permissions.
    /// </summary>
    private string[] deninedPermissions;
    /// <summary>
    /// The permissions checked at startup; OnRequestResult also compares the denied names against
    /// this list.
    /// </summary>
    private string[] permissions = new[] {
                                             "android.permission.GET_ACCOUNTS",
                                             "android.permission.READ_PHONE_STATE",
                                             "android.permission.WRITE_EXTERNAL_STORAGE",
                                         };

    /// <summary>
    /// Maps a load state to status text. States up to ResourceManager read the global language
    /// config, later states read UI text from the data tables, and any state not listed yields an
    /// empty string.
    /// </summary>
    public static string GetStateMessage(Global.LoadState state) {
        Debug.Log("GetStateMessage");
        var message = string.Empty;

        switch (state) {
            case Global.LoadState.None:
            case Global.LoadState.SingRouter:
            case Global.LoadState.ResourceSeed:
            case Global.LoadState.ResourceManager:
                message = LSUIHandler.Inst.language.GetGlobalText(Global.cfg, "init", string.Empty);
                Debug.Log("GetStateMessage1");
                break;
            case Global.LoadState.DataTable:
                message = LSUIHandler.Inst.language.GetGlobalText(Global.cfg, "datatableLoad", string.Empty);
                Debug.Log("GetStateMessage2");
                break;
            case Global.LoadState.CheckDownload:
                message = DatatableManager.GetUIText(UIText.STARTMENU_CHECK_DOWNLOAD_MESSAGE);
                Debug.Log("GetStateMessage3");
                break;
            case Global.LoadState.CheckVersion:
                message = DatatableManager.GetUIText(UIText.STARTMENU_CHECK_VERSION_MESSAGE);
                Debug.Log("GetStateMessage4");
                break;
            case Global.LoadState.Signup:
                message = DatatableManager.GetUIText(UIText.STARTMENU_SIGNUP_MESSAGE);
                break;
            case Global.LoadState.Login:
            case Global.LoadState.Join:
                message = DatatableManager.GetUIText(UIText.STARTMENU_LOGIN_MESSAGE);
                break;
            case Global.LoadState.OK:
                message = DatatableManager.GetUIText(UIText.STARTMENU_START_MESSAGE);
                break;
        }

        return message;
    }

    protected override void SceneInit() {
        base.SceneInit();

        CheckPermissions();
    }

    void ResourceInit() {
        Global.Inst.InitFirstResourceData();
        Global.Inst.evtGlobalInitialized += onGlobalInitialized;
        Global.Inst.evtUpdateState += OnUpdateState;

        // Shows the current state at once, because OnUpdateState only changes the label for
        // DataTable and CheckDownload.
        stateLabel.text = GetStateMessage(Global.Inst.loadState);

        Datatable.Inst.evtDatableLoad += OnDatatableLoad;

        DownloadManager.Inst.checkDownloadFileDelegate += OnCheckDownloadFile;
    }

    void CheckPermissions() {
        permissionCheck = new AndroidPermission();
        permissionCheck.Init();
        permissionCheck.OnResultAction = OnRequestResult;

        deninedPermissions = permissionCheck.DeninedPermissions(permissions);

        // A null or empty result means nothing is denied, so loading starts without showing the
        // panel.
        if (deninedPermissions != null && deninedPermissions.Length > 0) {
            permissionInfo.gameObject.SetActive(true);
        } else {
            ResourceInit();
        }
    }

    /// <summary>
    /// Receives the permission request result; whatever was denied, loading is scheduled through
    /// LeanTween 0.3 seconds later.
    /// </summary>
    public void OnRequestResult(ResultEventArgs args) {
        Debug.Log("OnRequestResult");
        if (args.denined.Length > 0) {
            var forceQuit = false;
            for (var i = 0; i < args.denined.Length; i++) {
                for (var j = 0; j < permissions.Length; j++) {
                    if (args.denined[i] == permissions[j]) {
                        forceQuit = true;
                        Debug.Log("forceQuit true");
                        break;
                    }
                }

                if (forceQuit) {
                    break;
                }
            }
        }

        Debug.Log("ResourceInit before");

        LeanTween.delayedCall(0.3f, () => {
                                        ResourceInit();
                                    });
    }

    #region factory method

    public override bool WillHideScene() {
        // Removes exactly the four handlers that ResourceInit added. Removing a handler that was
        // never added, as happens when the panel was still open, does nothing.
        Global.Inst.evtGlobalInitialized -= onGlobalInitialized;
        Global.Inst.evtUpdateState -= OnUpdateState;

        Datatable.Inst.evtDatableLoad -= OnDatatableLoad;

        DownloadManager.Inst.checkDownloadFileDelegate -= OnCheckDownloadFile;

        return base.WillHideScene();
    }

    #endregion

    #region  datatable update event

    private void onGlobalInitialized() {
        Debug.Log(AL.Logger.Write("onGlobalInitialized"));
        var format = DatatableManager.GetUIText(UIText.GAMESETTING_VERSION);
        versionLabel.text = string.Format(format, LSUIHandler.GetAppVersionString());

        // The alert appears only for a user who already agreed and whose stored terms version is
        // older, for example stored 2 against GameSetting 3. On confirm, the new version is saved
        // before the download check, so the same terms are not asked again.
        if (LSUIHandler.Inst.provisionData.isAgree != 0 && GameSetting.Inst.ProvisionVersion > LSUIHandler.Inst.provisionData.provisionVersion) {
            SSAlertView.ShowConfirmAlertView(GameSetting.Inst.ProvisionMessageText, (alertView) => {
                LSUIHandler.Inst.provisionData.provisionVersion = GameSetting.Inst.ProvisionVersion;
                LSUIHandler.Inst.SaveData();
                DownloadCheck();
            });
        } else {
            DownloadCheck();
        }
    }

    void DownloadCheck() {
        // The completion callback shows the sprite animation and moves on. Invoke looks NextScene
        // up by its name, so renaming that method breaks this call without a compile error.
        DownloadManager.Inst.Check(() => {
                                       SpriteAnimationImageView.gameObject.SetActive(true);
                                       Invoke("NextScene", 0f);
                                   },
                                   false);
    }

    private void NextScene() {
        // The upper-cased country code is stored before any scene change.
        LSUIHandler.Inst.country.countryCode = STPluginManager.inst.GetCountryCode().ToUpper();

        // A user with no agreement yet goes to the terms screen. Otherwise, a loadable account
        // goes to Intro and anything else goes to StartMenu.
        if (LSUIHandler.Inst.provisionData.isAgree == 0) {
            SceneManager.Inst.LoadSceneAsync("Provision");
        } else if (LSHandler.Inst.LoadAccount()) {
            SceneManager.Inst.LoadSceneAsync("Intro");
        } else {
            SceneManager.Inst.LoadSceneAsync("StartMenu");
        }
    }

    void OnUpdateState(Global.LoadState state) {
        switch (state) {
            case Global.LoadState.DataTable:
            case Global.LoadState.CheckDownload:
                stateLabel.text = GetStateMessage(state);
                // Each new phase restarts the gauge at 0 of 100 before its progress events arrive.
                SetProcessGauge(0, 100);
                break;
        }
    }

    void OnDatatableLoad(int index, int max) {
        SetProcessGauge(index, max);
    }

    void OnCheckDownloadFile(int index, int max) {
        SetProcessGauge(index, max);
    }

    void SetProcessGauge(int index, int max) {
        processGaugeGameObject.SetActive(true);

        processGauge.maxValue = max;
        processGauge.currentValue = index;

        // Integer math truncates the percentage: index 3 of max 8 gives 300 / 8 = 37, shown as
        // "37%".
        processGaugeImageLabel.text = (index * 100 / max) + "%";
    }

    #endregion

    /// <summary>
    /// Button handler for the permission panel. It hides the panel and, after 0.1 seconds, requests
    /// only the permissions found denied, tagged with MULTIPLE_PERMISSION.
    /// </summary>
    public void OnPermissionInfoOK(UIButton button) {
        permissionInfo.gameObject.SetActive(false);

        if (deninedPermissions != null && deninedPermissions.Length > 0) {
            Debug.Log("OnPermissionInfoOK");
            LeanTween.delayedCall(0.1f, () => { permissionCheck.RequestPermissions(deninedPermissions, MULTIPLE_PERMISSION); });
        }
    }
}
