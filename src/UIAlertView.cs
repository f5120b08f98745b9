/*
 * Shows alert views stacked inside one shared manager object, which is loaded from resources on
 * first use and kept inactive while no alert is open. ShowAlert picks a prefab from the configured
 * set and the number of button titles, parents it under the manager and moves it forward in z. It
 * then fills the title and button labels, stretches the background for a tall title, routes every
 * button to TouchAlertButton and plays the show animation. A button tap or HideView plays the hide
 * animation. When that animation finishes, the shared counter drops, the touch delegate runs for a
 * tap, the alert is destroyed, and the manager is hidden once the counter reaches zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 경고창. Backing 레이어가 touch 가능하니까 주의할 것.
/// </summary>
public class UIAlertView : UIView
{
    /// <summary>
    /// Receives the alert and the index of the tapped button, which is read from the button's
    /// marker set in ShowAlert.
    /// </summary>
    public delegate void TouchButtonDelegateMethod(UIAlertView alertView, int index);

    private TouchButtonDelegateMethod touchButtonDelegate = null;
    public GameObject guideObject;
    public UIView backgroundView = null;
    public UILabel titleLabel = null;
    public List<UIButton> buttonList = null;

	/// <summary>
	/// The outer list is chosen by alertViewIndex, and each inner list holds prefabs ordered by
	/// button count, so entry n serves n+1 buttons. An index of -1, or one that is not below the
	/// outer list's count, makes ShowAlert load the default prefab instead.
	/// </summary>
	public static List<List<GameObject>> alertViewPrefabList = new List<List<GameObject>>();
	public static int alertViewIndex = -1;

	public static int showAlertViewCount
	{
		get
		{
			// Counts alerts that have been shown and have not finished hiding; it rises in
			// ShowAlert and falls only when a hide animation completes.
			return _alertViewZOrder;
		}
	}
	
	private static string	AlertManagerName		= "Prefab/AlertViewManager";
	private static string	DefaultAlertViewName	= "Prefab/DefaultAlertView";

	private static GameObject	_alertManager		= null;
    private static UIView		_alertManagerView	= null;
	private static int			_alertViewZOrder	= 0;
    /// <summary>
    /// True while a show or hide animation runs; TouchAlertButton ignores taps during that time, so
    /// a second tap cannot start another hide.
    /// </summary>
    private bool	_isAnimation = false;
	
	#region AlertView Function
	
	public override void RedrawObjectForKitMaker()
	{
		base.RedrawObjectForKitMaker();
		
		// The alert root neither takes touches nor draws a background of its own.
		isUserInteractive = false;
		backgroundColor = new Color(0, 0, 0, 0);
	}
    
    /// <summary>
    /// 얼럿 매니저가 생성되어 있지 않다면 새로 생성하고, 매니저를 반환.
    /// </summary>
    private static void CheckAlertManager()
    {
        // The manager is instantiated once and reused for later alerts; it starts inactive until
        // ShowAlert activates it.
        if (_alertManager == null)
        {
            _alertManager = (GameObject.Instantiate(Resources.Load(AlertManagerName)) as GameObject);
			_alertManagerView = _alertManager.GetComponentInChildren<UIView>();
			_alertManager.SetActive(false);
        }
    }
    /// <summary>
    /// 보여주기 애니메이션을 담당하는 함수. 이 함수를 오버로딩하면 애
    /// 니메이션을 고칠 수 있다. Show Alert 호출 시 자동으로 호출
    /// </summary>
    protected virtual void ShowAnimation(System.Action endOfAnimationDelegate)
    {	
        // Starts invisible at zero scale, grows to 1.2 while fading in over 0.25 s, then settles
        // back to 1 over 0.15 s; the callback fires only after the second step.
        _transformRef.localScale = new Vector3(0, 0, 1);
        alpha = 0;
        _isAnimation = true;
        ChangeAlphaAnimation(0.25f, 1f, AnimationCurveOption.EaseIn, null, null);
        ChangeScaleAnimation(0.25f, 1.2f, 1.2f, AnimationCurveOption.EaseIn, delegate()
        {
            ChangeScaleAnimation(0.15f, 1, 1, AnimationCurveOption.EaseOut,
                delegate ()
                {
                    _isAnimation = false;
    				if (endOfAnimationDelegate != null)
    					endOfAnimationDelegate();
                });
        });
    }
    /// <summary>
    /// 숨기기 애니메이션을 담당하는 함수. 이 함수를 오버로딩하면 애니메이션을 고칠 수 있다.
    /// Hide 호출 시 자동으로 호출
    /// </summary>
    protected virtual void HideAnimation(System.Action endOfAnimationDelegate)
    {
        // Pops to 1.2 over 0.15 s, then shrinks to 0.5 and fades out over 0.25 s; completion is
        // tied to the fade, not to the shrink.
        _isAnimation = true;
        ChangeScaleAnimation(0.15f, 1.2f, 1.2f, AnimationCurveOption.EaseIn, delegate()
        {
            ChangeScaleAnimation(0.25f, 0.5f, 0.5f, AnimationCurveOption.EaseOut);
            ChangeAlphaAnimation(0.25f, 0, AnimationCurveOption.EaseOut, delegate()
            {
                _isAnimation = false;
				if (endOfAnimationDelegate != null)
					endOfAnimationDelegate();
            });
        });
    }
    
	public static void MakeAlertManager()
	{
		CheckAlertManager();
	}
    /// <summary>
    /// Alert View를 만들어서 반환
    /// </summary>
    /// <returns>AlertView</returns>
    /// <param name="title">Title</param>
    /// <param name="buttonTitles">Button titles</param>
    public static UIAlertView ShowAlert(string title, string[] buttonTitles, TouchButtonDelegateMethod touchDelegate = null, int _marker = 0)
    {
        UIAlertView _alertView = null;
	
        CheckAlertManager();
        _alertManager.SetActive(true);

        _alertViewZOrder++;

		// The prefab is picked by button count. With three prefabs, two titles use index 1, five
		// titles are capped at index 2, and null titles use index 0.
		if (alertViewIndex >= 0 && alertViewPrefabList.Count > alertViewIndex)
		{
			int buttonnum = 0;
			if (buttonTitles == null)
			{
				buttonnum = 0;
			}
			else if (alertViewPrefabList[alertViewIndex].Count >= buttonTitles.Length)
			{
				buttonnum = buttonTitles.Length-1;
			}
			else
			{
				//index는 0부터 인데 길이는 1부터 이므로 -1 해준다.
				buttonnum = alertViewPrefabList[alertViewIndex].Count-1;
			}
			_alertView = GameObject.Instantiate(alertViewPrefabList[alertViewIndex][buttonnum]).GetComponent<UIAlertView>();
		}
		else
		{
			_alertView = (GameObject.Instantiate(Resources.Load(DefaultAlertViewName)) as GameObject).GetComponent<UIAlertView>();
		}
		
		_alertView.transform.parent = _alertManagerView.transform;
		// Each newer alert sits 0.5 closer in z, so the second open alert is at -1.0 and draws
		// over the first.
		_alertView.transform.localPosition = new Vector3(0, 0, -0.5f * _alertViewZOrder);
        _alertView.marker = _marker;
		_alertView.titleLabel.text = title;

        if (buttonTitles != null)
        {
            if (_alertView.buttonList != null)
            {
                // Only as many buttons as both the titles and the prefab provide get new titles;
                // the rest keep the prefab's text.
                int minCnt = Mathf.Min(buttonTitles.Length, _alertView.buttonList.Count);
                
				for (int buttonCnt = 0; buttonCnt < minCnt; buttonCnt++)
                {
					_alertView.buttonList[buttonCnt].SetTitle(UIControl.UIControlState.Normal, buttonTitles[buttonCnt]);
                }
            }
        }

		// Title에 담긴 내용이 Title Label의 크기보다 더 클 경우 알림창이 아래로 길쭉해질 수 있도록 맞춰준다.
		float titleHeight = _alertView.titleLabel.easyMesh.bounds.size.y;
		// For example, a 60-high label whose text measures 80 gives a gap of 20. The background
		// grows by 20, the label becomes 80 high, and the guide object moves left by half the
		// background width and down by 10.
		if (titleHeight > _alertView.titleLabel.height)
		{
			float gap = titleHeight - _alertView.titleLabel.height;
			_alertView.backgroundView.height = _alertView.backgroundView.height + gap;
			_alertView.titleLabel.height = titleHeight;
			_alertView.guideObject.transform.localPosition = new Vector3(-_alertView.backgroundView.width * 0.5f, -gap * 0.5f, 0);
		}

        // Each button's marker becomes its list index, and its TouchUpInside event calls
        // TouchAlertButton by name on this alert, so the string must match that method's name.
        for (int i = 0; i < _alertView.buttonList.Count; i++)
        {
            _alertView.buttonList[i].marker = i;
            UIControlAction touchAction = _alertView.buttonList[i].gameObject.AddComponent<UIControlAction>();
            touchAction.target = _alertView.gameObject;
            touchAction.methodName = "TouchAlertButton";
            touchAction.eventType = UIControl.UIControlEvent.TouchUpInside;
            _alertView.buttonList[i].AddControlAction(touchAction);
        }

        _alertView.touchButtonDelegate = touchDelegate; 
        _alertView.ShowAnimation(null);

        return _alertView;
    }
    #endregion AlertView Function
	
	#region AlertView

    /// <summary>
    /// 알림창 감추기
    /// </summary>
    public void HideView()
    {
        // An index of -1 closes the alert without calling the touch delegate.
        HideView(-1);
    }
    private void HideView(int index)
    {
        // All cleanup waits for the hide animation. The counter drops, the delegate runs for a
        // real button index, the object is destroyed, and the last alert to close deactivates the
        // manager.
        HideAnimation(delegate()
        {
            _alertViewZOrder--;
            if (touchButtonDelegate != null && index >= 0)
            {
                touchButtonDelegate(this, index);
            }
            Destroy(this.gameObject);

            if (_alertViewZOrder == 0)
            {
                _alertManager.SetActive(false);
            }
            
        }); 
    }
    void TouchAlertButton(UIButton button)
    {
        if (_isAnimation)
        {
            return;
        }

        HideView(button.marker);
    }

    #endregion UIAlertView
}
