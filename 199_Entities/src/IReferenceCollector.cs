using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal interface IReferenceCollector
{
    /// <summary>
    /// GetVisibleReferences collects by category, and FilterReferences narrows given references
    /// against host references.
    /// </summary>
    IList<Reference> GetVisibleReferences(Document doc, ElementId viewId, IList<BuiltInCategory> categories);

    IList<Reference> FilterReferences(Document doc, ElementId viewId, IList<Reference> references, IList<Reference> hostReferences);
}
