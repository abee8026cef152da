/*
 * Reads geometry from a Revit toposolid (top faces, their edges, border curves, tessellated curve
 * points, subdivision bounding boxes) and removes topography points from it. Deletion goes through
 * the DeleteTopoPointsMethod delegate. One path edits the element in place: it removes inner
 * points, then replaces the boundary sketch with a convex hull of the remaining points and re-adds
 * interior points and creases. The other path deletes the element and builds a new one from the
 * remaining points. Both paths share _topoSolid, the comparers, _sketchManager and
 * _shortCurveTolerance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ConvexHullNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsComparerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS.SketchManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using Element = Autodesk.Revit.DB.Element;
using Plane = Autodesk.Revit.DB.Plane;

namespace UltimateTopographyEditTool.Common.DTO.TopoElementNS.ToposolidElementsNS;

internal partial class ToposolidElement : ITopoElement
{
    private IList<XYZ> GetPointsFromCurve(Curve curve)
    {
        var tessellatePoints = curve.Tessellate();
        var pointsWithNumber = tessellatePoints
            .Select((s, index) => (s, index))
            .ToList();
        // Moves the last tessellated point to index 1, e.g. [A0,B1,C2,D3] becomes [A0,D3,B1,C2],
        // which changes the order fed to the distinct step. The OrderBy below then restores
        // tessellation order from each point's stored index, matched by reference.
        var lastPoint = pointsWithNumber.LastOrDefault();
        pointsWithNumber.Insert(1, lastPoint);
        pointsWithNumber.RemoveAt(pointsWithNumber.Count - 1);

        return _rTreeXyzComparer.InitialiseAndDistinct(pointsWithNumber.Select(s => s.s).ToList(), _shortCurveTolerance).OrderBy(x => pointsWithNumber.FirstOrDefault(y => ReferenceEquals(y.s, x)).index).ToList();
    }

    private IList<BoundingBoxXYZ> GetSubDivisionBBoxes(View view)
    {
        // Gives one bounding box per subdivision element, taken in the given view.
        return _topoSolid.GetSubDivisionIds()
            .Select(view.Document.GetElement)
            .Select(s => s.get_BoundingBox(view))
            .ToList();
    }

    private IList<Curve> GetCurveEdgesFromFaces(IList<Face> topFaces)
    {
        // Adjacent faces share edges, so edges are collected into a set before conversion; each
        // resulting curve is cloned.
        return topFaces.SelectMany(s => s.EdgeLoops.Cast<EdgeArray>()
                .SelectMany(x => x.Cast<Edge>()))
            .ToHashSet()
            .Select(s => s.AsCurve()).Select(s => s.Clone())
            .ToList();
    }

    private IList<Face> GetTopFacesFromNormals()
    {
        // An invalid element yields an empty list instead of reading geometry.
        if (!IsElemValid())
        {
            return new List<Face>();
        }

        return _topoSolid.get_Geometry(new Options())
            .GetTransformed(Transform.Identity)
            .Where(x => x is Solid).Cast<Solid>()
            .SelectMany(s => s.Faces.Cast<Face>())
            .Where(x => x.ComputeNormal(UV.Zero).Z > 0.1)
            .ToList();
    }


    private IList<Curve> GetBorderCurves(IList<Face> topFaces)
    {
        var topFacesSet = topFaces.ToHashSet();

        var allEdges = topFaces.Select(s => s.EdgeLoops)
            .SelectMany(s => s.Cast<EdgeArray>())
            .SelectMany(s => s.Cast<Edge>()).ToHashSet().ToList();

        var borderEdges = new List<Curve>();

        foreach (var edge in allEdges)
        {
            // An edge has faces only at indices 0 and 1; it is a border curve when either of them
            // lies outside the set of top faces.
            var allFacesInEdgeAreInCommon = Enumerable
                .Range(0, 2)
                .Select(edge.GetFace)
                .All(topFacesSet.Contains);
            if (!allFacesInEdgeAreInCommon)
            {
                borderEdges.Add(edge.AsCurve());
            }
        }

        return borderEdges;
    }

    protected IList<Face> GetTopFaces()
    {
        // Resolves Revit's top-face references to geometry objects and keeps only those that are
        // Face instances.
        var topFaces = HostObjectUtils.GetTopFaces(_topoSolid)
            .Select(_topoSolid.GetGeometryObjectFromReference);
        return topFaces.Where(x => x is Face).Cast<Face>().ToList();
    }

    public virtual bool DeleteTopoPointsMain(IList<ITopoPoint> topoPoints)
    {
        // The delegate decides whether deletion modifies the current element or rebuilds it.
        return DeleteTopoPointsMethod.Invoke(topoPoints);
    }

    protected bool DeleteTopoPointsByModifyCurrent(IList<ITopoPoint> topoPoints)
    {
        var points = GetPointsFromTopoPoints(topoPoints);
        return DeletePointsByModify(points);
    }


    private bool DeletePointsByRebuild(IList<XYZ> pointsToDelete)
    {
        var allPoints = GetPoints();
        var innerPoints = _pointsComparer.GetMissed(pointsToDelete, allPoints);
        var elementIdToDelete = _id;
        // Creases are read before DeleteById because the old element no longer exists after that
        // call.
        var oldCreases = GetCreases();
        var creaseLines = oldCreases.Select(S => S.Line).ToList();

        // The new element is created from the remaining points, and the old crease lines are then
        // inserted into it. The method returns true regardless of the outcome.
        DeleteById(elementIdToDelete);
        TryToCreateNewElemFromPoints(innerPoints);
        InsertLinesAsCreases(creaseLines);
        return true;
    }

    private bool DeletePointsByModify(IList<XYZ> allPoints)
    {

        // The points returned by the inner-deletion delegate drive the hull rebuild.
        var innerPoints = DeleteInnerPointsMain(allPoints);

        DeleteBorderAndEdgePointsThrowConvexHull(innerPoints);

        return true;
    }

    private bool AreThereAnyPointsCloseToBorder(IList<XYZ> innerPoints)
    {
        return _sketchManager.GetBorderPointsWithBorder(innerPoints).Any();
    }

    private void DeleteBorderAndEdgePointsThrowConvexHull(IList<XYZ> points)
    {
        // An empty list ends the method before any geometry is queried or changed.
        if (!points.Any())
        {
            return;
        }

        var allPoints = GetPoints();

        var missedPoints = _pointsComparer.GetMissed(points, allPoints);

        // The GetMissed result is deduplicated within _shortCurveTolerance before it is wrapped in
        // a hull.
        var innerPoints = _rTreeXyzComparer.InitialiseAndDistinct(missedPoints, _shortCurveTolerance);

        // Hull points are raised to the sketch level so the new loop lies in the sketch's plane.
        var newPointsForBorderSketch = _convexHullCreator.Get(Document, innerPoints)
            .Select(_sketchManager.ElevatePointToSketchLevel).ToList();

        var lineSketch = ConnectPointsToLines(newPointsForBorderSketch);

        var hullIsValid = IsCurveLoopValid(lineSketch);

        // If the hull does not form a valid curve loop, the whole topo element is deleted.
        if (!hullIsValid)
        {
            DeleteTopoElement();
            return;
        }

        // Creases are captured before the sketch is replaced so that any lost ones can be
        // reinserted.
        var oldCreases = GetCreases();

        var missedPointsAfterDeletion = _pointsComparer.GetMissed(GetPoints(), missedPoints);

        // Points missing after deletion are added back inside before the boundary sketch is
        // substituted.
        TryToAddPointsInsideMain(missedPointsAfterDeletion);

        _sketchManager.SubstituteSketch(lineSketch);

        FindAndReinsertMissedCreases(missedPointsAfterDeletion, oldCreases);
    }

    private IList<XYZ> DeleteInnerPointsMain(IList<XYZ> innerPoints)
    {
        // A null delegate or a null result becomes an empty list, which makes the hull step return
        // early.
        return DeleteInnerPointsMethod?.Invoke(innerPoints) ?? new List<XYZ>();
    }
}
