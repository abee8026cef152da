/*
 * Edits a toposolid's slab shape: it removes interior points through the sketch or the API, turns
 * on the shape editor when needed, reads top-face edges as flattened curves, sorts vertices by
 * type, shifts all vertex heights and picks between modifying and rebuilding when points are
 * added. The sketch-based deletions share one sequence: take a snapshot of points and creases, let
 * the sketch manager delete, compare the result with the snapshot, then re-add the missed points
 * and creases. Enable must run before vertices are read or changed, and it opens its own
 * transaction only when the document is not already modifiable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using SlabShapeEditor = Autodesk.Revit.DB.SlabShapeEditor;
using SlabShapeVertexType = Autodesk.Revit.DB.SlabShapeVertexType;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsComparerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS.SketchManagerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsAlignManagerNS.PointsAlignerNS;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Common.DTO.TopoElementNS.ToposolidElementsNS
{
    internal partial class ToposolidElement : ITopoElement
    {
        /// <summary>
        /// Only points off the sketch border are deleted here; border points are returned untouched
        /// so the caller can handle them, and with no inner points nothing is changed.
        /// </summary>
        private IList<XYZ> DeleteInnerPointsThrowSketch(IList<XYZ> points)
        {
            var (pointsInside, borderPoints) = SortPoints(points);
            if(pointsInside.Any() is false)
                return borderPoints;
            // The snapshots must be taken before the sketch manager deletes, because the
            // comparison below measures the rebuilt element against them.
            var oldCreases = GetCreases();
            var oldPoints = GetPoints();
            _sketchManager.DeleteInnerPoints(pointsInside);
            // The deleted points are added back into the expected set so the comparer reports only
            // points lost unintentionally, which are then re-added together with the old creases.
            var desiredPoints = GetPoints().Concat(pointsInside).ToList();
            var missed = _pointsComparer.GetMissed(desiredPoints, oldPoints);
            
            TryToAddPointsInsideMain(missed);
            FindAndReinsertMissedCreases(missed, oldCreases);
            return borderPoints;
        }

        /// <summary>
        /// Returns the inner points first and the border points second; inner means every input
        /// point the sketch manager did not report as a border point.
        /// </summary>
        private (IList<XYZ>, IList<XYZ>) SortPoints(IList<XYZ> allPoints)
        {
            var borderPoints = _sketchManager.GetBorderPoints(allPoints);
            return (allPoints.Except(borderPoints).ToList(), borderPoints);
        }

        private void DeleteTopoElement()
        {
            using var transaction = new Transaction(Document);
            // The failure preprocessor is attached before Start so warnings raised by the deletion
            // go through it.
            SetFailurePreprocessorForTransaction(transaction);
            transaction.Start("Remove element");
            Document.Delete(_topoSolid.Id);
            transaction.Commit();
        }

        private bool IsCurveLoopValid(CurveLoop curveLoop)
        {
            if (curveLoop == null)
                return false;
            if(curveLoop.Any() is false)
                return false;
            try
            {
                // One valid loop should come back as exactly one loop; any other count or any
                // exception counts as invalid.
                return ExporterIFCUtils.ValidateCurveLoops([curveLoop], XYZ.BasisZ).Count == 1;
            }
            catch
            {
                return false;
            }
        }

        private bool IsType(XYZ point, IList<SlabShapeVertexType> types)
        {
            var result = GetSlabVertex(point);
            // A point with no matching slab vertex is treated as not of any requested type.
            if(result == null)
                return false;
            return types.Contains(result.VertexType);
        }

        public XYZ? GetClosestPoint(XYZ testPoint)
        {
            if(IsElemValid() is false)
                return null;
            using var slabShapeEditor = _topoSolid.GetSlabShapeEditor();
            // The editor is enabled before the lookup, and the using declaration disposes it when
            // the method returns.
            Enable(slabShapeEditor);
            var slabShapeVertex = GetSlabVertex(testPoint);
            if(slabShapeVertex == null)
                return null;
            return slabShapeVertex.Position;
        }

        private void Enable(SlabShapeEditor slabShapeEditor)
        {
            if (slabShapeEditor.IsEnabled)
                return;
            // Enabling changes the document, so inside an open transaction it runs directly;
            // otherwise it is wrapped in its own transaction.
            if (Document.IsModifiable)
                EnableSlabShapeEditorWithoutTrans(slabShapeEditor);
            else
                EnableSlabShapeEditorWithTrans(slabShapeEditor);
        }

        private void EnableSlabShapeEditorWithTrans(SlabShapeEditor slabShapeEditor)
        {
            using var transaction = new Transaction(Document);
            transaction.Start("Enable slab shape editor");
            EnableSlabShapeEditorWithoutTrans(slabShapeEditor);
            transaction.Commit();
        }

        private void EnableSlabShapeEditorWithoutTrans(SlabShapeEditor slabShapeEditor)
        {
            slabShapeEditor.Enable();
            // Regenerate makes the enabled shape visible to later reads in the same transaction.
            Document.Regenerate();
        }

        public IList<Curve> GetFlatCurves()
        {
            if (IsElemValid() is false)
                return new List<Curve>();

            // Top-face references are resolved to geometry, non-face objects are dropped, and
            // their edges are gathered into a set so repeated Edge objects are counted once.
            var sourceEdges = HostObjectUtils.GetTopFaces(_topoSolid).
                Select(_topoSolid.GetGeometryObjectFromReference).
                Where(x => x is Face).
                Cast<Face>().
                ToList().
                SelectMany(GetEdges).
                ToHashSet();

            var planarEdges = sourceEdges.Select(_ => _.AsCurve()).ToList();
            var flatEdges = GeomUtils.FlatCurves(planarEdges);
            // FlatCurves can yield null entries; these are removed before returning.
            var resultEdges = flatEdges.Where(_ => _ != null).ToList();
            return resultEdges;
        }

        public double GetDefaultElevation()
        {
            return _sketchManager.GetSketchElevation();
        }

        public IList<ITopoPoint> GetCornerOrEdgePoints(IList<ITopoPoint> topoPoints)
        {
            using var slabShapeEditor = InitPointsTree();
            var slabShapeVertexTypes = new List<SlabShapeVertexType>
            {
                SlabShapeVertexType.Corner, SlabShapeVertexType.Edge
            };
            // Keeps only points whose matching vertex is a corner or an edge vertex; interior and
            // unmatched points are dropped, and input order is preserved.
            return topoPoints
                .Select(s=> (s, s.XYZPoint))
                .Where(x => IsType(x.XYZPoint, slabShapeVertexTypes))
                .Select(s => s.s)
                .ToList();
        }

        public double GetMinDistanceBetweenPoints()
        {
            return _shortCurveTolerance;
        }

        public void DeletePointsWithoutSketchModifying(IList<XYZ> pointsToDelete)
        {
            // Runs whichever strategy is assigned to the delegate, sketch-based or API-based; when
            // none is assigned the call does nothing.
            if (DeletePointsWithoutSketchModifyingMethod == null)
                return;
            DeletePointsWithoutSketchModifyingMethod(pointsToDelete);
        }

        private void DeletePointsWithoutSketchModifyingThrowSketch(IList<XYZ> pointsToDelete)
        {
            var oldPoints = GetPoints();
            var oldCreases = GetCreases();
            _sketchManager.DeletePointsWithoutSketchModifying(pointsToDelete);
            // Same snapshot-and-compare sequence as the inner-point deletion, but every requested
            // point is deleted, with no border split.
            var desiredPoints = GetPoints().Concat(pointsToDelete).ToList();
            var missed = _pointsComparer.GetMissed(desiredPoints, oldPoints);
            
            TryToAddPointsInsideMain(missed);
            FindAndReinsertMissedCreases(missed, oldCreases);
        }

        private void DeletePointsWithoutSketchModifyingThrowAPI(IList<XYZ> pointsToDelete)
        {
            DeleteInnerPointsWithAPI(pointsToDelete);
        }

        public IList<CurveLoop> GetSketchCurveLoops()
        {
            if (IsElemValid() is false)
                return new List<CurveLoop>();
            return _sketchManager.GetSketchCurveLoops();
        }

        private IList<Edge> GetEdges(Face face)
        {
            var edgeLoops = face.EdgeLoops.Cast<EdgeArray>();
            return edgeLoops.SelectMany(s=> s.Cast<Edge>()).ToList();
        }
        
        public void ElevateAllPoints(double finalOffset)
        {
            // Offsets smaller than 1e-6 in magnitude are ignored.
            if(Math.Abs(finalOffset) < 1e-6) return;
            var base_elevation = CalculateBaseElevation();
            using var slabShapeEditor = _topoSolid.GetSlabShapeEditor();
            Enable(slabShapeEditor);
            var slabShapeVertices = slabShapeEditor.SlabShapeVertices.Cast<SlabShapeVertex>().ToList(); // create new list, because after changing the elevation the indexes are changed
            foreach(var slabShapeVertex in slabShapeVertices)
                slabShapeEditor.ModifySubElement(slabShapeVertex, slabShapeVertex.Position.Z - base_elevation + finalOffset);
        }

        protected void AddPointsByModifyCurrentOrCreateNew(IList<XYZ> points)
        {
            if(IsElemValid() is false) return;
            // The mode is chosen by the assigned delegate; any value other than Modify or Rebuild
            // throws.
            var addPointsMode = AddCreationModeMethod(points);
            switch (addPointsMode)
            {
                case PreviewCreationMode.Modify: 
                    AddPointsByModify(points);
                    break;
                case PreviewCreationMode.Rebuild:
                    AddPointsByRebuild(points);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private PreviewCreationMode GetAddPointsModeForSingleAdding(IList<XYZ> points)
        {
            // Modify needs more than three existing points, fewer than five new ones and all of
            // them inside the top faces; for example 4 existing and 4 inside points give Modify,
            // while 5 new points give Rebuild.
            if(GetPoints().Count > 3 && points.Count < 5 && AreAllPointsInside(points))
                return PreviewCreationMode.Modify;
            return PreviewCreationMode.Rebuild;
        }

        private bool AreAllPointsInside(IList<XYZ> points)
        {
            var facesSet = GetTopFaces();
            // A point counts as inside when the aligner returns a value for it on the top faces;
            // with an empty list All returns true.
            var pointsAlign = _pointsAligner.Align(points, facesSet);
            return pointsAlign.All(x => x.HasValue);
            
        }
    }
}
