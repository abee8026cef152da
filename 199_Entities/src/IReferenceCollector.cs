using System.Collections.Generic;
using Autodesk.Revit.DB;

internal interface IReferenceCollector
{
    /// <summary>
    /// The first overload collects by category, and the second one narrows given references against
    /// host references.
    /// </summary>
    IList<Reference> GetReferences(Document doc, ElementId viewId, IList<BuiltInCategory> categories);

    IList<Reference> GetReferences(Document doc, ElementId viewId, IList<Reference> references, IList<Reference> hostReferences);
}
