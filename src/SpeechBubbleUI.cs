/*
 * Single speech bubble that fades a content RectTransform in and out. The static Show spawns the
 * bubble on first use and starts a fade-in, and Hide fades it out and then hands the content back
 * through a callback. Starting either fade first cancels any running fade and flushes a pending
 * hide callback. LateUpdate picks a quadrant condition from m_Rc's position, which sets the arrow
 * rotation and bubble pivot and clamps the bubble position.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;

[ExecuteInEditMode]
public class SpeechBubbleUI : MonoSingle<SpeechBubbleUI>
{
    [System.Serializable]
    public class QuadrantCondition
    {
        public int quardrantID;
        public Vector2 BubblePivot;
        public Vector2 BubbleMinPos;	// 모서리
        public Vector2 BubbleMaxPos;
        public Vector3 RotateArrow;
    }

    private CanvasGroup m_Group;

    [SerializeField]
    private Image m_ArrowImage;		// 화살표

    [SerializeField]
    private Image m_Bubble;			// 말풍선

    [SerializeField]
    private QuadrantCondition[] m_QuarantConditions;

    private QuadrantCondition m_CurrentCondition;


    Coroutine		m_ShowRoutine;
    Coroutine       m_HideRoutine;

    Action<RectTransform>		m_HideEndCB = null;
    RectTransform               m_Content;
    protected override void Awake()
    {
        base.Awake();
        m_Group = this.GetOrAddComponent<CanvasGroup>();
        m_Group.interactable = false;
        // Starts fully transparent and non-interactable until ShowBubble fades it in.
        m_Group.alpha = 0f;
    }

    public QuadrantCondition CurrentCondition
    {
        get
        {
            return m_CurrentCondition;
        }

        set
        {
            // Rotation and pivot are reapplied only when a different condition object is assigned,
            // not on every frame.
            if (m_CurrentCondition != value)
            {
                ApplyCurrentConditon(value);
            }
            m_CurrentCondition = value;
        }
    }

    private void ApplyCurrentConditon(QuadrantCondition condition)
    {
        m_ArrowImage.rectTransform.localEulerAngles = condition.RotateArrow;
        m_Bubble.rectTransform.pivot = condition.BubblePivot;
    }

    private int GetQurd(RectTransform rc)                       // 캐릭터 위치 4분면으로 쪼개기.
    {
        // Points on the axes that no branch covers stay quadrant 1. For example, (5, -3) gives 2,
        // (5, 3) gives 3, (-5, 3) gives 4, while (5, 0) and (0, 5) both give 1.
        int qurdId = 1;                                        // 캐릭터 위치에 따라서 말풍선 위치변경 및 화살표 각도 조절함.

        if (rc.anchoredPosition.x <= 0f)
        {
            if (rc.anchoredPosition.y <= 0f)
                qurdId = 1;
        }

        if (rc.anchoredPosition.x > 0f)
        {
            if (rc.anchoredPosition.y < 0f)
                qurdId = 2;
        }

        if (rc.anchoredPosition.x > 0f)
        {
            if (rc.anchoredPosition.y > 0f)
                qurdId = 3;
        }

        if (rc.anchoredPosition.x < 0f)
        {
            if (rc.anchoredPosition.y > 0f)
                qurdId = 4;
        }

        return qurdId;
    }

    #region 연출
    public void CancelHide()
    {
        LeanTween.cancel(m_Group.gameObject);
        if (m_HideRoutine != null)
        {
            StopCoroutine(m_HideRoutine);
            m_HideRoutine = null;
        }

        // A pending hide callback is run at once, so the content is detached and returned even
        // when its fade is interrupted. Clearing the field makes the tween's completion handler
        // skip it.
        if (m_HideEndCB != null)
        {
            m_Content.SetParent(null);
            m_HideEndCB(m_Content);
            m_Content = null;
            m_HideEndCB = null;
        }
    }

    public void CancelShow()
    {
        LeanTween.cancel(m_Group.gameObject);
        if (m_ShowRoutine != null)
        {
            StopCoroutine(m_ShowRoutine);
            m_ShowRoutine = null;
        }
    }


    public Coroutine ShowBubble(RectTransform content, float time)
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        CancelShow();
        // Cancelling both fades means a show that starts during a hide first returns the old
        // content, before the new content is stored.
        CancelHide();

        m_ShowRoutine = StartCoroutine(ShowBubbleRoutine(content, time));
        return m_ShowRoutine;
    }

    IEnumerator ShowBubbleRoutine(RectTransform content, float time)
    {
        m_Content = content;
        


        // The tween starts from the current alpha, so a fade that was interrupted halfway
        // continues from there. The coroutine waits until that tween id stops tweening.
        int id = m_Group.TweenAlpha(m_Group.alpha, 1f, m_Group.alpha.ComputeShowTime(time), LeanTweenType.linear).uniqueId;
        while (id.IsTweening())
            yield return null;

    }

    public Coroutine HideBubble(float time, Action<RectTransform> hideEndCB)
    {
        CancelShow();
        CancelHide();

        m_HideRoutine = StartCoroutine(HideBubbleRoutine(time, hideEndCB));
        return m_HideRoutine;
    }

    IEnumerator HideBubbleRoutine(float time, Action<RectTransform> hideEndCB)
    {
        m_HideEndCB = hideEndCB;

        // On completion the content is detached and passed to the callback, unless CancelHide
        // already did so.
        int id = m_Group.TweenAlpha(m_Group.alpha, 0f, m_Group.alpha.ComputeHideTime(time), LeanTweenType.linear).setOnComplete(
            ()=>{
                if(m_HideEndCB != null)
                {
                    m_Content.SetParent(null);
                    m_HideEndCB(m_Content);
                    m_Content = null;
                    m_HideEndCB = null;
                }
            }).uniqueId;

        while (id.IsTweening()) yield return null;

        // The object is deactivated only after the fade-out has finished.
        gameObject.SetActive(false);
    }

    public static Coroutine Show(RectTransform Content, float time = 0.25f)
    {
        // With no instance yet, the prefab is loaded from Resources and parented under the main
        // canvas. The call below reads mThis again, so it relies on the spawned object becoming
        // mThis as it is created.
        if (SpeechBubbleUI.mThis == null)
        {
            var _res = Resources.Load<UnityEngine.Object>(SUtil.FullPath(MonoPoolFactory.MonoPoolObjectsPath, typeof(SpeechBubbleUI).Name)) ;
            GameObject _obj = GameObject.Instantiate(_res) as GameObject;
            SpeechBubbleUI _BubbleUI = _obj.GetComponent<SpeechBubbleUI>();
            _BubbleUI.transform.SetParent(MainCanvas.mThis.m_Trans);
            _BubbleUI.transform.Reset();
        }

        return SpeechBubbleUI.mThis.ShowBubble(Content, time);
    }

    public static Coroutine Hide( Action<RectTransform> hideCB, float time = 0.25f)
    {
        if (SpeechBubbleUI.mThis != null)
        {
            return SpeechBubbleUI.mThis.HideBubble(time, hideCB);
        }
        else
        {
            // With no bubble instance there is nothing to hide, so callers receive null and their
            // callback never runs.
            return null;
        }
    }
    #endregion
    
    // 위치에 따른 말풍선 클램프 
    public void LateUpdate()
    {
        var _vec = Vector2Pool.Get();
        // The quadrant (1 to 4) minus one indexes m_QuarantConditions, so the array needs at least
        // four entries in quadrant order.
        this.CurrentCondition = m_QuarantConditions[GetQurd(m_Rc) - 1];

        _vec = m_Bubble.rectTransform.anchoredPosition;        

        // The bubble's anchored position is kept inside the current quadrant's min and max on each
        // axis.
        _vec.x = Mathf.Clamp(_vec.x, CurrentCondition.BubbleMinPos.x, CurrentCondition.BubbleMaxPos.x);
        _vec.y = Mathf.Clamp(_vec.y, CurrentCondition.BubbleMinPos.y, CurrentCondition.BubbleMaxPos.y);

        m_Bubble.rectTransform.anchoredPosition = _vec;

        _vec.RelesePool();
    }
}
