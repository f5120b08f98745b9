/*
 * Base behaviour for a scene. It holds data handed in from outside, runs the show and hide
 * transitions together with each active ChangeSceneAnimationSetter, and runs queued delayed
 * actions. Each SetShowScene, SetHideSceneBefore or SetHideSceneAfter call counts every animation
 * it starts on one shared UIKitSynchronizer, and each animation's completion calls DecreaseCount.
 * The call then registers a wait event that stores the caller's callback in a field, and Update
 * invokes that field once and clears it, so completion callbacks run from the frame loop. The
 * setter list must be assigned before SetSceneInit or any of these calls, because all of them
 * iterate it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SceneLogic : MonoBehaviour
{
    /// <summary>
    /// Timer wrapped around one action. The owning list polls it once per frame and drops it as
    /// soon as it returns true.
    /// </summary>
    private class DelayedAction
    {
        public float delayedTime;
        public Action action;
        private float _runTime;

        // ======================================================= //
        // constructor
        // ======================================================= //
        public DelayedAction(float _delayedTime, Action _action)
        {
            this.delayedTime = _delayedTime;
            this.action = _action;
            this._runTime = 0.0f;
        }

        // ======================================================= //
        // public method
        // ======================================================= //
        public bool Fire(float deltaTime)
        {
            // Time is added only on calls that do not fire, so the action runs on the first call
            // after the accumulated time has reached the delay. Example: a delay of 0.1 with 0.05
            // per frame goes 0, then 0.05, then 0.1, and fires on the third call. A delay of 0 or
            // less fires on the first call. A null action still returns true, so the entry is
            // removed.
            if (this._runTime >= this.delayedTime)
            {
                if (this.action != null)
                    this.action();

                return true;
            }
            else
            {
                this._runTime += deltaTime;
                return false;
            }
        }
    }

    protected object _sceneData;
    protected GameObject _guideObject;
    /// <summary>
    /// Exposed through usedTextures; subclasses add the textures they need reported as in use.
    /// </summary>
    protected List<Texture> usedTextureList = new List<Texture>();

    private UIKitSynchronizer _synchronizer = new UIKitSynchronizer();
    private List<ChangeSceneAnimationSetter> _changeSceneAnimationSetterList;
    private List<DelayedAction> _delayedActionList = new List<DelayedAction>();

    /// <summary>
    /// These are pending completion callbacks, set by synchronizer wait events and consumed by
    /// Update. The show callback is combined with +=, while the two hide callbacks replace any
    /// previous value.
    /// </summary>
    private Action _endOfShowAnimation;
    private Action _endedShowAnimation;
    private Action _endOfHideAnimationBeforeLoadNewScene;
    private Action _endOfHideAnimationAfterLodeNewScene;

    public object sceneData
    {
        get { return this._sceneData; }
    }

    public Texture[] usedTextures
    {
        // Returns a copy, so callers cannot change the list through it.
        get { return this.usedTextureList.ToArray(); }
    }

    public ChangeSceneAnimationSetter[] changeSceneAnimationSetterList
    {
        // Copies the array into a new list, and a null array throws here. This must be assigned
        // before SetSceneInit or any show or hide call, since each of them iterates the list.
        set { this._changeSceneAnimationSetterList = new List<ChangeSceneAnimationSetter>(value); }
    }



    /// <summary>
    /// Each pending callback is invoked and then cleared, so it runs once. The order is show, then
    /// hide-before, then hide-after, and then the delayed tasks.
    /// </summary>
    public virtual void Update()
    {
        if (this._endOfShowAnimation != null)
        {
            this._endOfShowAnimation();
            this._endOfShowAnimation = null;
        }

        if (this._endOfHideAnimationBeforeLoadNewScene != null)
        {
            this._endOfHideAnimationBeforeLoadNewScene();
            this._endOfHideAnimationBeforeLoadNewScene = null;
        }

        if (this._endOfHideAnimationAfterLodeNewScene != null)
        {
            this._endOfHideAnimationAfterLodeNewScene();
            this._endOfHideAnimationAfterLodeNewScene = null;
        }

        for (int i = 0; i < this._delayedActionList.Count; i++)
        {
            if (this._delayedActionList[i].Fire(Time.deltaTime))
            {
                // Stepping i back after RemoveAt stops the element that slid into slot i from
                // being skipped. Count is reread on each pass, so tasks pushed by a firing action
                // are polled in the same loop.
                this._delayedActionList.RemoveAt(i--);
            }
        }
    }

    public virtual void SetSceneData(object sceneData)
    {
        this._sceneData = sceneData;
    }

    public virtual void SetSceneInit(GameObject guideObject)
    {
        this._guideObject = guideObject;

        this.useGUILayout = false;

        this.SceneInit();

        // The time scale is reset after SceneInit, so any change a subclass SceneInit makes to it
        // is overwritten.
        Time.timeScale = 1f;
    }

    public void SetShowScene(Action endOfShowScene)
    {
        // Only setters that are active in the hierarchy are counted and animated.
        for (int i = 0; i < this._changeSceneAnimationSetterList.Count; i++)
        {
            if (this._changeSceneAnimationSetterList[i].gameObject.activeInHierarchy == false)
                continue;

            this._synchronizer.IncreaseCount();
            this._changeSceneAnimationSetterList[i].ShowAnimation(() =>
            {
                this._synchronizer.DecreaseCount();
            });
        }

        // The scene's own animation is counted too. The base ShowAnimation calls back at once, so
        // with no active setters the count is already back down before AddWaitEvent is registered.
        this._synchronizer.IncreaseCount();
        
        
        this.ShowAnimation(() =>
        {
            this._synchronizer.DecreaseCount();
        }, null);

        this._synchronizer.AddWaitEvent(() =>
        {
            // Combined with +=, so the caller's callback is added to anything still pending. The
            // ended event from a subclass is appended after it, so it runs second.
            this._endOfShowAnimation += endOfShowScene;

            if (this._endedShowAnimation != null)
                this._endOfShowAnimation += this._endedShowAnimation;
        });
    }

    public void SetHideSceneBefore(Action endOfHideSceneBefore)
    {
        for (int i = 0; i < this._changeSceneAnimationSetterList.Count; i++)
        {
            if (this._changeSceneAnimationSetterList[i].gameObject.activeInHierarchy == false)
                continue;

            this._synchronizer.IncreaseCount();
            this._changeSceneAnimationSetterList[i].HideAnimationBefore(() =>
            {
                this._synchronizer.DecreaseCount();
            });
        }

        this._synchronizer.IncreaseCount();
        this.HideAnimationBeforeLoadNewScene(() =>
        {
            this._synchronizer.DecreaseCount();
        });
        
        this._synchronizer.AddWaitEvent(() =>
        {
            // Assigned rather than combined, so if two hides complete before the next Update, only
            // the latest callback is kept.
            this._endOfHideAnimationBeforeLoadNewScene = endOfHideSceneBefore;
        });
    }

    public void SetHideSceneAfter(Action endOfHideSceneAfter)
    {
        for (int i = 0; i < this._changeSceneAnimationSetterList.Count; i++)
        {
            if (this._changeSceneAnimationSetterList[i].gameObject.activeInHierarchy == false)
                continue;

            this._synchronizer.IncreaseCount();
            this._changeSceneAnimationSetterList[i].HideAnimationAtfer(() =>
            {
                this._synchronizer.DecreaseCount();
            });
        }

        this._synchronizer.IncreaseCount();
        this.HideAnimationAfterLodeNewScene(() =>
        {
            this._synchronizer.DecreaseCount();
        });

        this._synchronizer.AddWaitEvent(() =>
        {
            this._endOfHideAnimationAfterLodeNewScene = endOfHideSceneAfter;
        });
    }

    public virtual bool IsAutoFinishLoadCall()
    {
        return true;
    }

    public virtual bool WillHideScene()
    {
        return true;
    }

    public virtual void WillDestroyScene()
    {
    }

    public virtual void DestroyScene()
    {
    }

    /// <summary>
    /// Sets the font for the current language type, then reloads every UILocalizationSetter
    /// returned by Resources.FindObjectsOfTypeAll, which includes inactive objects. Finally it
    /// refreshes the global labels.
    /// </summary>
    public virtual void ChangedLanguage()
    {
        FontManager.inst.SetFont(LSUIHandler.Inst.language.GetLanguageType());

        UILocalizationSetter[] setterList = Resources.FindObjectsOfTypeAll<UILocalizationSetter>();
        for (int i = 0; i < setterList.Length; i++)
            setterList[i].Reload();

        UIViewGlobalSetting.UpdateLabel();
    }

    /// <summary>
    /// Calls Init on every setter, whether active or not.
    /// </summary>
    protected virtual void SceneInit()
    {
        for (int i = 0; i < this._changeSceneAnimationSetterList.Count; i++)
            this._changeSceneAnimationSetterList[i].Init();
    }

    /// <summary>
    /// The base version completes at once. The second argument is stored only when it is non-null,
    /// and SetShowScene passes null, so _endedShowAnimation is set only when an override calls this
    /// base method with its own event.
    /// </summary>
    protected virtual void ShowAnimation(Action endOfShowAnimation, Action endedShowAnimationEvent)
    {
        endOfShowAnimation();
        
        if (endedShowAnimationEvent != null)
            this._endedShowAnimation = endedShowAnimationEvent;
    }

    /// <summary>
    /// The base hide steps also finish immediately. An override must invoke the given action when
    /// it is done, or the count added for this scene is never decreased.
    /// </summary>
    protected virtual void HideAnimationBeforeLoadNewScene(Action endOfHideAnimation)
    {
        endOfHideAnimation();
    }

    protected virtual void HideAnimationAfterLodeNewScene(Action endOfHideAnimation)
    {
        endOfHideAnimation();
    }

    /// <summary>
    /// Queues an action to run from Update after delayedTime seconds of scaled frame time. The list
    /// is polled only while this component's Update runs.
    /// </summary>
    protected void PushDelayedTask(float delayedTime, Action action)
    {
        this._delayedActionList.Add(new DelayedAction(delayedTime, action));
    }
}
