namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Refreshes the object's state.
/// </summary>
internal interface IRefreshable2
{
    void Refresh();
}
