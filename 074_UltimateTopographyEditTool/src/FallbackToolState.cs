namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Implements IRefreshable2 without any members of its own.
/// </summary>
internal sealed class FallbackToolState : IRefreshable2
{
}
