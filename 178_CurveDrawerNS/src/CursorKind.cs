namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// The host cursors the drawing tools show.
/// </summary>
internal enum CursorKind
{
    SizeAll,
    FilterByPersonalFilter
}
