using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TopoDictionaryHolder : IEdgeProvider
{
    /// <summary>
    /// Point samples grouped by element id; each element has at most one list.
    /// </summary>
    private Dictionary<ElementId, IList<PointSample>> samplesByElement;
    private Document document;
}
