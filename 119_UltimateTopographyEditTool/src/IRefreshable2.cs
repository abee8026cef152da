namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Single argumentless refresh hook.
/// </summary>
internal interface IRefreshable2
{
    void Refresh();
}
