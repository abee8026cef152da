namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
#nullable disable
/// <summary>
/// Carries no members; it exists only to satisfy the interface.
/// </summary>
internal sealed class DefaultHandler2 : IRefreshable2
{
}
