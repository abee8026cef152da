namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// The circle images of a point handle: filled or empty, bright or pale.
/// </summary>
internal enum BitmapType
{
    BrightCircle,
    BrightEmptyCircle,
    PaleCircle,
    EmptyCircle
}
