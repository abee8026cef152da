using Autodesk.Revit.DB;

internal interface IReferenceResolver2
{
    /// <summary>
    /// Returns a panel state for the reference.
    /// </summary>
    IPanelState ResolveReference(Reference p0);
    void ResolveReference(Document p0);
}
