using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal interface ExtractorBase
{
    /// <summary>
    /// Narrows the second list of references against the first, in the given view.
    /// </summary>
    IList<Reference> ResolveReferences(Document document, ElementId viewId, IList<Reference> sources, IList<Reference> obstacles);
}
