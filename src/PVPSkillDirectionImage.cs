/*
 * Plays a skill cut-in: a banner showing the acting card's battle image slides in from one screen
 * edge, drifts across the centre and leaves through the opposite edge. DoDirection starts
 * DoDirectionRoutine, which first waits for the character texture to load and then picks the
 * start, drift and exit positions from minPos and maxPos. It then chains three LeanTween moves
 * whose durations are fractions of the given time. Callers can yield on the returned Coroutine to
 * wait until the last move has ended and the pooled position vectors have been released.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PVPSkillDirectionImage : MonoSingle<PVPSkillDirectionImage>
{
    public enum StartDirection
    {
        Left,
        Right,
        Top,
        Bottom
    }

    public Image m_BackImage;

    public Image m_CharImage;
    Sprite m_CreatedSprite;

    /// <summary>
    /// Index 0 is used for a non-enemy actor and index 1 for an enemy actor, so at least two
    /// sprites must be assigned.
    /// </summary>
    [SerializeField]
    List<Sprite> m_BackSprites = new List<Sprite>();


    /// <summary>
    /// These are the off-screen anchored positions: minPos.x and minPos.y for the left and bottom
    /// edges, maxPos.x and maxPos.y for the right and top edges.
    /// </summary>
    public Vector2 minPos;
    public Vector2 maxPos;

    /// <summary>
    /// These are fractions of the time passed to DoDirection; the show, continue and hide moves run
    /// one after another, so with the defaults 0.2 + 0.6 + 0.2 the movement fills the whole time.
    /// </summary>
    public float m_ShowTimeRate = 0.2f;
    public float m_ContinueTimeRate = 0.6f;
    public float m_HideTimeRate = 0.2f;
    /// <summary>
    /// Sets how far the show move travels from the start edge toward the centre; with minPos.x =
    /// -1000 and 0.95 it stops at Lerp(-1000, 0, 0.95) = -50.
    /// </summary>
    public float m_ContinueDistanceRate = 0.95f;

    public LeanTweenType m_ShowTweenType = LeanTweenType.easeOutSine;
    public LeanTweenType m_ContinueTweenType = LeanTweenType.linear;
    public LeanTweenType m_HideTweenType = LeanTweenType.easeOutSine;

    public STText m_SkillNameText;

    protected override void Awake()
    {
        base.Awake();

        // The skill name text starts fully transparent.
        m_SkillNameText.SetAlpha(0.0f);
    }

    /// <summary>
    /// The time argument is the total duration in seconds, which the rate fields split into phases.
    /// </summary>
    public Coroutine DoDirection(PVPCardForBattle actor, SkillRef _skill, StartDirection startDirection, float time)
    {
        return StartCoroutine(DoDirectionRoutine(actor, _skill, startDirection, time));
    }

    private IEnumerator DoDirectionRoutine(PVPCardForBattle actor, SkillRef _skill, StartDirection startDirection, float time)
    {
        // The banner starts at zero height and is scaled open during the show phase.
        m_BackImage.transform.localScale = new Vector3(1.0f, 0.0f, 1.0f);
        m_BackImage.sprite = actor.isEnemy ? m_BackSprites[1] : m_BackSprites[0];
        m_CharImage.sprite = null;

        if (actor != null)
        {
            _Datatable.ServantArousal data = Datatable.Inst.dtServantArousal[actor.Actor.idServant];
            ResourceManager.Inst.LoadTexture(data.BattleImage, (Texture tex) =>
            {
                if (m_CreatedSprite != null)
                    UnityEngine.Object.Destroy(m_CreatedSprite);
                m_CreatedSprite = Sprite.Create((Texture2D)tex, PVPCard.m_BattleImageDirectionSliceRect, Vector2.one * 0.5f);
                m_CharImage.sprite = m_CreatedSprite;
            });

            // The LoadTexture callback is what sets the sprite, and the routine polls every frame
            // until it does, so no tween starts before the image is ready; if the callback never
            // fires, the routine keeps waiting.
            while (m_CharImage.sprite == null)
                yield return null;
        }

        int tweenID = 0;
        float targetPosValue = 0.0f;
        float continePosRate = m_ContinueDistanceRate;
        Vector3 continueStartPos = Vector3.zero;
        Vector3 continueEndPos = Vector3.zero;
        Vector3 endPos = Vector3.zero;

        // Each branch sets the start edge, a drift start at continePosRate of the way to the
        // centre, its mirror as the drift end, and an exit at the opposite edge. For Bottom with
        // minPos.y = -800 and rate 0.95, the banner starts at -800, drifts from -40 to 40, then
        // exits at maxPos.y.
        if (startDirection == StartDirection.Bottom)
        {
            m_Rc.anchoredPosition = new Vector2(0.0f, minPos.y);
            targetPosValue = Mathf.Lerp(minPos.y, 0.0f, continePosRate);
            continueStartPos = Vector3Pool.Get(0.0f, targetPosValue);
            continueEndPos = Vector3Pool.Get(0.0f, -targetPosValue);
            endPos = Vector3Pool.Get(0.0f, maxPos.y);
        }
        else if (startDirection == StartDirection.Left)
        {
            m_Rc.anchoredPosition = new Vector2(minPos.x, 0.0f);
            targetPosValue = Mathf.Lerp(minPos.x, 0.0f, continePosRate);
            continueStartPos = Vector3Pool.Get(targetPosValue, 0.0f);
            continueEndPos = Vector3Pool.Get(-targetPosValue, 0.0f);
            endPos = Vector3Pool.Get(maxPos.x, 0.0f);
        }
        else if (startDirection == StartDirection.Right)
        {
            m_Rc.anchoredPosition = new Vector2(maxPos.x, 0.0f);
            targetPosValue = Mathf.Lerp(maxPos.x, 0.0f, continePosRate);
            continueStartPos = Vector3Pool.Get(targetPosValue, 0.0f);
            continueEndPos = Vector3Pool.Get(-targetPosValue, 0.0f);
            endPos = Vector3Pool.Get(minPos.x, 0.0f);
        }
        else if (startDirection == StartDirection.Top)
        {
            m_Rc.anchoredPosition = new Vector2(0.0f, maxPos.y);
            targetPosValue = Mathf.Lerp(maxPos.y, 0.0f, continePosRate);
            continueStartPos = Vector3Pool.Get(0.0f, targetPosValue);
            continueEndPos = Vector3Pool.Get(0.0f, -targetPosValue);
            endPos = Vector3Pool.Get(0.0f, minPos.y);
        }

        // Both images are made transparent before fading in, so alpha left over from an earlier
        // run does not carry over.
        m_BackImage.SetAlpha(0.0f);
        m_CharImage.SetAlpha(0.0f);

        LeanTween.alpha(m_CharImage.rectTransform, 1.0f, time * m_ShowTimeRate).setEase(m_ShowTweenType);
        LeanTween.alpha(m_BackImage.rectTransform, 1.0f, time * m_ShowTimeRate).setEase(m_ShowTweenType);
        LeanTween.scaleY(m_BackImage.gameObject, 1.0f, time * m_ShowTimeRate).setEase(m_ShowTweenType);


        // The moves are chained through setOnComplete: show to the drift start, then the drift,
        // then the hide move together with the character fade-out and the banner collapse. tweenID
        // is reassigned inside each callback, so it always holds the move that is currently
        // running.
        tweenID = LeanTween.move(m_Rc, continueStartPos, time * m_ShowTimeRate).setEase(m_ShowTweenType).setOnComplete(() =>
        {
            tweenID = LeanTween.move(m_Rc, continueEndPos, time * m_ContinueTimeRate).setEase(m_ContinueTweenType).setOnComplete(() =>
            {
                // The character fade-out uses the show rate, not the hide rate.
                LeanTween.alpha(m_CharImage.rectTransform, 0.0f, time * m_ShowTimeRate).setEase(m_ShowTweenType);

                tweenID = LeanTween.move(m_Rc, endPos, time * m_HideTimeRate).setEase(m_HideTweenType).uniqueId;
                LeanTween.scaleY(m_BackImage.gameObject, 0.0f, time * m_HideTimeRate).setEase(m_HideTweenType);
            }).uniqueId;
        }).uniqueId;


        // Only the latest move is tracked; with the default rates the fade and scale tweens end at
        // the same moment as the moves.
        while (tweenID.IsTweening())
            yield return null;

        // The three vectors taken from Vector3Pool are returned once the last move no longer needs
        // them.
        continueStartPos.RelesePool();
        continueEndPos.RelesePool();
        endPos.RelesePool();
        yield return null;
    }
}
