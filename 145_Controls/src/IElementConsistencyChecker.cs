using Autodesk.Revit.DB;

/// <summary>
/// Initialize runs before ValidateElements.
/// </summary>
internal interface IElementConsistencyChecker
{
    void Initialize();

    bool ValidateElements(Document doc, IList<ElementId> ids);
}
