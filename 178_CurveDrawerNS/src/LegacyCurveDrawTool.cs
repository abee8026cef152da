/// <summary>
/// A class with no members that only implements IEnableState.
/// </summary>
internal sealed class LegacyCurveDrawTool : IEnableState
{
}
