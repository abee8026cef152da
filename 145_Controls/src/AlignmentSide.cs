namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// default(AlignmentSide) is Left.
/// </summary>
internal enum AlignmentSide
{
    Left = 0,
    Right = 1,
}
