/// <summary>
/// default(ContourPartKind) is InternalPoints.
/// </summary>
internal enum ContourPartKind
{
    InternalPoints = 0,
    BorderPoints = 1,
    SplitLines = 2,
}
