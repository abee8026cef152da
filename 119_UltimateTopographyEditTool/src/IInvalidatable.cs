namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Single argumentless invalidation hook.
/// </summary>
internal interface IInvalidatable
{
    void Invalidate();
}
