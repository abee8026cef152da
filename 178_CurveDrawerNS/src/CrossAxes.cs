namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// The marker drawn at the end of a dimension line: a half cross (one diagonal stroke) or an arrow.
/// </summary>
internal enum CrossAxes
{
    HalfCross,
    Arrow
}
