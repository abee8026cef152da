namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Single validity check, with no arguments.
/// </summary>
internal interface IValidatable2
{
    bool IsValid();
}
