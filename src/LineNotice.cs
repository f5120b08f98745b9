/*
 * Runs a one-line ticker that shows one server notice at a time. Show picks or takes a text and
 * slides it in from x = 640 to 0. After a pause the text scrolls left by its own width, and then
 * Show is called again, so once started the cycle loops on its own. MakeNextTitle rotates through
 * the notices that are active at server time, using _currentTextIndex to resume after the last one
 * shown. A server message update resets the index and restarts the cycle.
 */
using UnityEngine;
using System;

public class LineNotice : MonoBehaviour
{
    [SerializeField]
    private UILabel lineTextLabel = null;

    private string _currentText = null;

    private int _currentTextIndex = 0;
    
    /// <summary>
    /// Seconds per pixel of label width, so an 800-pixel label scrolls for 8 s.
    /// </summary>
    private float _speedPerPixel = 0.01f;
    private float _scrollAnimationStartDelay = 2.0f;
    private float _animationTermTime = 2.0f;

    
    void Awake() 
    {
        // The subscription is added in Awake and removed in OnDestroy, so the shared event stops
        // calling this component once it is destroyed.
        LSHandler.Inst.serverMessageInfos.OnUpdated    += OnUpdatedLineNotice;
    }

    void OnDestroy() 
    {
        LSHandler.Inst.serverMessageInfos.OnUpdated    -= OnUpdatedLineNotice;
    }

    /// <summary>
    /// 필요한 시점에 호출해서 Show 해주어야 한다.
    /// </summary>
    public void Show(string text = null)
    {
        if(text == null)
        {
            _currentText = MakeNextTitle();
        }
        else
        {
            _currentText = text;
        }

        // Caps the text at 250 characters, so a 300-character notice shows only its first 250.
        if(_currentText.Length > 250)
        {
            _currentText = _currentText.Substring(0, 250);
        }

        // Invoke with zero delay defers EnterAnimation instead of running it inside Show.
        Invoke("EnterAnimation", 0.0f);
    }

    private string MakeNextTitle()
    {
        var notices = LSHandler.Inst.serverMessageInfo.notices;

        if(notices == null)
        {
            return string.Empty;
        }

        if(notices.Count == 0)
        {
            return string.Empty;
        }

        var serverTime = LSHandler.Inst.serverTime;


        // If the list has shrunk past the saved index, the search starts again from 0.
        if(_currentTextIndex >= notices.Count)
        {
            _currentTextIndex = 0; 
        }

        // Searches from the saved index to the end, then from the start up to it, so each active
        // notice gets a turn. With the index at 1, notice 1 is returned if active and the index
        // becomes 2.
        for(int i = _currentTextIndex; i < notices.Count; ++i)
        {
            var notice = notices[i];

            if(notice.start <= serverTime && serverTime < notice.finish)
            {
                _currentTextIndex = i + 1;
                return notice.sContent;
            }
        }

        for(int i = 0; i < _currentTextIndex; ++i)
        {
            var notice = notices[i];
            
            if(notice.start <= serverTime && serverTime < notice.finish)
            {
                _currentTextIndex = i + 1;
                return notice.sContent;
            }
        }

        // When no notice is active, the cycle still runs, showing an empty label.
        return string.Empty;
    }

    private void EnterAnimation()
    {
        lineTextLabel.text = string.Empty;
        lineTextLabel.text = _currentText;

        // Stops any running slide or scroll so a restart does not fight an unfinished animation.
        lineTextLabel.StopAllAnimation(true);

        lineTextLabel.transform.localPosition = 
            new Vector3(640.0f, lineTextLabel.transform.localPosition.y, lineTextLabel.transform.localPosition.z);
        
        lineTextLabel.ChangePositionAnimation
            (
                0.5f,
                0.0f,
                lineTextLabel.transform.localPosition.y,
                UIView.AnimationCurveOption.EaseOut
            );

        // Scrolling starts after the 0.5 s slide-in plus the 2 s delay, 2.5 s in all.
        lineTextLabel.PerformEvent(()=>
        {
            ScrollAnimation();
        },
            0.5f + _scrollAnimationStartDelay);

    }
    
    private void ScrollAnimation()
    {
        lineTextLabel.ChangePositionAnimation
        (
            (lineTextLabel.fitSize.x) * _speedPerPixel,
            -(lineTextLabel.fitSize.x),
            lineTextLabel.transform.localPosition.y,
            UIView.AnimationCurveOption.Linear
        );
        
        // The next Show comes after the scroll time plus the 2 s gap: 8 s + 2 s = 10 s for an
        // 800-pixel label.
        lineTextLabel.PerformEvent(()=>
        {
            Show();
        },
            (lineTextLabel.fitSize.x) * _speedPerPixel + _animationTermTime);
    }

    private void OnUpdatedLineNotice(int id, LSHandler.ServerMessageInfo serverMessageInfo)
    {
        // Resets the index so the new list starts from its first active notice.
        _currentTextIndex = 0;
        Show();
    }
}
