/*
 * Removes points from a toposolid and rebuilds its outline, and reads its faces, edges and curves.
 * Deletion runs through an overridable entry point into a delegate, or through a modify path. The
 * modify path first hands the points to the inner-deletion delegate, then wraps the points that
 * delegate returns in a convex hull that becomes the new sketch boundary. Points and creases lost
 * by that sketch swap are put back afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ConvexHullNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsComparerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS.SketchManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;

namespace UltimateTopographyEditTool.Common.DTO.TopoElementNS.ToposolidElementsNS;

internal partial class ToposolidElement : ITopoElement
{
    private IList<XYZ> GetPointsFromCurve(Curve curve)
    {
        // The tessellated points are numbered, the last one is moved to position 1, and the list
        // is de-duplicated. The result is then sorted by the original number found by reference.
        // For p0..p3 the list becomes (p0,0),(p3,3),(p1,1),(p2,2), and sorting by number puts p3
        // back at the end.
        var points = curve.Tessellate();
        var pointsWithNumber = points.Select((s, index) => (s, index)).ToList();
        var (lastPoint, number) = pointsWithNumber.LastOrDefault();
        pointsWithNumber.Insert(1, (lastPoint, number));
        pointsWithNumber.RemoveAt(pointsWithNumber.Count - 1);
        return _rTreeXyzComparer.InitialiseAndDistinct(pointsWithNumber.Select(s => s.Item1).ToList()).OrderBy(x => pointsWithNumber.FirstOrDefault(y => ReferenceEquals(y.Item1, x)).Item2).ToList();
    }
    private IList<BoundingBoxXYZ> GetSubDivisionBBoxes(View view) =>
        _topoSolid.GetSubDivisionIds().Select(view.Document.GetElement).Select(s => s.get_BoundingBox(view))
            .ToList();
    /// <summary>
    /// The HashSet keeps an edge shared by two faces from being collected twice, and each curve is
    /// cloned.
    /// </summary>
    private IList<Curve> GetCurveEdgesFromFaces(IList<Face> topFaces) => topFaces.SelectMany(s => s.EdgeLoops.Cast<EdgeArray>().SelectMany(x => x.Cast<Edge>()))
        .ToHashSet()
        .Select(s => s.AsCurve()).Select(s => s.Clone()).ToList();
    private IList<Face> GetTopFacesFromNormals()
    {
        // An invalid element yields no faces instead of having its geometry read.
        if (!IsElemValid())
        {
            return new List<Face>();
        }
        var geometry = _topoSolid.get_Geometry(new Options()).GetTransformed(Transform.Identity);
        // A normal Z above 0.99 keeps faces within about 8 degrees of straight up. The normal is
        // sampled only at the UV origin.
        return geometry.Where(x => x is Solid).Cast<Solid>().SelectMany(s => s.Faces.Cast<Face>())
            .Where(x => x.ComputeNormal(UV.Zero).Z > 0.99).ToList();
    }

    private IList<Curve> GetBorderCurves(IList<Face> topFaces)
    {
        var topFacesHashSet = topFaces.ToHashSet();
        var edges = topFaces.Select(s => s.EdgeLoops).SelectMany(s => s.Cast<EdgeArray>()).SelectMany(s => s.Cast<Edge>())
            .ToHashSet().ToList();
        var edgesFromBorder = new List<Curve>();
        foreach (var edge in edges)
        {
            // An edge is a border edge unless both faces next to it are top faces.
            var faces = Enumerable.Range(0, 2).Select(edge.GetFace);
            var areFacesBelongToTopFaces = faces.All(topFacesHashSet.Contains);
            if (areFacesBelongToTopFaces)
            {
                continue;
            }
            edgesFromBorder.Add(edge.AsCurve());
        }
        return edgesFromBorder;
    }
    protected IList<Face> GetTopFaces() => HostObjectUtils.GetTopFaces(_topoSolid).Select(_topoSolid.GetGeometryObjectFromReference).Where(x => x is Face)
        .Cast<Face>().ToList();
    public virtual bool DeleteTopoPointsMain(IList<ITopoPoint> topoPoints) => DeleteTopoPointsMethod(topoPoints);
    protected bool DeleteTopoPointsByModifyCurrent(IList<ITopoPoint> topoPoints)
    {
        var pointsToDelete = GetPointsFromTopoPoints(topoPoints);
        return DeletePointsByModify(pointsToDelete);
    }
    private bool DeletePointsByRebuild(IList<XYZ> pointsToDelete)
    {
        // The remaining points are computed before anything changes, so they still come from the
        // old element.
        var allPoints = GetPoints();
        var remainingPoints =
            _pointsComparer.GetMissed(pointsToDelete, allPoints, doFilterByLocation: false);
        // The id and crease lines are captured first because the old element is deleted after the
        // new one is created, and its creases would be lost with it.
        var toposolidElementId = _id;
        var oldCreases = GetCreases();
        var nonModdableCreases = oldCreases.Select(S => S.Line).ToList();
        TryToCreateNewElemFromPoints(remainingPoints);
        DeleteById(toposolidElementId);
        InsertLinesAsCreases(nonModdableCreases);
        return true;
    }
    private bool DeletePointsByModify(IList<XYZ> allPoints)
    {
        // Inner points go first, and the convex hull is then built from what that step returns.
        var innerPoints = DeleteInnerPointsMain(allPoints);
        DeleteBorderAndEdgePointsThrowConvexHull(innerPoints);
        return true;
    }
    private bool AreThereAnyPointsCloseToBorder(IList<XYZ> innerPoints) => _sketchManager.GetBorderPointsWithBorder(innerPoints)
        .Any();
    private void DeleteBorderAndEdgePointsThrowConvexHull(IList<XYZ> points)
    {
        // An empty list, which includes a missing or null delegate result, leaves the element
        // untouched.
        if (!points.Any())
        {
            return;
        }
        var allPointsFromElem = GetPoints();
        var pointsToDelete = _pointsComparer.GetMissed(points, allPointsFromElem, doFilterByLocation: false);
        var pointsWithoutDuplicates = _rTreeXyzComparer.InitialiseAndDistinct(pointsToDelete);
        var pointsFromConvex = _convexHullCreator.Get(Document, pointsWithoutDuplicates);
        // The hull points are raised to the sketch level so the boundary loop lies in the sketch
        // plane.
        var elevatedPointsFromConvex = pointsFromConvex.Select(_sketchManager.ElevatePointToSketchLevel)
            .ToList();
        var curveLoop = ConnectPointsToLines(elevatedPointsFromConvex);
        // If the hull cannot form a valid loop, the whole toposolid is deleted instead of getting
        // a broken sketch.
        if (!IsCurveLoopValid(curveLoop))
        {
            DeleteTopoElement();
            return;
        }
        // Creases are read before the sketch is replaced, so they can be reinserted afterwards.
        var creases = GetCreases();
        _sketchManager.SubstituteSketch(curveLoop);
        var newPoints = GetPoints();
        // Points that were present before the sketch swap but are missing afterwards are added
        // back inside the new boundary.
        var missedPoints = _pointsComparer.GetMissed(newPoints, pointsToDelete, doFilterByLocation: false);
        TryToAddPointsInsideMain(missedPoints);
        FindAndReinsertMissedCreases(missedPoints, creases);
    }
    private IList<XYZ> DeleteInnerPointsMain(IList<XYZ> innerPoints)
    {
        // A missing delegate or a null result becomes an empty list, so callers never receive
        // null.
        var points = DeleteInnerPointsMethod?.Invoke(innerPoints);
        if (points is null)
        {
            points = new List<XYZ>();
        }
        return points;
    }
}
