namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Which end of a chain of curves is open: the first, the second or both.
/// </summary>
internal enum ChainEnd
{
    FirstEnd,
    SecondEnd,
    BothEnds
}
