using System.Collections.Generic;
using Autodesk.Revit.DB;

internal sealed class TopoDictionaryHolder : IEdgeProvider
{
    /// <summary>
    /// Point samples grouped by element id; each element has at most one list.
    /// </summary>
    private Dictionary<ElementId, IList<PointSample>> samplesByElement;
    private Document document;
}
