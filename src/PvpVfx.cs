/*
 * Lets an effect object report its own end through OnDoEnd. A Druation effect adds up frame time
 * and ends itself once m_LifeTime is reached, while a Loop effect ends only when DoEnd is called
 * from outside. Enabling the object again resets the timer and the end flag, so the object can be
 * reused.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class PvpVfx : MonoBehaviour
{
    public enum LifeType
    {
        Druation,
        Loop
    }

    [SerializeField]
    public LifeType m_LifeType;

    [SerializeField]
    public float m_LifeTime = 1.0f;

    public Action<PvpVfx> OnDoEnd;

    private float m_ElapseTime;

    /// <summary>
    /// Keeps Update from calling DoEnd again, so the timer raises OnDoEnd at most once per enable.
    /// </summary>
    private bool m_bEnd = false;

    private void OnEnable()
    {
        m_bEnd = false;
        m_ElapseTime = 0.0f;
    }

    private void Update()
    {
        if(m_bEnd == false && m_LifeType == LifeType.Druation)
        {
            m_ElapseTime += Time.deltaTime;
            // With m_LifeTime of 0 or less, the effect ends on its first Update.
            if(m_ElapseTime >= m_LifeTime)
            {
                DoEnd();
            }
        }
    }

    public void DoEnd()
    {
        m_bEnd = true;

        if (OnDoEnd != null)
            OnDoEnd(this);
    }
}
