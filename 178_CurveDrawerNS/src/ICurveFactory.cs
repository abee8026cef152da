namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names
/// <summary>
/// Creates curve dimension graphics.
/// </summary>
internal interface ICurveFactory
{
    /// <summary>
    /// The handle identifies the native window that the graphic belongs to.
    /// </summary>
    CurveDimensionGraphic Create(CurveKind curveKind, nint handle);
}
