using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Returns a finder object rather than the groups themselves.
/// </summary>
internal interface IReferenceGrouper
{
    IReferenceGroupFinder GetReferenceGroup(Reference reference);
}
