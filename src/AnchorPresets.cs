/*
 * Lists seventeen anchor layouts, valued 0 to 16: nine fixed points, seven partial stretches and
 * one stretch to all edges.
 */
#region - AnchorPresets -
public enum AnchorPresets
{
    TopLeft,
    TopCenter,
    TopRight,
    MiddleLeft,
    MiddleCenter,
    MiddleRight,
    BottomLeft,
    BottonCenter,
    BottomRight,
    BottomStretch,
    VertStretchLeft,
    VertStretchRight,
    VertStretchCenter,
    HorStretchTop,
    HorStretchMiddle,
    HorStretchBottom,
    StretchAll,
}
#endregion
