using Autodesk.Revit.DB;

internal interface IUsageCheck
{
    /// <summary>
    /// Checks one loop in a document.
    /// </summary>
    bool CanUse(Document p0, BoundaryLoop p1);
}
