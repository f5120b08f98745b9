/*
 * Keeps a single SceneManager that moves between scenes, keeps a back stack of visited scene
 * names, and frees textures the new scene does not use. LoadSceneAsync and BackSceneAsync check
 * availability and ask the current scene whether it will hide. LoadScene then disables touch,
 * starts the first hide animation and loads the next scene additively. The new scene reports
 * through FinishLoadLevel and FinishLoadScene, and ReadyForGotoNextScene waits until both the hide
 * and the load are done before running the second hide. FinishChangeSceneEffect then shows the new
 * scene, destroys the old one, swaps the fields and releases resources.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class SceneManager : MonoBehaviour
{
    /// <summary>
    /// Back stack entry. Hidden entries are pushed by LoadSceneAsync_SingleFake and do not count as
    /// a step when popped.
    /// </summary>
    private class SceneData
    {
        public enum SceneType
        {
            None,
            Hidden
        }

        public SceneType type = SceneType.None;
        public string name = string.Empty;
        public object sceneData = null;

        public SceneData(string _name)
        {
            this.name = _name;
        }

        public SceneData(string _name, SceneType _type)
        {
            this.name = _name;
            this.type = _type;
        }
    }

    public enum LoadDirection
    { 
        Back,
        Next
    }

    public enum SceneType
    {
        ReplaceServants
    }

    // delegate type
    public delegate void BackButtonDelegateMethod();

    // static variable
    private static SceneManager _inst = null;

    // private variable
    private List<SceneData> sceneDataList = new List<SceneData>();
    /// <summary>
    /// Awake and RemoveBackButtonDelegate set this to an empty delegate, so Escape handling calls
    /// it without a null check.
    /// </summary>
    private BackButtonDelegateMethod _backButtonDelegate;

    private bool _isAndroidBackButtonActive = true;

    private List<Texture> alwaysUsedTextureList = new List<Texture>();
    private List<Texture> usedTextureList = new List<Texture>();

    // public variable
    public Action onSceneChange = null;

    private Camera mainCamera = null;
    private GameObject mainEventSystemGameObject = null;
    private LoadingView loadingView = null;

    private object _nextSceneData;
    private string _beforeSceneName = string.Empty;
    private string _currentSceneName = string.Empty;
    private string _nextSceneName = string.Empty;
    private Scene _currentScene;
    private Scene _nextScene;

    private LoadDirection _beforeLoadDirection;
    private LoadDirection _nextLoadDirection;
    private int reservedBackSceneIndex;  

    /// <summary>
    /// _isFirstScene marks a scene that loaded without a preceding LoadScene. The two _isEndOf
    /// flags are the two conditions ReadyForGotoNextScene waits for, and LoadScene resets both of
    /// them.
    /// </summary>
    private bool _isFirstScene = false;
    private bool _isLoadingScene = false;
    private bool _isEndOfHideAnimationBeforeLoadNewScene = false;
    private bool _isEndOfMakeNewScene = false;

    private UIAlertView _exitPopup = null;

    // gameObject Event
    //--------------------------------------------------------------------------/

    public static void MakeSceneManager()
    {
        // Creating the GameObject with the component runs Awake, which sets _inst, so a second
        // call does nothing.
        if (SceneManager.Inst == null)
        {
            GameObject gameObject = new GameObject("SceneManager", typeof(SceneManager));
            SSEventChecker.inst.CheckAppLaunch();
        }
    }

    void Awake()
    {
        this.useGUILayout = false;

        // Only the first instance sets the static and the screen settings; later instances leave
        // _inst unchanged.
        if (_inst == null)
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            Screen.fullScreen = false;
            _inst = this;
            RemoveBackButtonDelegate();
        }
    }

    void Update()
    {
        // Unity also reports the Android back key as Escape. The key is ignored while the loading
        // view is up or the back button is disabled. Outside a tutorial it closes the top popup,
        // or calls the back delegate when no popup is open. During a tutorial the first press
        // opens an exit confirmation and later presses hide it.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (this.loadingView != null && this.loadingView.gameObject.activeSelf == true)
                return;
            
            if (this._isAndroidBackButtonActive == false)
                return;

            if (TutorialManager.isProgress == false)
            {
                if (PopupViewController.IsEmpty() == true)
                {
                    _backButtonDelegate();
                }
                else
                {
                    PopupViewController.CloseLastPopup();
                }
            }
            else
            {
                if (this._exitPopup == null)
                {
                    this._exitPopup = SSAlertView.ShowConfirmCancelAlertView(UIText.HOME_BACK_BUTTON_POPUP_MESSAGE, (UIAlertView alertView) =>
                    {
                        foreach (System.Diagnostics.ProcessThread thread in System.Diagnostics.Process.GetCurrentProcess().Threads)
                            thread.Dispose();
                        System.Diagnostics.Process.GetCurrentProcess().Kill();

                        Application.Quit();
                    }, null);
                }
                else
                {
                    if (this._exitPopup != null)
                        this._exitPopup.HideView();
                }
            }
        }        
    }

    // public method
    //--------------------------------------------------------------------------/

    public static SceneManager Inst
    {
        get { return _inst; }
    }

    public Scene currentScene
    {
        get { return this._currentScene; }
    }

    public LoadDirection beforeLoadDirection
    {
        get { return this._beforeLoadDirection; }
    }

    public LoadDirection nextLoadDirection
    {
        get { return this._nextLoadDirection; }
    }

    public string beforeSceneName
    {
        get { return this._beforeSceneName; }
    }

    public string currentSceneName
    {
        get { return this._currentSceneName; }
    }

    public string nextSceneName
    {
        get { return this._nextSceneName; }
    }

    public void AddAlwaysTexture(Texture texture)
    {
        // Duplicates are ignored, and every ReleaseResource call keeps these textures.
        if (!this.alwaysUsedTextureList.Contains(texture))
            this.alwaysUsedTextureList.Add(texture);
    }

    private void RemoveAlwaysTexture(Texture texture)
    {
        if (this.alwaysUsedTextureList.Contains(texture))
            this.alwaysUsedTextureList.Remove(texture);
    }

    public void SetActiveAndroidBackButton(bool isActive)
    {
        this._isAndroidBackButtonActive = isActive;
    }

    public void SetBackButtonDelegate(BackButtonDelegateMethod backButtonDelegate)
    {
        this._backButtonDelegate = backButtonDelegate;
    }

    public void SetDefaultBackbuttonDelegate()
    {
        this._backButtonDelegate = DefaultBackButtonDelegate;
    }

    public void RemoveBackButtonDelegate()
    {
        this._backButtonDelegate = delegate() { };
    }

	/// <summary>
	/// Touch is disabled at once, but the view appears only after delayTime through Invoke, so a
	/// HideLoadingView within that time cancels it and nothing is shown. A negative delay shows the
	/// view immediately, while zero still goes through Invoke.
	/// </summary>
	public void ShowLoadingView(float delayTime = 0.3f)
	{        
        if (this.loadingView != null && this.loadingView.gameObject.activeSelf == true)
            return;

        this.SetTouchActive(false);

        if (delayTime < 0.0f)
        {
            this.ShowLoadingViewInvoke();
        }
        else
        {
            this.Invoke("ShowLoadingViewInvoke", delayTime);
        }
	}

	public void HideLoadingView() 
	{ 
		this.SetTouchActive(true);

		CancelInvoke("ShowLoadingViewInvoke");

        if (this.loadingView != null)
        {
            this.loadingView.gameObject.SetActive(false);
            this.loadingView.transform.localPosition.Set (0.0f, 0.0f, 0.0f);
        }
	}

    public void SetLoadViewVisible(bool isVisible)
    {
        this.MakeLoadView();

        this.loadingView.isVisible = isVisible;
    }

    public void ReleaseResource()
    {
        this.ReleaseResource (this._currentScene);
    }

    // private method
    //--------------------------------------------------------------------------/

    private void SetTouchActive(bool active)
    {
        // The camera and the event system are looked up by name on first use and then cached. An
        // eventMask of -1 lets every layer receive events, and 0 lets none.
        if (this.mainCamera == null)
        {
            this.mainCamera = GameObject.Find("UIMainCamera").GetComponent<Camera>();
        }

        if (active == true)
        {
            this.mainCamera.eventMask = -1;
        }
        else
        {
            this.mainCamera.eventMask = 0;
        }

        if (this.mainEventSystemGameObject == null)
        {
            this.mainEventSystemGameObject = GameObject.Find("MainEventSystem") as GameObject;
        }

        this.mainEventSystemGameObject.SetActive(active);
    }

	/// <summary>
	/// Instantiated once from prefab/LoadingView. Assigning transform.parent keeps the world
	/// position, so the prefab's local position is saved and restored under the skin camera.
	/// </summary>
	private void MakeLoadView()
    {
        if (this.loadingView == null)
        {
            object gameObject = Instantiate(Resources.Load("prefab/LoadingView")) as GameObject;
           
            this.loadingView = (gameObject as GameObject).GetComponent<LoadingView>();
            Vector3 position = this.loadingView.transform.localPosition;
            this.loadingView.transform.parent = UICamera.skinCamera.transform;
            this.loadingView.transform.localPosition = position;
        }
    }

	private void ShowLoadingViewInvoke()
	{
        this.MakeLoadView();

        if (this.loadingView != null)
        {
            this.loadingView.gameObject.SetActive(true);
        }
	}

    /// <summary>
    /// Releases resources for the current scene, then loads sceneName in single mode, which
    /// replaces every loaded scene. The back stack and the name fields are left as they are.
    /// </summary>
    public void Restart(string sceneName = "CI")
    {
		this.ReleaseResource();
		
        UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName, LoadSceneMode.Single);        
    }

    /// <summary>
    /// Passing checkFlag as false skips the availability test. The last popped entry is the
    /// destination, and its stored sceneData is handed to the new scene in FinishLoadLevel.
    /// </summary>
    public void BackSceneAsync(int backIndex = 1, bool checkFlag = true)
    {
        if (this.IsAvailableBackScene() == false && checkFlag == true)
            return;

        SceneData[] datas = this.PopSceneData(backIndex);
        if (datas.Length <= 0)
            return;

        string sceneName = datas[datas.Length - 1].name;
        
        this._nextSceneData = datas[datas.Length - 1].sceneData;
        this._nextSceneName = sceneName;
        this._nextLoadDirection = LoadDirection.Back;

        // If the current scene refuses to hide, the popped entries are reversed back into stack
        // order and re-added. Example: from stack [A,B,C], the pop returns [C,B], which reverses
        // to [B,C]; appended to [A], this restores [A,B,C].
        if (this._currentScene.WillHide(true) == false)
        {
            Array.Reverse(datas);
            this.PushSceneData(datas);
            return;
        }

        this._isLoadingScene = true;
        LoadScene(sceneName);
    }

    public void LoadSceneAsync(string sceneName)
    {
        if (this.IsAvailableLoadScene(sceneName) == false)
            return;

        this._nextSceneData = null;
        this._nextSceneName = sceneName;
        this._nextLoadDirection = LoadDirection.Next;

        // The current scene is pushed only after it agrees to hide. FinishChangeSceneEffect later
        // fills in that entry's sceneData.
        if (this._currentScene.WillHide(false) == false)
            return;

        this._isLoadingScene = true;
        this.PushSceneData(new SceneData(this._currentSceneName));
        LoadScene(sceneName);
    }

    /// <summary>
    /// The _Fake variants only move bookkeeping: they update the stack and the current name without
    /// loading, animating or touching _currentScene.
    /// </summary>
    public void BackSceneAsync_Fake(int backIndex = 1, bool checkFlag = true)
    {
        if (this.IsAvailableBackScene() == false && checkFlag == true)
            return;

        SceneData[] datas = this.PopSceneData(backIndex);
        if (datas.Length <= 0)
            return;

        this._currentSceneName = datas[datas.Length - 1].name;
    }

    public void LoadSceneAsync_Fake(string sceneName)
    {
        if (this.IsAvailableLoadScene(sceneName) == false)
            return;

        this.PushSceneData(new SceneData(this._currentSceneName));
        this._currentSceneName = sceneName;
    }

    public void LoadSceneAsync_Single(string sceneName)
    {
        if (this.IsAvailableLoadScene(sceneName) == false)
            return;

        int count = 0;

        // Walks the stack from the top, counting non-Hidden entries. If sceneName is found, it
        // goes back that many steps instead of pushing a new entry. Example: with stack [A,B,C]
        // and target B, it counts C and then B, so BackSceneAsync(2) pops C and B and lands on B.
        for (int i = this.sceneDataList.Count - 1; i >= 0; i--)
        {
            if (this.sceneDataList[i].type != SceneData.SceneType.Hidden)
                count++;

            if (sceneName == this.sceneDataList[i].name)
            {
                // A Hidden target was not counted above, and PopSceneData would not stop on it. It
                // is therefore given one step and turned into a normal entry, so the pop ends
                // there.
                if (this.sceneDataList[i].type == SceneData.SceneType.Hidden)
                {
                    count++;
                    this.sceneDataList[i].type = SceneData.SceneType.None;
                }
                
                this.BackSceneAsync(count, true);
                return;
            }
        }

        this.LoadSceneAsync(sceneName);
    }

    public void LoadSceneAsync_SingleFake(string sceneName)
    {
        if (this.IsAvailableLoadScene(sceneName) == false)
            return;

        foreach(SceneData data in this.sceneDataList)
        {
            if (data.name == sceneName)
                return;
        }

        // Adds a Hidden entry for a scene not already on the stack, without leaving the current
        // scene. A later BackSceneAsync pops it without counting it as a step.
        this.PushSceneData(new SceneData(sceneName, SceneData.SceneType.Hidden));
    }

    public void LoadSceneAsync_Wait(string sceneName)
    {
        if (this._currentSceneName == sceneName)
            return;

        // Started by name so that the StopCoroutine with the same name in LoadScene can cancel
        // this wait if another load begins first.
        this.StartCoroutine("ReadyForAvailableLoadScene", sceneName);
    }

    public void SetRootScene()
    {
        if (this.sceneDataList.Count <= 0)
            return;

        // An empty stack makes IsAvailableBackScene return false, so back navigation stops here.
        this.sceneDataList.Clear();
    }

    /// <summary>
    /// Going back also needs a non-empty stack and no open popup. Both checks refuse while a load
    /// is in progress or while any alert view is shown.
    /// </summary>
    private bool IsAvailableBackScene()
    {
        if (this._isLoadingScene == true)
            return false;

        if (this.sceneDataList.Count <= 0)
            return false;

        if (UIAlertView.showAlertViewCount != 0)
            return false;

        if (PopupManager.IsShowPopup() == true)
            return false;

        return true;
    }

    private bool IsAvailableLoadScene(string sceneName)
    {
        if (this._currentSceneName == sceneName)
            return false;

        if (this._isLoadingScene == true)
            return false;

        if (UIAlertView.showAlertViewCount != 0)
            return false;

        return true;
    }

    private void PushSceneData(SceneData sceneData)
    {
        this.sceneDataList.Add(sceneData);
    }

    private void PushSceneData(SceneData[] sceneDatas)
    {
        this.sceneDataList.AddRange(sceneDatas);
    }

    /// <summary>
    /// Pops count entries from the top, newest first, and Hidden entries are popped without using
    /// up the count. Example: from [A,B,H] with count 1, it pops H and then B, returning [H,B]. It
    /// stops early when the stack runs out, so the result can be shorter than count or empty.
    /// </summary>
    private SceneData[] PopSceneData(int count)
    {
        List<SceneData> returnSceneDataList = new List<SceneData>();

        for (int i = 0; i < count; i++)
        {
            if (this.sceneDataList.Count <= 0)
                break;

            SceneData data = this.sceneDataList[this.sceneDataList.Count - 1];
            returnSceneDataList.Add(data);
            this.sceneDataList.RemoveAt(this.sceneDataList.Count - 1);

            if (data.type == SceneData.SceneType.Hidden)
                i--;
        }

        return returnSceneDataList.ToArray();
    }

    private void LoadScene(string sceneName)
    {
        // Cancels any pending LoadSceneAsync_Wait. Both completion flags are reset before the hide
        // animation starts, because its callback may set one straight away.
        this.StopCoroutine("ReadyForAvailableLoadScene");

        this.SetTouchActive(false);

        this._isEndOfHideAnimationBeforeLoadNewScene = false;
        this._isEndOfMakeNewScene = false;

        VoiceManager.Inst.StopAllVoice();

        TopBar.Inst.CloseDoorAnimation();

        BottomBar.Inst.HidePopups();

        if (this.onSceneChange != null)
            this.onSceneChange();

        this._currentScene.HideAnimationBeforeLoadNewScene(this.FinishHideAnimationBeforeLoadNewScene);

        // The back delegate is emptied, so Escape does nothing until a scene sets a new one.
        this.RemoveBackButtonDelegate();

        this.LoadLevel();
    }

    private void LoadLevel()
    {
        // Moves the outgoing scene 500 units back on z before the next scene loads additively
        // alongside it.
        this._currentScene.transform.localPosition = new Vector3(this._currentScene.transform.localPosition.x, this._currentScene.transform.localPosition.y, this._currentScene.transform.localPosition.z - 500);
      
        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(this._nextSceneName, LoadSceneMode.Additive);
    }

    public void FinishLoadLevel(Scene scene)
    {
        // Hands the stored sceneData to the newly loaded scene and records the direction and the
        // previous name. An empty _nextSceneName means no load was started here, so this is the
        // first scene: it becomes current at once and takes the active Unity scene's name.
        // Otherwise the scene waits in _nextScene until FinishChangeSceneEffect.
        scene.sceneData = this._nextSceneData;
        this._nextSceneData = null;

        this._beforeLoadDirection = this._nextLoadDirection;
        this._beforeSceneName = this._currentSceneName;

        if (this._nextSceneName == string.Empty)
        {
            this._isFirstScene = true;
            this._currentScene = scene as Scene;
            this._currentSceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        }
        else
        {
            this._nextScene = scene as Scene;
        }
    }

    public void FinishLoadScene()
    {
        // The first scene only plays its show animation. Any other scene marks the load as done,
        // starts waiting for the hide animation as well, and plays the back or next sound.
        if (this._isFirstScene == true)
        {
            this._isFirstScene = false;
            
            this._currentScene.ShowAnimation(delegate()
            {
            });
        }
        else 
        {
            if (this._currentScene != null)
            {
                this._isEndOfMakeNewScene = true;
                this.StartCoroutine(this.ReadyForGotoNextScene());

                switch (this._nextLoadDirection)
                {
                    case LoadDirection.Back:
                        SoundManager.Inst.PlayEffect(SoundEffect.SCENE_BACK, false, true);
                        break;

                    case LoadDirection.Next:

                        SoundManager.Inst.PlayEffect(SoundEffect.SCENE_NEXT, false, true);
                        break;
                }
            }
        }
    }

    private void FinishHideAnimationBeforeLoadNewScene()
    {
        this._isEndOfHideAnimationBeforeLoadNewScene = true;
    }

    private void FinishChangeSceneEffect()
    {
        // Runs after the new scene's show animation ends. On a forward move, the top stack entry
        // is the one pushed for the outgoing scene in LoadSceneAsync, so its sceneData is saved
        // there for a later back. Only then is the old scene destroyed, the fields swapped,
        // loading unblocked, resources released and touch restored.
        this._nextScene.ShowAnimation(delegate()
        {
            _currentScene.WillDeastory();

            if (this.sceneDataList.Count() > 0 &&
                this._nextLoadDirection == LoadDirection.Next)
            {
                this.sceneDataList[this.sceneDataList.Count() - 1].sceneData = this._currentScene.sceneData;
            }

            this._currentScene.Destroy();

            this._currentScene = this._nextScene;
            this._currentSceneName = this._nextSceneName;
            this._nextScene = null;

            this._isLoadingScene = false;            

            this.ReleaseResource (this._currentScene);

            this.SetTouchActive(true);
        });
    }

    private IEnumerator ReadyForGotoNextScene()
    {
        // Polls once per frame until both the first hide animation and the new scene's load have
        // finished, in either order.
        while (this._isEndOfHideAnimationBeforeLoadNewScene == false || this._isEndOfMakeNewScene == false)
        {
            yield return 0;
        }

        TopBar.Inst.OpenDoorAnimation(this._nextSceneName);
        this._currentScene.HideAnimationAfterLodeNewScene(this.FinishChangeSceneEffect);
    }

    private IEnumerator ReadyForAvailableLoadScene(string sceneName)
    {
        while (this.IsAvailableLoadScene(sceneName) == false)
        {
            yield return 0;
        }

        this.LoadSceneAsync(sceneName);
    }

    // default method
    //--------------------------------------------------------------------------/

    private void DefaultBackButtonDelegate()
    {
        this.BackSceneAsync();
    }

    private void ReleaseResource (Scene currentScene)
    {
        // Builds a keep list from several sources: the always-used textures, the scene's own list,
        // active image views when the scene's exact type is Scene (subclasses do not match), and
        // textures of active SimpleLwfObject children. It then unloads unused assets, passes the
        // keep list to ResourceManager and forces a garbage collection.
        this.usedTextureList.Clear ();
        this.usedTextureList.AddRange(this.alwaysUsedTextureList);
        this.usedTextureList.AddRange (currentScene.usedTextures);

        Type type = currentScene.GetType ();
        if (type == typeof(Scene))
        {
            UIImageView[] imageList = currentScene.mainView.GetComponentsInChildren<UIImageView>(false);
            foreach(UIImageView image in imageList)
            {
                if (image.image != null)
                {
                    this.usedTextureList.Add(image.image);
                } // end if
            } // end foreach
        }
        else if (type == typeof(Scene5))
        {
        } // end if

        SimpleLwfObject[] lwfObjectList = currentScene.GetComponentsInChildren <SimpleLwfObject>(false);
        foreach(SimpleLwfObject lwfObject in lwfObjectList)
        {
            this.usedTextureList.AddRange(lwfObject.usedTextureList);
        }   // end foreach
		SoundManager.Inst.ReleaseEffect();
		
        Resources.UnloadUnusedAssets();
        ResourceManager.Inst.UnloadUnusedTexture (this.usedTextureList);

        System.GC.Collect();
    }
}
