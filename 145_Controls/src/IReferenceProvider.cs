using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

/// <summary>
/// Initialize takes the UI application, so it has to run before the lookup members are used.
/// </summary>
internal interface IReferenceProvider
{
    void Initialize(UIApplication uiapp);

    Reference GetReferenceById(ElementId id);

    IList<ReferenceItem> GetRelatedItems(Reference reference);

    void SetReferenceIds(Reference reference, IList<ElementId> ids);

    void ProcessReference(Reference reference);

    void RemoveReference(Reference reference);
}
