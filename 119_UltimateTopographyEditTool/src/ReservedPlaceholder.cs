namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Holds no members and no behavior.
/// </summary>
internal sealed class ReservedPlaceholder
{
}
