/*
 * Caches this object's Canvas once the base Awake has run.
 */
using UnityEngine;

public class MainCanvas : MonoSingle<MainCanvas>
{
    private Canvas m_Canvas;

    protected override void Awake()
    {
        base.Awake();
        // This is null if the GameObject has no Canvas.
        m_Canvas = GetComponent<Canvas>();
    }
}
