namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Which end of a curve: its start or its end.
/// </summary>
internal enum EndSide
{
    Start,
    End
}
