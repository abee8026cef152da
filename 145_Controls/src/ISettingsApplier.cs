using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface ISettingsApplier
{
    /// <summary>
    /// Applies to one wrapped element and one loop.
    /// </summary>
    void ApplySettings(ITopoElementWrapper p0, BoundaryLoop p1);
}
