using Autodesk.Revit.DB;

/// <summary>
/// Each inner list is one group of references.
/// </summary>
internal interface IReferenceGroupFinder
{
    IList<List<Reference>> FindReferenceGroups(Reference reference);
}
