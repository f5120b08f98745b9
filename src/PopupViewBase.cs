/*
 * Handles closing a popup view. The popup registers with PopupViewController while enabled, so it
 * can be closed as the topmost popup. CallClose first sends willCloseMethodName to the target,
 * which may veto the close by calling CancelClose. It then sends methodName with methodParam and
 * marks the popup as closing until it is enabled again.
 */
using UnityEngine;

public class PopupViewBase : MonoBehaviour 
{
    [SerializeField]
    private GameObject target;

    [SerializeField]
    private string methodName;

    [SerializeField]
    private UIView methodParam = null;

    [SerializeField]
    private string willCloseMethodName;

    private UIView thisView = null;
    private bool isClosing = false;
    private bool isCancelClose = false;
    
    void Awake() 
    {
        thisView = GetComponent<UIView>();
    }
    
    void OnEnable()
    {
        PopupViewController.AddPopup(this);
        // Clearing the flag on enable lets a reopened popup close again.
        isClosing = false;
    }

    void OnDisable()
    {
        PopupViewController.RemovePopup(this);
    }
    
    public bool IsClosing() {return isClosing;}
    public void CancelClose() {isCancelClose = true;}
    
    public void CallClose()
    {
        // Ignored while already closing or while the view is animating; && binds tighter than ||.
        if ( isClosing || thisView != null && thisView.isAnimationPlaying ) return;

        // Reset before asking, so a veto from an earlier call does not carry over.
        isCancelClose = false;

        if (target != null && !string.IsNullOrEmpty(willCloseMethodName))
        {
            target.SendMessage(willCloseMethodName, this);
        }

        // SendMessage runs the handler before returning, so a CancelClose made inside it is seen
        // here.
        if (isCancelClose) return;

        if (target != null && !string.IsNullOrEmpty(methodName))
        {
            target.SendMessage(methodName, methodParam);
        }

        isClosing = true;
    }
}
