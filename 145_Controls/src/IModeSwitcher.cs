using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IModeSwitcher
{
    /// <summary>
    /// One overload takes a tool command, one takes none.
    /// </summary>
    void SwitchMode(Controls.ToolCommand p0);
    void SwitchMode();
}
