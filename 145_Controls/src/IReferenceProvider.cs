using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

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
