namespace ResultingSurfaceIoC;

/// <summary>
/// Which surface a triangle comes from (the resulting or the existing one) and, once they are compared, whether it lies
/// in cut or in fill.
/// </summary>
internal enum ExcavationType
{
    Undefined,
    Resulting,
    Existing,
    Cut,
    Fill,
    ResultingCut,
    ExistingCut,
    ExistingFill
}
