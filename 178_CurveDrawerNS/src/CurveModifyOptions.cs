namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Which measure of a curve a dimension handle edits: its length along the horizontal, the diameter of a circle, or an ellipse radius.
/// </summary>
internal enum CurveModifyOptions
{
    Horizontal,
    Diameter,
    MajorRadius,
    MinorRadius
}
