namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Reports whether one option is switched on.
/// </summary>
internal interface IOptionChecker
{
    bool IsEnabled();
}
