/*
 * Runs the start-up logo sequence. SceneInit prepares the string table, line breaking and the top
 * and bottom bars. It then builds one hidden CIObject for each logo entry whose image exists, and
 * LoadNext shows those logos one at a time. Each LoadNext call hides the previous logo, shows the
 * next one and schedules GoToNext after LogoDealy seconds. When the list runs out, GooglePlayIntro
 * may play a market-specific movie and then loads the ResourceMaker scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CILogic : LSSceneLogic
{
    /// <summary>
    /// Seconds each logo stays on screen before the timer moves on to the next one.
    /// </summary>
    private static float LogoDealy = 2.0f;

    [SerializeField]
    private GameObject _ciObjectPrefab;

    [SerializeField]
    public UIImageView freezeLogo;

    [SerializeField]
    public UIImageView jallezaLogo;
    
    /// <summary>
    /// Index of the next logo to show, so the logo on screen sits at this index minus one.
    /// </summary>
    private int _currentCIObjectIndex;

    [SerializeField]
    private List<CIObject>_ciObjectList = new List<CIObject>();

    protected override void SceneInit()
    {
        base.SceneInit();

        // The table is loaded only when it is not loaded yet, but Init runs on every scene start.
        if (NormalSingleton<BuiltInStringTable>.Instance.isLoaded == false)
            NormalSingleton<BuiltInStringTable>.Instance.Load();
        NormalSingleton<BuiltInStringTable>.Instance.Init(null);
        int lineBreakMode = LSUIHandler.Inst.language.GetLineBreakMode();
        // A negative mode from the language settings means no forced mode, so the global override
        // is cleared instead.
        if (lineBreakMode >= 0)
            UIViewGlobalSetting.SetForceLineBreakMode((UILineBreakMode)lineBreakMode);
        else
            UIViewGlobalSetting.ResetForceLineBreakMode();
        SceneManager.Inst.SetRootScene();
        ALRemoteNotificationManager.ClearAllNotification();
        TopBar.Inst.HideAnimation(false, 0.3f);
        BottomBar.Inst.HideAnimation(false, 0.3f);

        for (int i = 0; i < LSUIHandler.Inst.ciData.ciDatas.Count; i++)
        {
            LSUIHandler.CIData.Data data = LSUIHandler.Inst.ciData.ciDatas[i];

            // Entries whose image ID does not exist are skipped, so _ciObjectList can be shorter
            // than ciDatas and their indices need not match.
            if (ResourceManager.Inst.IsExistByID(data.idImage) == true)
            {
                var ciObject = Instantiate(_ciObjectPrefab).GetComponent<CIObject>();
                ciObject.transform.parent = _guideObject.transform;
                ciObject.transform.localPosition = Vector3.zero;
                ciObject.SetCIData(data);

                _ciObjectList.Add(ciObject);
            }
        }

        // Every logo starts hidden, and the LoadNext call below reveals the first.
        for (int i = 0; i < _ciObjectList.Count; i++)
            _ciObjectList[i].Hide();

        LoadNext();
    }

    void TapeedHitView (UITapGestureRecognizer tapGestureRecognizer)        // 이미지 클릭시 다음 이미지 로딩 ( 샤이닝아크에서는 사용하지 않음 )
    {
        LoadNext();
    }

    void GoToNext()
    {
        LoadNext();
    }

    void LoadNext()
    {
        // Cancelling first stops a pending timer from advancing a second time right after a manual
        // advance. Invoke and CancelInvoke find GoToNext by its name string, so renaming that
        // method silently breaks the timer.
        CancelInvoke("GoToNext");

        // Example with two logos: the first call shows 0 (index becomes 1), the timed call shows 1
        // and hides 0 (index 2), and the next finds 2 >= 2, hides 1 and starts the intro. With no
        // logos, the first call goes straight to the intro.
        if (_ciObjectList.Count <= _currentCIObjectIndex)
        {
            if (_currentCIObjectIndex > 0)
                _ciObjectList[_currentCIObjectIndex - 1].Hide();
            GooglePlayIntro();
        }
        else
        {
            if (_currentCIObjectIndex > 0)
                _ciObjectList[_currentCIObjectIndex - 1].Hide();
            _ciObjectList[_currentCIObjectIndex++].Show();
            Invoke("GoToNext", CILogic.LogoDealy);
        }
    }

    void ShowFreezeLogo()
    {
        freezeLogo.gameObject.SetActive(true);

        Invoke("LoadResourceMaker", 1.5f);
    }

    void ShowMelvifenLogo()
    {
        jallezaLogo.gameObject.SetActive(true);

        Invoke("LoadResourceMaker", 1.5f);
    }

    /// <summary>
    /// Both logo images are turned off before the asynchronous load of ResourceMaker starts.
    /// </summary>
    void LoadResourceMaker()
    {
        freezeLogo.gameObject.SetActive(false);
        jallezaLogo.gameObject.SetActive(false);

        SceneManager.Inst.LoadSceneAsync("ResourceMaker");
    }

    // 이 파일이 존재 여부 확인하는 메서드
    bool IsExistTexture(string path)
    {

        // The two parts are joined by plain concatenation with no separator added.
        string defaultPath = AL.PersistentStore.ObjDir + path;
        return (System.IO.File.Exists(defaultPath));

    }

    public void GooglePlayIntro()
    {
        if (LSHandler.Market == MarketType.OneStore)
        {
            Handheld.PlayFullScreenMovie("ONE_game_intro.mp4", Color.black, FullScreenMovieControlMode.Hidden);
        }
        else if (LSHandler.Market == MarketType.PlayStore)
        {
            Handheld.PlayFullScreenMovie("(Google)Splash_Screen_vertical.mp4", Color.black, FullScreenMovieControlMode.Hidden);
        }
        else if (LSHandler.Market == MarketType.Amazon)
        {

        }
        else if (LSHandler.Market == MarketType.PlayStore_Freeze)
        {
            Handheld.PlayFullScreenMovie("(Google)Splash_Screen_vertical.mp4", Color.black, FullScreenMovieControlMode.Hidden);
        }
        else if (LSHandler.Market == MarketType.MELVIFEN)
        {
            Handheld.PlayFullScreenMovie("(Google)Splash_Screen_vertical.mp4", Color.black, FullScreenMovieControlMode.Hidden);
        }

        // This scene load runs for every market type, including the branch that plays no movie and
        // any market not listed above.
        SceneManager.Inst.LoadSceneAsync("ResourceMaker");
    }

}
