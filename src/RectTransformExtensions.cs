/*
 * Sets a RectTransform's anchors or pivot from a named preset. SetAnchor writes both anchorMin and
 * anchorMax through SetAnchors, so a preset with equal min and max pins a point, while differing
 * values stretch along that axis. SetPivot writes the pivot alone. A preset value with no case
 * leaves the transform unchanged.
 */
using UnityEngine;

public static class RectTransformExtensions
{
    public static void SetAnchor(this RectTransform source, AnchorPresets align)
    {
        switch (align)
        {
            // Each call passes minX, minY, maxX, maxY in normalized parent space, where (0,0) is
            // the bottom left and (1,1) the top right.
            case AnchorPresets.TopLeft:           SetAnchors(source, 0f, 1f, 0f, 1f); break;
            case AnchorPresets.TopCenter:         SetAnchors(source, 0.5f, 1f, 0.5f, 1f); break;
            case AnchorPresets.TopRight:          SetAnchors(source, 1f, 1f, 1f, 1f); break;
            case AnchorPresets.MiddleLeft:        SetAnchors(source, 0f, 0.5f, 0f, 0.5f); break;
            case AnchorPresets.MiddleCenter:      SetAnchors(source, 0.5f, 0.5f, 0.5f, 0.5f); break;
            case AnchorPresets.MiddleRight:       SetAnchors(source, 1f, 0.5f, 1f, 0.5f); break;
            case AnchorPresets.BottomLeft:        SetAnchors(source, 0f, 0f, 0f, 0f); break;
            case AnchorPresets.BottonCenter:      SetAnchors(source, 0.5f, 0f, 0.5f, 0f); break;
            case AnchorPresets.BottomRight:       SetAnchors(source, 1f, 0f, 1f, 0f); break;
            // HorStretchTop spans x from 0 to 1 while y stays at 1, so the width follows the
            // parent's width.
            case AnchorPresets.HorStretchTop:     SetAnchors(source, 0f, 1f, 1f, 1f); break;
            case AnchorPresets.HorStretchMiddle:  SetAnchors(source, 0f, 0.5f, 1f, 0.5f); break;
            case AnchorPresets.HorStretchBottom:  SetAnchors(source, 0f, 0f, 1f, 0f); break;
            case AnchorPresets.VertStretchLeft:   SetAnchors(source, 0f, 0f, 0f, 1f); break;
            case AnchorPresets.VertStretchCenter: SetAnchors(source, 0.5f, 0f, 0.5f, 1f); break;
            case AnchorPresets.VertStretchRight:  SetAnchors(source, 1f, 0f, 1f, 1f); break;
            // BottomStretch gives the same anchors as HorStretchBottom.
            case AnchorPresets.BottomStretch:     SetAnchors(source, 0f, 0f, 1f, 0f); break;
            case AnchorPresets.StretchAll:        SetAnchors(source, 0f, 0f, 1f, 1f); break;
        }
    }

    /// <summary>
    /// Only anchorMin and anchorMax are written; the offsets and the pivot are not touched here.
    /// </summary>
    static void SetAnchors(RectTransform source, float minX, float minY, float maxX, float maxY)
    {
        source.anchorMin = new Vector2(minX, minY);
        source.anchorMax = new Vector2(maxX, maxY);
    }

    /// <summary>
    /// The pivot is normalized within the rect itself: (0.5, 0.5) is the centre and (0, 1) the top
    /// left corner.
    /// </summary>
    public static void SetPivot(this RectTransform source, PivotPresets preset)
    {
        switch (preset)
        {
            case PivotPresets.TopLeft:      source.pivot = new Vector2(0f, 1f); break;
            case PivotPresets.TopCenter:    source.pivot = new Vector2(0.5f, 1f); break;
            case PivotPresets.TopRight:     source.pivot = new Vector2(1f, 1f); break;
            case PivotPresets.MiddleLeft:   source.pivot = new Vector2(0f, 0.5f); break;
            case PivotPresets.MiddleCenter: source.pivot = new Vector2(0.5f, 0.5f); break;
            case PivotPresets.MiddleRight:  source.pivot = new Vector2(1f, 0.5f); break;
            case PivotPresets.BottomLeft:   source.pivot = new Vector2(0f, 0f); break;
            case PivotPresets.BottomCenter: source.pivot = new Vector2(0.5f, 0f); break;
            case PivotPresets.BottomRight:  source.pivot = new Vector2(1f, 0f); break;
        }
    }
}
