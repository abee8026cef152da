/*
 * Collects both endpoints of every line and every boundary line and indexes them in a spatial tree
 * through spatialIndexer, keeping the given document in a field.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class LineNetworkBuilder : ILineMerger3
{
    private readonly ISpatialIndexer spatialIndexer;
    private Document document;

    public LineNetworkBuilder(ISpatialIndexer indexer) => spatialIndexer = indexer;

    public IList<Line> MergeLines(Document document, IList<Line> lines, IList<Line> boundaryLines)
    {
        SetDocument(document);
        List<Line> allLines = lines.Concat(boundaryLines).ToList();
        IList<XYZ> vertices = GetVertices(allLines);
        BuildVertexTree(vertices);
        return new List<Line>();
    }

    /// <summary>
    /// 0.001 is the tolerance passed to BuildCurveTree2 along with the points.
    /// </summary>
    private RTree.RTree<XYZ> BuildVertexTree(IList<XYZ> vertices) => spatialIndexer.BuildCurveTree2(vertices, 0.001);

    /// <summary>
    /// Two lines give four points; an endpoint shared by both lines appears twice in the list.
    /// </summary>
    private IList<XYZ> GetVertices(List<Line> lines) =>
        lines.SelectMany(line => new[] { line.GetEndPoint(0), line.GetEndPoint(1) }).ToList();

    private void SetDocument(Document document) => this.document = document;
}
