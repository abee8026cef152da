using Autodesk.Revit.DB;

internal interface ITypeCopier
{
    /// <summary>
    /// Copies element types from one document into another, and Finish is called after the copying
    /// is done.
    /// </summary>
    void CopyTypes(Document sourceDoc, ElementType[] types, Document targetDoc);

    void Finish();
}
