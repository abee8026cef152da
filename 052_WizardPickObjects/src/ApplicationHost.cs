using System.Collections.Generic;
using Autodesk.Revit.DB;
using WizardPickObjects.MultiPickObject;

/// <summary>
/// The pick-objects session as its helpers (selection filter, hooks, rectangle selector) see it.
/// </summary>
internal interface ApplicationHost
{
    void Finish();

    List<(ElementId baseLinkedElementId, ElementId linkedElementId, ElementId directShapeId)> GetDirectShapesCorrelations();

    PickHighlighter GetHighlighter();

    PickProcessorOptions GetPickProcessorOptions();

    ActivationMode GetPickState();

    void SetHighlightedElement(Element value);

    void SetSelectionMode(PostAction value);
}
