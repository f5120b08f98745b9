/*
 * Keeps a list of sliders under one CanvasGroup so their opacity can be set or tweened together.
 * The group is made non-interactable in Awake, which blocks input to the sliders.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;


public class SliderCanvas : MonoBehaviour
{
    [SerializeField]
    private List<Slider> m_Sliders;

    private CanvasGroup m_Group;

    void Awake()
    {
        m_Group = this.gameObject.GetOrAddComponent<CanvasGroup>();
        m_Group.interactable = false;
    }


    public Slider GetSlider(int i)
    {
        return m_Sliders[i];
    }


    public float alpha
    {
        get { return m_Group.alpha; }
        set { m_Group.alpha = value; }
    }


    public LTDescr TweenAlpha(float fromAlpha, float toAlpha, float time, LeanTweenType _type = LeanTweenType.linear)
    {
        // A LeanTween value tween writes the group alpha on each update. The returned descriptor
        // lets callers chain more settings or cancel it.
        return LeanTween.value(m_Group.gameObject, fromAlpha, toAlpha, time).setOnUpdate((float val) => { m_Group.alpha = val; }).setEase(_type);

    }
}
