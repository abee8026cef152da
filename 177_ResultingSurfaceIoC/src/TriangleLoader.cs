/*
 * Loads a triangle and its lines from the model, picking curve elements by category and by group.
 * Every lookup collects all curve elements of the document, keeps those of one category, then
 * keeps those whose group, or a group enclosing it, has the given id. The triangle is built from
 * the start points of its curves. Boundary and inner lines become EnvLines between each curve's
 * two end points, and inner triangles are formed for each direct group of the inner curves. Both
 * public loads store the document first, since every collector reads it.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class TriangleLoader : TriangleReaderBase
{
    /// <summary>
    /// Categories given by their numeric values; each lookup passes one of them to GetCurves.
    /// </summary>
    private const BuiltInCategory InnerLineCategory = (BuiltInCategory)(-2000833);
    private const BuiltInCategory TriangleCategory = (BuiltInCategory)(-2000044);
    private const BuiltInCategory BoundaryLineCategory = (BuiltInCategory)(-2000287);

    private Document document;

    public TriangleWithLines LoadTriangleWithLines(Document document, int groupId)
    {
        SetDocument(document);
        ITriangle triangle = GetTriangle(groupId);
        List<IRevitLine> boundaryLines = GetBoundaryLines(groupId);
        IList<IRevitLine> innerLines = GetInnerLines(groupId);
        return new TriangleWithLines(triangle, boundaryLines, innerLines);
    }

    public TriangleLoopData LoadTriangleLoopData(Document document, int groupId)
    {
        SetDocument(document);
        ITriangle triangle = GetTriangle(groupId);
        List<IRevitLine> boundaryLines = GetBoundaryLines(groupId);
        IList<ITriangle> innerTriangles = GetInnerTriangles(groupId);
        return new TriangleLoopData(triangle, boundaryLines, innerTriangles);
    }

    /// <summary>
    /// Inner curves are split by their direct GroupId, so each nested group gives one triangle from
    /// its curves' start points.
    /// </summary>
    private IList<ITriangle> GetInnerTriangles(int groupId)
    {
        IList<CurveElement> curves = GetCurves(InnerLineCategory);
        IList<CurveElement> groupCurves = FilterByGroup(curves, groupId);
        return GroupByModelGroup(groupCurves).Select(CreateTriangle).ToList();
    }

    private IList<List<CurveElement>> GroupByModelGroup(IList<CurveElement> curves)
    {
        // GroupBy keeps the order in which each key first appears, so the triangles follow
        // collector order.
        return curves.GroupBy(GetGroupKey).Select(group => group.ToList()).ToList();
    }

    private string GetGroupKey(CurveElement curve)
    {
        return curve.GroupId.ToString();
    }

    private IList<IRevitLine> GetInnerLines(int groupId)
    {
        IList<CurveElement> curves = GetCurves(InnerLineCategory);
        return FilterByGroup(curves, groupId).Select(ToRevitLine).ToList();
    }

    private void SetDocument(Document document)
    {
        this.document = document;
    }

    private ITriangle GetTriangle(int groupId)
    {
        IList<CurveElement> curves = GetCurves(TriangleCategory);
        IList<CurveElement> groupCurves = FilterByGroup(curves, groupId);
        // The triangle gets one point per curve of the group, in collector order; the count is not
        // checked here.
        return new SurfaceTriangle(GetOrigins(groupCurves));
    }

    private IList<CurveElement> GetCurves(BuiltInCategory category)
    {
        // Runs a fresh collector over the whole document on every call, so each load scans the
        // model once per category it needs.
        return new FilteredElementCollector(document)
            .OfClass(typeof(CurveElement))
            .Cast<CurveElement>()
            .Where(curve => IsOfCategory(curve, category))
            .ToList();
    }

    private IList<CurveElement> FilterByGroup(IList<CurveElement> curves, int groupId)
    {
        return curves
            .Where(curve => IsInGroup(curve, groupId))
            .Where(curve => IsOwnedByGroup(curve, groupId))
            .ToList();
    }

    /// <summary>A curve that stands in a group.</summary>
    private bool IsInGroup(CurveElement curve, int groupId) => curve.GroupId != ElementId.InvalidElementId;

    /// <summary>
    /// The curve's group is the group of the id or stands, through its own groups, inside it (the inner triangles'
    /// groups are nested in the triangle's).
    /// </summary>
    private bool IsOwnedByGroup(CurveElement curve, int groupId)
    {
        // Walks up the nesting: a curve in group 12 that sits inside group 7 matches groupId 7 on
        // the second step, through document.GetElement(12).GroupId; the walk stops at a null or
        // invalid id.
        for (ElementId id = curve.GroupId; id != null && id != ElementId.InvalidElementId; id = document.GetElement(id)?.GroupId)
        {
            if (id.IntegerValue == groupId) return true;
        }
        return false;
    }

    private IList<EnvPoint> GetOrigins(IList<CurveElement> curves)
    {
        // Each curve counts only by its start point.
        return curves.Select(curve => GetCurveOrigin(curve)).Select(point => point.ToEnvPoint()).ToList();
    }

    /// <summary>The triangle of one model group's inner curves (their origins, in collector order).</summary>
    private ITriangle CreateTriangle(List<CurveElement> curves) => new SurfaceTriangle(GetOrigins(curves));

    private bool IsOfCategory(CurveElement curve, BuiltInCategory category) => curve.Category?.BuiltInCategory == category;

    /// <summary>Where a curve starts.</summary>
    private XYZ GetCurveOrigin(CurveElement curve) => curve.GeometryCurve.GetEndPoint(0);

    private List<IRevitLine> GetBoundaryLines(int groupId)
    {
        IList<CurveElement> curves = GetCurves(BoundaryLineCategory);
        return FilterByGroup(curves, groupId).Select(ToRevitLine).ToList();
    }

    private IRevitLine ToRevitLine(CurveElement curveElement)
    {
        // The line keeps only end points 0 and 1 of the geometry curve.
        Curve curve = curveElement.GeometryCurve;
        List<EnvPoint> points = Enumerable.Range(0, 2)
            .Select(curve.GetEndPoint)
            .Select(point => point.ToEnvPoint())
            .ToList();
        return new EnvLine(points[0], points[1]);
    }
}
