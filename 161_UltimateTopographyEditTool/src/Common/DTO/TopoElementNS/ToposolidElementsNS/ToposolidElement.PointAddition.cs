/*
 * Moves, adds and rebuilds points of a Revit toposolid and keeps the shared point collector,
 * sketch and creases in step with it. Moving deletes the chosen points, then re-adds them at their
 * shifted positions through the configured add strategy; if the element is no longer valid, it
 * instead builds a new toposolid from the shifted points plus the rest. Creation is wrapped in its
 * own transaction only when no outer one is open. When the failure preprocessor reports a slab
 * shape editor failure, the element is rebuilt from a topography and the collector is reconciled
 * with the new vertices.
 */
using UltimateTopographyEditTool.Common.Values;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ConvexHullNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.ToposolidFailurePreProcessorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.OverrideSettingsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsComparerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ReferenceToposolidCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS.SketchManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsDeleterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Common.DTO.TopoElementNS.ToposolidElementsNS
{
    internal partial class ToposolidElement : ITopoElement
    {
        #region Public methods
        public void MovePoints(IList<ITopoPoint> points, XYZ vector)
        {
            List<XYZ> movedPoints;
            // The points are removed before anything is added, so the validity check below sees
            // the element as it stands after the deletion.
            DeleteTopoPointsMain(points);
            var pointsXYZ = points.Select(s => s.XYZPoint).ToList();
            // Each point is shifted by the same vector, e.g. (10, 5, 2) plus (1, 0, -0.5) gives
            // (11, 5, 1.5).
            var movedPointsXYZ = pointsXYZ.Select(s => s + vector).ToList();

            if (IsElemValid())
            {
                AddPointsMain(movedPointsXYZ);
                return;
            }

            // With no valid element to edit, the new element is built from the shifted points
            // together with every collected point that was not moved.
            var otherPoints = _topoPointsCollector.GetAllPoints().Except(points);

            var otherPointsXYZ = otherPoints.Select(s => s.XYZPoint).ToList();
            movedPoints = movedPointsXYZ.Concat(otherPointsXYZ).ToList();
            TryToCreateNewElemFromPoints(movedPoints);
        }

        public void TryToCreateNewElem(
            IList<ITopoPoint> pointsToAdd)
        {
            var xyzPoints = pointsToAdd.Select(s => s.XYZPoint).ToList();
            TryToCreateNewElemFromPoints(xyzPoints);
        }
        #endregion

        #region Common methods

        private void TryToCreateNewElemFromPoints(IList<XYZ> points)
        {
            try
            {
                using (Transaction t = new(Document))
                {
                    SetFailurePreprocessorForTransaction(t);
                    // When the document is already modifiable, an outer transaction is open, so
                    // this one is neither started nor committed and the creation joins the outer
                    // transaction.
                    var elemModifiable = Document.IsModifiable;

                    if (!elemModifiable)
                    {
                        t.Start("New topography");
                    }

                    _topoSolid = _referenceToposolidCreator.CreateFromPoints(Document, points);
                    SetPropertiesToNewToposolid();

                    if (!elemModifiable)
                    {
                        t.Commit();
                    }

                    // The preprocessor attached above sets this flag. While it is clear, the new
                    // element is kept. When it is set, control leaves the using block and falls
                    // through to the rebuild.
                    if (!_toposolidFailurePreProcessor.IsSlabShapeEditorFailed)
                    {
                        return;
                    }
                }

                RebuildToposolidFromToposurface(points);
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void SetPropertiesToNewToposolid()
        {
            // The cached id is what AddPointsByRebuild later deletes the element by.
            _id = _topoSolid.Id;
            _sketchManager.Init(_topoSolid);
            IoCContainer.InterfaceManager.SetIniTopoSettings(_topoSolid.Id);
            _overrideSettingsManager.SetTopoForSettings(this);
        }

        private void RebuildToposolidFromToposurface(IList<XYZ> points)
        {
            // An element that is still valid is deleted first, so it is replaced rather than
            // duplicated.
            if (IsElemValid())
            {
                DeleteTopoElement();
            }

            using (Transaction t2 = new(Document))
            {
                SetFailurePreprocessorForTransaction(t2);

                t2.Start("New topography 2");
                _topoSolid = _referenceToposolidCreator.CreateFromTopography(points);
                // The collector is reconciled inside the same transaction, because doing so
                // creates and deletes point elements in the document.
                ResetTopoPointsFromToposolid();
                t2.Commit();
                // Properties are applied only after the commit, once the rebuilt element exists in
                // the document.
                SetPropertiesToNewToposolid();
            }
        }

        private void ResetTopoPointsFromToposolid()
        {
            using var slabShapeEditor = _topoSolid.GetSlabShapeEditor();
            Enable(slabShapeEditor);
            var points = _topoPointsCollector.GetAllPoints();
            var vertexes = slabShapeEditor.SlabShapeVertices.Cast<SlabShapeVertex>().ToList();
            var topoPoints = new List<ITopoPoint>();

            foreach (var vertex in vertexes)
            {
                // Each vertex is matched to a collected point by position. A vertex with no match
                // gets a newly created point, which is also registered with the collector.
                var pt = _topoPointsCollector.GetTopoPointByPoint(vertex.Position);

                if (pt == null)
                {
                    pt = _topoPointsFactory.GetTopoPoint(Document, vertex.Position);
                    _topoPointsCollector.Add(new List<ITopoPoint> { pt });
                }

                topoPoints.Add(pt);
            }

            // Collected points that match no vertex are removed from both the document and the
            // collector. For example, if the collector held A, B and C and the vertices match A, B
            // and a new D, then C is deleted and D is added.
            var toDelete = points.Except(topoPoints).ToList();
            _topoPointsDeleter.Delete(Document, toDelete);
            _topoPointsCollector.Remove(toDelete);
        }
        #endregion

        #region Abstract methods

        public bool IsElemValid()
        {
            // All three checks are needed: a null field, a deleted element and an invalid id each
            // count as no element.
            return _topoSolid != null &&
                   _topoSolid.IsValidObject &&
                   !_topoSolid.Id.Equals(ElementId.InvalidElementId);
        }

        public void AddPointsMain(
            IList<XYZ> points)
        {
            // When no add strategy has been assigned, adding points does nothing.
            if (AddPointsMethod == null)
            {
                return;
            }

            AddPointsMethod(points);
        }
        #endregion

        #region Private Methods

        protected void AddPointsModifyCurrent(
            IList<XYZ> points)
        {
            // Modifying requires an existing valid element. Otherwise the points are dropped
            // silently.
            if (!IsElemValid())
            {
                return;
            }

            AddPointsByModify(points);
        }

        private void AddPointsByRebuild(
            IList<XYZ> points)
        {
            var iniPoints = GetPoints();
            var allPoints = iniPoints.Concat(points).ToList();
            var id = _id;
            // Creases are captured as lines before the delete, because the new element would not
            // carry them over.
            var creases = GetCreases();
            var creaseLines = creases.Select(s => s.Line).ToList();
            DeleteById(id);
            // Crease lines are inserted after the terrain is recreated from all points.
            TryToCreateNewElemFromPoints(allPoints);
            InsertLinesAsCreases(creaseLines);
        }

        private void AddPointsByModify(
            IList<XYZ> points)
        {
            // Points that could not be placed inside the current boundary come back here. When
            // there are none, the sketch is left unchanged.
            IList<XYZ> notAdded = TryToAddPointsInsideMain(points);

            if (!notAdded.Any())
            {
                return;
            }

            AddPointsThrowConvexHull(notAdded);
        }

        private void AddPointsThrowConvexHull(
            IList<XYZ> points)
        {
            var iniPoints = GetPoints();
            var pointsNew = points.Concat(iniPoints).ToList();
            // The hull is taken over the new and existing points together, so the widened boundary
            // encloses both.
            var convexHullPoints = _convexHullCreator.Get(Document, pointsNew);
            var convexHullBoundaries = convexHullPoints.Select(_sketchManager.ElevatePointToSketchLevel).ToList();
            var sketchCurves = ConnectPointsToLines(convexHullBoundaries);
            // The points and creases are snapshotted just before the sketch change, so that
            // whatever the change drops can be detected.
            var iniPoints2 = GetPoints();
            var iniCreases = GetCreases();
            _sketchManager.ModifySketch(sketchCurves.ToList());

            // The new points are re-added, and so are the points that the sketch change dropped.
            var missedPoints = _pointsComparer.GetMissed(iniPoints2, pointsNew,
                true, Tolerance.MicroscopicLength);
            // A second comparison, between the points left after the sketch change and the
            // snapshot at the same tolerance, adds the points the change itself lost.
            var pointsAfterSketch = GetPoints();
            missedPoints = missedPoints.Concat(_pointsComparer.GetMissed(pointsAfterSketch, iniPoints2,
                true, Tolerance.MicroscopicLength)).ToList();

            // Creases touching the missed points are restored before the points are added back
            // inside the new boundary.
            FindAndReinsertMissedCreases(missedPoints, iniCreases);
            TryToAddPointsInsideMain(missedPoints);
        }

        private void FindAndReinsertMissedCreases(IList<XYZ> missedPoints, IList<EnvCrease> iniCreases)
        {
            // Only original creases connected to a missed point are turned back into lines. If
            // there are none, no insertion happens.
            var missedLines = GetCreasesConnectedToPointsAsLines(missedPoints, iniCreases);

            if (!missedLines.Any())
            {
                return;
            }

            InsertLinesAsCreases(missedLines);
        }
        #endregion
    }
}
