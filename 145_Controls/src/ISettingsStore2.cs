using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface ISettingsStore2
{
    /// <summary>
    /// The overload with an offset writes, the one without returns.
    /// </summary>
    BoundaryOffset LoadSettings(Document p0);
    void LoadSettings(Document p0, BoundaryOffset p1);
}
