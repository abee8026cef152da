namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// default(BoundKind) is Min.
/// </summary>
internal enum BoundKind
{
    Min = 0,
    Max = 1,
}
