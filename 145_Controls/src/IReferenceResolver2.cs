using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IReferenceResolver2
{
    /// <summary>
    /// Returns a panel state for the reference.
    /// </summary>
    IPanelState ResolveReference(Reference p0);
    void ResolveReference(Document p0);
}
