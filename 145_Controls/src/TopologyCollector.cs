using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Groups the document, the geometry matchers and the segment writer used to collect topology.
/// </summary>
internal sealed class TopologyCollector
{
    readonly Document document;
    readonly IList<IGeometryMatcher> geometryMatchers;
    readonly ISegmentWriter segmentWriter;
}
