/*
 * Reads and reshapes the toposolid's top surface. It finds crease lines ending at given points
 * through a spatial tree, and closes border points into a curve loop. It adds points with the slab
 * shape editor, triangulates top faces and returns ordered border curves. Horizontal planar faces
 * get interior topo points merged into their mesh. ModifySketch snapshots points and creases
 * before changing the sketch, so it can tell afterwards which were lost and re-add them.
 */
namespace UltimateTopographyEditTool.Common.DTO.TopoElementNS.ToposolidElementsNS;
using global::Autodesk.Revit.UI;
using global::Autodesk.Revit.DB;
using global::EnvTopo.GeometryEntities;
using global::RTree;
using global::System;
using global::System.Collections;
using global::System.Collections.Generic;
using global::System.Linq;
using global::UltimateTopographyEditTool.Entities.CommonToolsNS;
using global::UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using global::UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using global::UltimateTopographyEditTool.Entities.CommonToolsNS.IsPointInsideDefinerNS;
using global::UltimateTopographyEditTool.Entities.CommonToolsNS.PointsComparerNS;
using global::UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using global::UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS.SketchManagerNS;
using global::UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using global::UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using global::UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using global::UltimateTopographyEditTool.Properties;
using global::UltimateTopographyEditTool.Tools;
internal partial class ToposolidElement : ITopoElement
{
    public IList<Line> GetCreasesConnectedToPointsAsLines(
        IList<XYZ> points,
        IList<EnvCrease> envCreases)
    {
        // The tree is built once and shared by every point lookup; Distinct keeps a crease that
        // ends at two of the given points from appearing twice.
        RTree<EnvCrease> tree = _rectangleCreator.GetTree(envCreases);
        IEnumerable<EnvCrease> envCreasesConnectedToPointsEnumerable =
            points.SelectMany(s => GetEnvCreasesConnectedToPoint(s, tree)).Distinct();
        return envCreasesConnectedToPointsEnumerable.Select(s => s.Line).ToList();
    }

    private IList<EnvCrease> GetEnvCreasesConnectedToPoint(XYZ point,
        RTree<EnvCrease> rTree)
    {
        // The near-zero rectangle only gathers creases whose bounds touch the point; the endpoint
        // test then drops lines that merely pass through it.
        var rectangle = _rectangleCreator.GetRectangle(point, 1E-14);
        return rTree.Intersects(rectangle).Where(e =>
            MarkedToposolidSelectionFilter.IsLineEndPoint(point, e.Line)).ToList();
    }

    private CurveLoop ConnectPointsToLines(IList<XYZ> borderPoints)
    {
        IList<XYZ> shortPoints = _rTreeXyzComparer.InitialiseAndDistinct(
            borderPoints,
            _shortCurveTolerance, true);
        var curvesList = new List<Curve>();
        for (int i = 0; i < shortPoints.Count; i++)
        {
            int endPointIndex = (i == shortPoints.Count - 1)
                ? 0 : i + 1;
            Line line = Line.CreateBound(shortPoints[i], shortPoints[endPointIndex]);
            curvesList.Add(line);
        }
        return CurveLoop.Create(curvesList);
    }

    public IList<XYZ> TryToAddPointsInsideMain(IList<XYZ> xyzes)
    {
        // If no delegate is assigned, or it returns null, the input list is returned unchanged.
        PointsDelegateReturnsListOfPoints method = TryToAddPointsInsideMethod;
        IList<XYZ> newPoints = method?.Invoke(xyzes);
        newPoints ??= xyzes;
        return newPoints;
    }

    protected IList<XYZ> TryToAddPointsInsideByPoint(IList<XYZ> xyzes)
    {
        // Empty input returns before any transaction or editor is created.
        if (xyzes.Any() == false)
        {
            return new List<XYZ>();
        }

        var notFilledPoints = new List<XYZ>();
        using var t = new Transaction(Document);
        bool needCommit = false;
        SetFailurePreprocessorForTransaction(t);
        // A transaction is started only when the document is not already modifiable, and only that
        // transaction is committed here; otherwise edits join the caller's open transaction.
        if (Document.IsModifiable == false)
        {
            t.Start(nameof(TryToAddPointsInsideByPoint));
            needCommit = true;
        }

        using (SlabShapeEditor editor = _topoSolid.GetSlabShapeEditor())
        {
            Enable(editor);

            foreach (XYZ point in xyzes)
            {
                // Points the editor rejects are collected, so the result lists the failures, not
                // the points added.
                if (editor.DrawPoint(point) == null)
                {
                    notFilledPoints.Add(point);
                }
            }
        }

        if (needCommit)
        {
            t.Commit();
        }

        return notFilledPoints;
    }

    public IList<Mesh> GetTopMeshes()
    {
        if (IsElemValid() == false)
        {
            return new List<Mesh>();
        }

        // Each top-face reference is resolved to its geometry object, and anything that is not a
        // Face is dropped.
        IEnumerable<GeometryObject> geometryObjects =
            HostObjectUtils.GetTopFaces(_topoSolid)
                .Select(_topoSolid.GetGeometryObjectFromReference);
        IEnumerable<Face> faces =
            geometryObjects.Where(x => x is Face)
                .Cast<Face>();

        return faces.Select(TriangulateFace).ToList();
    }

