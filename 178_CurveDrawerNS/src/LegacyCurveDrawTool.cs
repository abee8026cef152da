namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names
/// <summary>
/// A class with no members that only implements IEnableState.
/// </summary>
internal sealed class LegacyCurveDrawTool : IEnableState
{
}
