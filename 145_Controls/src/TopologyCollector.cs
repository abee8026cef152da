using System.Collections.Generic;
using Autodesk.Revit.DB;

/// <summary>
/// Groups the document, the geometry matchers and the segment writer used to collect topology.
/// </summary>
internal sealed class TopologyCollector
{
    readonly Document document;
    readonly IList<IGeometryMatcher> geometryMatchers;
    readonly ISegmentWriter segmentWriter;
}
