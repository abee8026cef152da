/*
 * Edits a toposolid's shape points through Revit's SlabShapeEditor and the element's sketch
 * manager. Deleting through the sketch runs in a fixed order: take a snapshot of creases and
 * current points, work out the candidate points that may be lost, try to re-add them inside the
 * element, delete, then reinsert any missed creases. The slab shape editor is enabled inside the
 * caller's transaction when the document is already modifiable, and in a transaction of its own
 * otherwise. Point-type queries look up the slab vertex that matches each point. Adding points
 * goes either to an in-place modify or to a rebuild, depending on the mode delegate.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsComparerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS.SketchManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsAlignManagerNS.PointsAlignerNS;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Common.DTO.TopoElementNS.ToposolidElementsNS;

internal partial class ToposolidElement : ITopoElement
{
    #region Public methods

    /// <summary>
    /// Only the inner points are deleted through the sketch, and the border points are handed back
    /// to the caller. When there are no inner points, nothing in the element changes.
    /// </summary>
    private IList<XYZ> DeleteInnerPointsThrowSketch(IList<XYZ> points) 
    {
        var (innerPoints, borderPoints) = SortPoints(points);
        if (!innerPoints.Any()) 
        {
            return borderPoints;
        }
        // Creases are captured before any change so that FindAndReinsertMissedCreases can compare
        // them against the state after deletion.
        var creasesBeforeDeleteFromTopographyPoint = GetCreases();
        var currentPoints = GetPoints();
        var allPointsBeforeDelete = (GetPoints() as IEnumerable<XYZ>).Concat(innerPoints).ToList();
        // Candidates come from comparing the current points plus the inner points against the
        // current points, with a tolerance of 0.000001.
        var deletedPointsCandidates = _pointsComparer.GetMissed
            (allPointsBeforeDelete, currentPoints, false, 0.000001);
        TryToAddPointsInsideMain(deletedPointsCandidates);
        // TryToAddPointsInsideMain has to run before this deletion, and crease reinsertion after
        // it, because both use the pre-delete snapshot.
        _sketchManager.DeleteInnerPoints(innerPoints);
        FindAndReinsertMissedCreases(deletedPointsCandidates, creasesBeforeDeleteFromTopographyPoint);
        return borderPoints;
    }

    private (IList<XYZ>, IList<XYZ>) SortPoints(IList<XYZ> allPoints) 
    {
        var borderPoints = _sketchManager.GetBorderPoints(allPoints);
        // Inner points are every input point that is not among the border points the sketch
        // manager returned.
        return (allPoints.Except(borderPoints).ToList(), borderPoints);
    }

    private void DeleteTopoElement() 
    {
        using Transaction t = new Transaction(Document);
        // A new transaction is always started here, so this must be called while no transaction is
        // open on Document.
        SetFailurePreprocessorForTransaction(t);
        t.Start("Delete topo element");
        Document.Delete(_topoSolid.Id);
        t.Commit();
    }

    /// <summary>
    /// Deletes the element; inside a caller's open transaction the deletion joins it.
    /// </summary>
    private void DeleteById(ElementId id)
    {
        using Transaction t = new Transaction(Document);
        SetFailurePreprocessorForTransaction(t);
        // IsModifiable means a caller already holds an open transaction, so starting a second one
        // would fail and the deletion joins the caller's instead.
        var needCommit = !Document.IsModifiable;
        if (needCommit)
            t.Start("Delete topo element");
        Document.Delete(id);
        if (needCommit)
            t.Commit();
    }

    private bool IsCurveLoopValid(CurveLoop curveLoop) 
    {
        // Null and empty loops are rejected before the IFC validation call is made.
        if (curveLoop == null) {
            return false;
        }

        if (!curveLoop.Any()) {
            return false;
        }

        try {
            // The validator returns the loops it accepts, so getting exactly one back means the
            // single loop passed. Any exception counts as invalid.
            return ExporterIFCUtils.ValidateCurveLoops
                (new List<CurveLoop> { curveLoop }, XYZ.BasisZ).Count == 1;
        }
        catch {
            return false;
        }
    }

    private bool IsType(XYZ point, IList<SlabShapeVertexType> types) 
    {
        // Returns false when no slab vertex is found for the point; otherwise it checks whether
        // that vertex's type is in the given list.
        var slabVertex = GetSlabVertex(point);
        if (slabVertex == null) {
            return false;
        }
        return types.Contains(slabVertex.VertexType);
    }

    public XYZ GetClosestPoint(XYZ testPoint) 
    {
        if (!IsElemValid()) {
            return null;
        }
        using SlabShapeEditor slabShapeEditor = _topoSolid.GetSlabShapeEditor();
        // The editor must be enabled before lookup so that vertices exist. The result is the
        // vertex position, which can differ from testPoint, or null when the element is invalid or
        // no vertex is found.
        Enable(slabShapeEditor);
        var closestVertex = GetSlabVertex(testPoint);

        if (closestVertex == null) {
            return null;
        }

        return closestVertex.Position;
    }

    private void Enable(SlabShapeEditor slabShapeEditor) 
    {
        // Enabling happens only once. Outside a transaction it is wrapped in its own transaction,
        // because Revit allows model changes only within one.
        if (!slabShapeEditor.IsEnabled) {
            if (Document.IsModifiable) {
                EnableSlabShapeEditorWithoutTrans(slabShapeEditor);
            }
            else {
                EnableSlabShapeEditorWithTrans(slabShapeEditor);
            }
        }
    }

    private void EnableSlabShapeEditorWithTrans(SlabShapeEditor slabShapeEditor) 
    {
        using Transaction t = new Transaction(Document);
        t.Start("for undo shape");
        EnableSlabShapeEditorWithoutTrans(slabShapeEditor);
        t.Commit();
    }

    private void EnableSlabShapeEditorWithoutTrans(SlabShapeEditor slabShapeEditor) 
    {
        slabShapeEditor.Enable();
        // Regenerating after Enable lets later reads in the same transaction see the editor's
        // vertices.
        Document.Regenerate();
    }

    public IList<Curve> GetFlatCurves() 
    {
        if (!IsElemValid()) {
            return new List<Curve>();
        }
        // Top-face references are resolved to geometry, and objects that are not faces are
        // dropped. Edges are deduplicated in a HashSet before being flattened, and null curves are
        // removed.
        var faces = HostObjectUtils.GetTopFaces(_topoSolid).Select(_topoSolid.GetGeometryObjectFromReference);
        var edges = faces.Where(x => x is Face).Cast<Face>().ToList().SelectMany(GetEdges)
            .ToHashSet();
        var elementSketches = GeomUtils.FlatCurves(edges.Select(s => s.AsCurve()).ToList()).Where(x => x != null);
        return elementSketches.ToList();
    }

    public double GetDefaultElevation() 
    {
        return _sketchManager.GetSketchElevation();
    }

    public IList<ITopoPoint> GetCornerOrEdgePoints(IList<ITopoPoint> topoPoints) 
    {
        using SlabShapeEditor slabShapeEditor = InitPointsTree();
        List<SlabShapeVertexType> types = new List<SlabShapeVertexType>
        {
            SlabShapeVertexType.Corner,
            SlabShapeVertexType.Edge
        };
        return topoPoints.Select(s => (s, s.XYZPoint))
            .Where(x => IsType(x.XYZPoint, types))
            .Select(s => s.s).ToList();
    }

    public bool IsBoundaryPoint(XYZ point)
    {
        if (!IsElemValid()) return false;
        using SlabShapeEditor slabShapeEditor = InitPointsTree();
        return IsType(point, new List<SlabShapeVertexType> { SlabShapeVertexType.Corner, SlabShapeVertexType.Edge });
    }

    public Mesh GetTriangleMeshUnder(XYZ origin, XYZ direction)
    {
        return GeomUtils.GetTriangleMeshUnder(GetTopMeshes(), origin, direction);
    }

    /// <summary>
    /// The host draws the toposolid itself; there is no preview data to push.
    /// </summary>
    public void UpdateVisualisationData()
    {
    }

    public double GetMinDistanceBetweenPoints() 
    {
        // The short-curve tolerance is reported as the minimum spacing between points.
        return _shortCurveTolerance;
    }

    public void DeletePointsWithoutSketchModifying(IList<XYZ> pointsToDelete) {
        // Which deletion path runs depends on the delegate assigned to this property; if it is
        // null, the call does nothing.
        DeletePointsWithoutSketchModifyingMethod?.Invoke(pointsToDelete);

    }

    /// <summary>
    /// Follows the same snapshot, re-add, delete and crease-restore sequence as
    /// DeleteInnerPointsThrowSketch, but applied to every given point with a deletion that keeps
    /// the sketch.
    /// </summary>
    private void DeletePointsWithoutSketchModifyingThrowSketch(IList<XYZ> pointsToDelete) 
    {
        var creasesBeforeDeleteFromTopographyPoint = GetCreases();
        var currentPoints = GetPoints();
        var allPointsBeforeDelete = (GetPoints() as IEnumerable<XYZ>).Concat(pointsToDelete).ToList();
        var deletedPointsCandidates = _pointsComparer.GetMissed
            (allPointsBeforeDelete, currentPoints, false, 0.000001);
        TryToAddPointsInsideMain(deletedPointsCandidates);
        _sketchManager.DeletePointsWithoutSketchModifying(pointsToDelete);
        FindAndReinsertMissedCreases(deletedPointsCandidates,creasesBeforeDeleteFromTopographyPoint);
    }

    private void DeletePointsWithoutSketchModifyingThrowAPI(IList<XYZ> pointsToDelete) 
    {
        DeleteInnerPointsWithAPI(pointsToDelete);
    }

    public IList<CurveLoop> GetSketchCurveLoops() 
    {
        if (!IsElemValid()) {
            return new List<CurveLoop>();
        }
        return _sketchManager.GetSketchCurveLoops();
    }

    private IList<Edge> GetEdges(Face face) 
    {
        IEnumerable<EdgeArray> allEdges = face.EdgeLoops
            .Cast<EdgeArray>();

        return allEdges.SelectMany(s => s.Cast<Edge>()).ToList();
    }

    public void ElevateAllPoints(double finalOffset) 
    {
        // Offsets whose magnitude is below 0.000001 are treated as zero and leave the vertices
        // untouched.
        if (Math.Abs(finalOffset) < 0.000001) 
        {
            return;
        }
        double baseElevation = CalculateBaseElevation();
        using SlabShapeEditor slabShapeEditor = _topoSolid.GetSlabShapeEditor();
        Enable(slabShapeEditor);
        // Vertices are copied to a list before modification. Each new Z is Z minus base plus
        // finalOffset; for example, base 10, vertex Z 12 and offset 3 give 5.
        foreach (SlabShapeVertex vertex in slabShapeEditor.SlabShapeVertices.Cast<SlabShapeVertex>().ToList()) {
            slabShapeEditor.ModifySubElement(vertex, vertex.Position.Z - baseElevation + finalOffset);
        }

    }

    #endregion
    #region Protected methods

    protected void AddPointsByModifyCurrentOrCreateNew(IList<XYZ> points) 
    {
        if (!IsElemValid()) {
            return;
        }
        // The mode comes from the AddCreationModeMethod delegate, and any value other than Modify
        // or New throws.
        switch (AddCreationModeMethod(points)) {
            case PreviewCreationMode.Modify:
                AddPointsByModify(points);
                break;
            case PreviewCreationMode.New:
                AddPointsByRebuild(points);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private PreviewCreationMode GetAddPointsModeForSingleAdding(IList<XYZ> points) 
    {
        // Modify is chosen only for an element with more than 20 points, fewer than 100 new
        // points, and every point inside the top faces. For example, 50 existing points plus 10
        // inside points gives Modify, while 15 existing points gives New.
        if (GetPoints().Count > 20 && points.Count < 100 && AreAllPointsInside(points))
        {
            return PreviewCreationMode.Modify;
        }
        return PreviewCreationMode.New;
    }

    private bool AreAllPointsInside(IList<XYZ> points) 
    {
        IList<Face> topFaces = GetTopFaces();
        IList<double?> points2D = _pointsAligner.Align(points, topFaces);
        // The aligner yields a null entry for a point it cannot place on the top faces, and a
        // single null is enough to force a rebuild.
        return points2D.All(s => s.HasValue);
    }

    #endregion
}
