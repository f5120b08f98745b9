/*
 * Floating combat text drawn with TextMeshPro, using a gradient preset chosen by SetColorSet. A
 * Print overload starts a coroutine that places the object at a world position, runs LeanTween
 * moves and a fade, then returns the object to its pool. Each instance runs one animation at a
 * time: a new Print stops the previous routine, and releasing to the pool stops all coroutines.
 */
using UnityEngine;
using System.Collections;
using TMPro;

public class DamagePrintText : MonoPoolObject
{
    public enum ColorType
    {
        Green,
        Red,
        White,
    }

    public enum TargetType
    {
        Enemy,
        Ally,
    }

    [SerializeField] private TMP_Text m_Text;

    [SerializeField] private TMP_ColorGradient GreenSet;
    [SerializeField] private TMP_ColorGradient RedSet;
    [SerializeField] private TMP_ColorGradient WhiteSet;

    private Coroutine m_Routine;

    public void SetColorSet(ColorType type)
    {
        // WhiteSet is the starting value, so a type outside the three cases still gets the white
        // gradient.
        TMP_ColorGradient colorGradient = WhiteSet;

        switch (type)
        {
            case ColorType.Green:
                colorGradient = GreenSet;
                break;
            case ColorType.Red:
                colorGradient = RedSet;
                break;
            case ColorType.White:
                colorGradient = WhiteSet;
                break;
        }

        m_Text.colorGradientPreset = colorGradient;
    }

    public Coroutine Print(int _damage, Vector3 startWorldPos, TargetType _targetType, bool bHeal = false)
    {
        // Stopping the running routine first keeps a reused instance from having two animations
        // drive the same transform and alpha. The returned Coroutine lets a caller yield until the
        // text finishes.
        if (m_Routine != null)
            StopCoroutine(m_Routine);

        m_Routine = StartCoroutine(PrintDamageRoutine(_damage, startWorldPos, _targetType, bHeal));

        return m_Routine;
    }

    public Coroutine Print(string _text, Vector3 startWorldPos, TargetType _targetType)
    {
        if (m_Routine != null)
            StopCoroutine(m_Routine);

        m_Routine = StartCoroutine(PrintTextRoutine(_text, startWorldPos, _targetType));

        return m_Routine;
    }

    IEnumerator PrintTextRoutine(string _text, Vector3 startWorldPos, TargetType _targetType)
    {
        Vector3 Defaultscale = Vector3.one;
        m_Trans.position = startWorldPos;
        // Alpha and scale are reset because a pooled instance may still carry the faded state of
        // its last use.
        m_Text.SetAlpha(1f);
        m_Text.text = _text;
        Defaultscale = Vector3.one;
        m_Trans.localScale = Defaultscale;

        float dir = 0;
        float UpHeight = 150f;
        float DownHeight = 100f;
        float MoveZ = 50f;
        float MoveX = 0;
        if (_targetType == TargetType.Enemy)
        {
            dir = 0;
            UpHeight = 0;
            DownHeight = 0;
            MoveZ = 0;
        }
        else
        {
            dir = 0;
            UpHeight = 0;
            DownHeight = 0;
            MoveZ = 0;
        }

        float targetPosY = startWorldPos.y + UpHeight;
        // The second phase starts when the rise finishes: Z shifts by MoveZ, Y falls by
        // DownHeight, and alpha fades from 1 to 0, each over 0.5 s. The callback reassigns the
        // captured moveID to the fade tween, so the wait loop below follows the fade rather than
        // stopping after the rise.
        int moveID = LeanTween.moveY(gameObject, targetPosY, 0.5f).setEase(LeanTweenType.easeOutQuart).setOnComplete(() =>
        {
            LeanTween.moveZ(gameObject, startWorldPos.z + MoveZ, 0.5f).setEase(LeanTweenType.easeInQuart);
            targetPosY -= DownHeight;
            moveID = LeanTween.moveY(gameObject, targetPosY, 0.5f).setEase(LeanTweenType.easeInQuart).uniqueId;
            moveID = LeanTween.value(gameObject, 1f, 0, 0.5f).setOnUpdate(val =>
            {
                m_Text.SetAlpha(val);
            }).uniqueId;
        }).uniqueId;

        LeanTween.moveX(gameObject, startWorldPos.x + dir * MoveX, 1f).setEase(LeanTweenType.easeOutQuart);

        while (LeanTween.isTweening(moveID))
        {
            yield return null;
        }

        this.ReleasePoolObject();
    }

    IEnumerator PrintDamageRoutine(int _damage, Vector3 startWorldPos, TargetType _targetType, bool bHeal)
    {
        string text = string.Empty;
        if (bHeal)
        {
            // Heals get a leading plus, so 25 becomes "+25"; damage shows the bare number, "25".
            text = "+" + _damage.ToString();
        }
        else
        {
            text = _damage.ToString();
        }

        yield return PrintTextRoutine(text, startWorldPos, _targetType);
    }

    public override void OnReleasePoolObject()
    {
        base.OnReleasePoolObject();

        // Stopping coroutines here ends any print animation still running when the object is
        // returned.
        StopAllCoroutines();
    }
}
