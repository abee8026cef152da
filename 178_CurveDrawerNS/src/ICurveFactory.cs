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
