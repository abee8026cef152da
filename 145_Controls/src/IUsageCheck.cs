using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IUsageCheck
{
    /// <summary>
    /// Checks one loop in a document.
    /// </summary>
    bool CanUse(Document p0, BoundaryLoop p1);
}
