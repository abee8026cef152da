namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names
/// <summary>
/// The drawing tool's finish check: the earlier drawing tool puts no condition on finishing.
/// </summary>
internal sealed class LegacyCurveDrawTool : IEnableState
{
    public bool IsEnabled()
    {
        return true;
    }
}
