using Autodesk.Revit.DB;

/// <summary>
/// Returns a finder object rather than the groups themselves.
/// </summary>
internal interface IReferenceGrouper
{
    IReferenceGroupFinder GetReferenceGroup(Reference reference);
}
