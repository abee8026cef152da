namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// default(ContourPartKind) is InternalPoints.
/// </summary>
internal enum ContourPartKind
{
    InternalPoints = 0,
    BorderPoints = 1,
    SplitLines = 2,
}
