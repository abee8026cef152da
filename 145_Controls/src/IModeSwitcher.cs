using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;

internal interface IModeSwitcher
{
    /// <summary>
    /// One overload takes a tool command, one takes none.
    /// </summary>
    void SwitchMode(Controls.ToolCommand p0);
    void SwitchMode();
}
