/*
 * Takes the topo editor's boundary loop and, for each input point that falls outside it, builds
 * sketch loops around that point and hands them to the instance writer along with the document.
 * CalculateVolume clones the editor's boundary and flattens each input point onto the editor's
 * plane. For each flattened point outside the clone, AddPoint filters the clone's corners against
 * a curve tree built from its curves. It then groups the remaining corners around the point, drops
 * flat or outlier loops, and writes the rest. ApplyResultOptions must run before CalculateVolume,
 * because the editor field is set only there.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class CurveNetworkBuilder : IVolumeCalculator
{
    /// <summary>
    /// Set only by ApplyResultOptions, and CalculateVolume dereferences it, so calling
    /// CalculateVolume first throws a NullReferenceException.
    /// </summary>
    private ITopoSurfaceEditor originProvider;
    private readonly ISpatialIndexer inMemoryElevationUpdater;
    private readonly ILineFilter lineFilter;
    private readonly IPointGrouper pointGrouper;
    private readonly IInstanceWriter instanceWriter;

    private Document doc;

    public CurveNetworkBuilder(ISpatialIndexer spatialIndexer, ILineFilter lineFilter, IPointGrouper pointGrouper, IInstanceWriter instanceWriter)
    {
        this.inMemoryElevationUpdater = spatialIndexer;
        this.lineFilter = lineFilter;
        this.pointGrouper = pointGrouper;
        this.instanceWriter = instanceWriter;
    }

    public Boundary CalculateVolume(Document doc, IList<XYZ> activeVertexSetCollections, double threshold)
    {
        this.SetDocument(doc);

        // The object returned at the end is this CloneLoop result, not the editor's boundary
        // itself.
        Boundary boundary = this.originProvider.GetBoundary().CloneLoop();

        foreach (XYZ setUp in activeVertexSetCollections)
        {
            XYZ fp = this.originProvider.FlattenToPlane(setUp);

            if (!boundary.IsPointInside(fp))
            {
                this.AddPoint(boundary, fp, threshold);
            }
        }

        return boundary;
    }

    public void ApplyResultOptions(ITopoSurfaceEditor originProvider)
    {
        this.originProvider = originProvider;
    }

    private void AddPoint(Boundary committer, XYZ newPt, double threshold)
    {
        IList<SplitLine2> newAssignments = committer.GetCorners();

        IList<Curve> tinEdges = committer.GetCurves();

        // The tree is rebuilt from the current curves for every added point, with a tolerance of
        // 0.001.
        var tree = this.inMemoryElevationUpdater.BuildCurveTree2(tinEdges, 0.001);

        IList<SplitLine2> adjustedAssignments = this.lineFilter.FilterLines(
                 this.doc,
                  newAssignments, tree, newPt);

        IList<SketchLoop> predictions = this.GroupPoints(adjustedAssignments, newPt);

        IList<SketchLoop> filteredPredictions = this.FilterLoops(predictions, threshold);
        this.instanceWriter.WriteInstances(this.doc, filteredPredictions);

        return;
    }

    private IList<SketchLoop> FilterLoops(IList<SketchLoop> predictions, double minDistShildBreak)
    {
        if (!predictions.Any())
        {
            return predictions;
        }

        var r = predictions.Select(p =>
            {
                // Boxed double equality with no tolerance: a loop whose new and old vertex have
                // exactly the same Z carries no height change and is dropped.
                if (object.Equals(p.newVertex.Z, p.oldVertex.Z))
                {
                    return null;
                }

                //큰 오차 발생 시 이상치로 간주하고 패스
                if (p.newVertex.DistanceTo(p.oldVertex) >= minDistShildBreak)
                {
                    return null;
                }

                return p;
            })
            .Where(p => p != null)
            .ToList();
        // Example with a threshold of 2: a loop whose vertices differ by 0.5 in Z is kept, a loop
        // whose vertices are 2 or more apart is dropped, and a loop with equal Z is dropped.
        return r;
    }

    private IList<SketchLoop> GroupPoints(IList<SplitLine2> lines, XYZ point)
    {
        return this.pointGrouper.GroupPoints(lines, point);
    }

    private void SetDocument(Document doc)
    {
        this.doc = doc;
    }
}
