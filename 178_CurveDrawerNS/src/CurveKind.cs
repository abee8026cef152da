namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// The dimension graphics a guide shows: linear or radial.
/// </summary>
internal enum CurveKind
{
    Linear,
    Radial
}