    private Mesh TriangulateFace(Face face)
    {
        if (face is not PlanarFace planarFace)
        {
            return face.Triangulate();
        }

        // Only planar faces whose normal is almost +Z take the custom path; sloped, vertical and
        // curved faces keep Revit's own triangulation.
        if (planarFace.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ) == false)
        {
            if (planarFace.FaceNormal.IsAlmostEqualTo(
                    XYZ.BasisZ.Normalize()) == false)
            {
                return face.Triangulate();
            }
        }

        return TriangulatePlanarFace(planarFace);
    }

    private Mesh TriangulatePlanarFace(PlanarFace planarFace)
    {
        // The face's own border curves decide which collected topo points lie on its edge.
        IList<Curve> curves = GetBorderCurves(new List<Face>{planarFace});
        Mesh intitial = planarFace.Triangulate();
        IList<ITopoPoint> inside =
            _topoPointsCollector.GetTopoPointsInsideArea(curves);

        IList<ITopoPoint> borderPoints = GetBorderTopoPoints(inside, curves);
        IList<ITopoPoint> internalPoints = inside.Except(borderPoints).ToList();
        // If every collected point lies on the border, nothing new can be added and Revit's mesh
        // is kept.
        if (internalPoints.Any() == false)
        {
            return intitial;
        }

        var envMesh = new EnvMesh(intitial, _shortCurveTolerance);
        var tuple = internalPoints.Select(s => s.XYZPoint).ToList();
        envMesh.AddPoints(tuple);
        Mesh newMesh = envMesh.CreateMesh();
        // A null from CreateMesh falls back to Revit's original triangulation.
        if (newMesh != null)
        {
            return newMesh;
        }

        return intitial;
    }

    private IList<ITopoPoint> GetBorderTopoPoints(IList<ITopoPoint> topoPointsInsideArea,
        IList<Curve> curves)
    {
        return topoPointsInsideArea.Where(topoPoint =>
                IsLineOnCurve(topoPoint, curves))
            .ToList();
    }

    private bool IsLineOnCurve(ITopoPoint topoPoint, IList<Curve> curves)
    {
        return curves.Any(curve => IsTopoPointOnCurve(curve, topoPoint));
    }

    private bool IsTopoPointOnCurve(Curve curve, ITopoPoint topoPoint)
    {
        // The comparison is strict, so a point exactly at the tolerance distance counts as off the
        // curve.
        return curve.Distance(topoPoint.XYZPoint) < _shortCurveTolerance;
    }

    public IList<IList<Curve>> GetCurveBorders()
    {
        if (IsElemValid() == false)
        {
            return new List<IList<Curve>>();
        }

        IList<Face> facesFromNormals = GetTopFaces();
        // Border curves from all top faces are passed to GeomUtils.OrderCurves2, which returns
        // them as a list of curve lists.
        return GeomUtils.OrderCurves2(
            GetBorderCurves(facesFromNormals));
    }

    public ElementId GetCategoryId()
    {
        return new ElementId(BuiltInCategory.OST_Toposolid);
    }

    public IList<XYZ> GetCornerPoints(IList<XYZ> missedPoints)
    {
        using SlabShapeEditor editor = InitPointsTree();

        // ToList runs the filter while the editor from InitPointsTree is still open; a deferred
        // query would run after it is disposed.
        return missedPoints.Where(x => IsType(x,
            new List<SlabShapeVertexType> {
                SlabShapeVertexType.Corner })).ToList();
    }

    public void ModifySketch(IList<Curve> newSketchCurves)
    {
        // Points and creases are captured before the sketch changes, since the comparison below
        // needs the old state.
        IList<XYZ> points = GetPoints();
        IList<EnvCrease> creases = GetCreases();

        _sketchManager.ModifySketch(newSketchCurves);
        // Missed points are those present before the change but not after it.
        IList<XYZ> missedPoints = _pointsComparer.GetMissed(GetPoints(), points);
        IList<XYZ> newPointsMaybeWrongHeight = _isPointInsideDefiner
            .GetPointsInsideOrOnBorderWithPointChangeElevation(missedPoints, newSketchCurves);

        // Any points that still fail to insert are ignored here.
        TryToAddPointsInsideMain(newPointsMaybeWrongHeight);
        // The old points are passed, not the height-adjusted ones, so creases are matched by their
        // original endpoints.
        FindAndReinsertMissedCreases(missedPoints, creases);
    }

    public void SetTypeId(ElementId newTypeId)
    {
        // An invalid element is left untouched without error.
        if (IsElemValid() == false)
        {
            return;
        }

        _topoSolid.ChangeTypeId(newTypeId);
    }

    public IList<Face> GetCopyOfTopFaces()
    {
        return GetTopFacesFromNormals();
    }

    public IList<Curve> GetCurveEdges()
    {
        // Edges are taken from the same top faces GetCopyOfTopFaces returns.
        IList<Face> topFaces = GetCopyOfTopFaces();
        return GetCurveEdgesFromFaces(topFaces);
    }
}
