using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IToposolidHandler
{
    /// <summary>
    /// Process and restore take the same solid type.
    /// </summary>
    void ProcessToposolid(Toposolid p0);
    void RestoreToposolid(Toposolid p0);
}
