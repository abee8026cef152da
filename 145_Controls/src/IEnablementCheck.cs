using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IEnablementCheck
{
    /// <summary>
    /// Takes no arguments.
    /// </summary>
    bool IsEnabled();
}
