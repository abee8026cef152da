using Autodesk.Revit.DB;

/// <summary>
/// Holds, per document, the temporary toposolid type new toposolids are made with.
/// </summary>
internal interface IToposolidTypeHolder
{
    void SetDocument(Document document);

    ElementId GetToposolidTypeForNewToposolidId();

    void DeleteType();
}
