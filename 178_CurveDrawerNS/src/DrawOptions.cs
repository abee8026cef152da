namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// The point and handle kinds of the drawing tools: where a picked point lies (start, end, control point, intersection, snap), the ellipse handles, the guide directions and the edit modes of a dimension handle.
/// </summary>
internal enum DrawOptions
{
    None,
    Start,
    End,
    StartPoint,
    EndPoint,
    ControlPoint,
    Intersection,
    Perpendicular,
    Snap,
    Snapping,
    TangentStart,
    TangentEnd,
    ArcBegin,
    AltBegin,
    CircularArcRight,
    CircularArcLeft,
    AntiCircularArcRight,
    AntiCircularArcLeft,
    Horizontal,
    HorizontalStart,
    HorizontalEnd,
    Vertical,
    VerticalStart,
    VerticalEnd,
    AlignToX,
    AlignToY,
    XPositive,
    XNegative,
    YPositive,
    YNegative,
    Left,
    Right,
    Primary,
    Secondary,
    Auto,
    OneByOne,
    ExtraPointInside,
    LinearEdit,
    LinearOffsetEdit,
    SphericalEdit
}
