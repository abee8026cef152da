using Autodesk.Revit.DB;

internal interface IReferenceProcessor
{
    /// <summary>
    /// Three overloads: a reference, a document, or nothing.
    /// </summary>
    void ProcessReference(Reference p0);
    void ProcessReference(Document p0);
    void ResetReferences();
}
