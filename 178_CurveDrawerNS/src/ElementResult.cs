namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// How a drawing round ends: accepted, closed, back to curve selection, empty, or accepted or rejected by the check.
/// </summary>
internal enum ElementResult
{
    Accept,
    Close,
    CurveSelection,
    Empty,
    Accepted,
    Rejected
}
