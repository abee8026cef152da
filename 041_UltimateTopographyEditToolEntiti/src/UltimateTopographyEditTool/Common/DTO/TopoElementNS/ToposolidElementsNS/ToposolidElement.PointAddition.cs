/*
 * Moves, adds and rebuilds the points of a Revit toposolid, either by editing the current element
 * in place or by creating a replacement from a point list. MovePoints and AddPointsMain send
 * points through the AddPointsMethod delegate. When the element is no longer valid, or a rebuild
 * is chosen, the code creates a new toposolid instead. Every new toposolid goes through
 * SetPropertiesToNewToposolid, which rebinds _id, the settings and the sketch manager. If the
 * failure preprocessor reports that the slab shape editor failed, the code falls back to building
 * the toposolid from a toposurface and then resyncs the tracked points with the solid's vertices.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS.TopoSketcherNSSubbordinate;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ConvexHullNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.ToposolidFailurePreProcessorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.GetHostTopoLevelElevationOption.ElevationSchemeNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.OverrideSettingsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsComparerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ReferenceToposolidCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS.SketchManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsDeleterNS;
using UltimateTopographyEditTool.Entities.Common;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Common.DTO.TopoElementNS.ToposolidElementsNS;

internal partial class ToposolidElement : ITopoElement
{
    public void MovePoints(IList<ITopoPoint> points, XYZ vector)
    {
        // The moved points are deleted first and re-added at their new positions. If the element
        // is still valid after that deletion, only the moved points need adding; otherwise the
        // whole point set is rebuilt.
        DeleteTopoPointsMain(points);

        var initialPoints = points.Select(s => s.XYZPoint).ToList();
        // Each point is shifted by the same vector, e.g. (1,2,3) plus (0,0,0.5) gives (1,2,3.5).
        var newPoints = initialPoints.Select(s => s + vector).ToList();

        if (IsElemValid())
        {
            AddPointsMain(newPoints);
            return;
        }

        // The moved points are excluded so they are not included twice, once at their old position
        // and once at their new one.
        var notChangedPoints = _topoPointsCollector.GetAllPoints()
            .Except(points)
            .Select(s => s.XYZPoint)
            .ToList();

        var allNewPoints = newPoints.Concat(notChangedPoints).ToList();

        TryToCreateNewElemFromPoints(allNewPoints);
    }

    public void TryToCreateNewElem(IList<ITopoPoint> pointsToAdd)
    {
        var points = pointsToAdd.Select(s => s.XYZPoint).ToList();
        TryToCreateNewElemFromPoints(points);
    }

    private void TryToCreateNewElemFromPoints(IList<XYZ> points)
    {
        try
        {
            using (var topoSolidTransaction = new Transaction(Document))
            {
                SetFailurePreprocessorForTransaction(topoSolidTransaction);

                // The transaction is only started and committed when no other transaction is
                // already open. Otherwise the work joins the caller's open transaction.
                var docIsModifiable = Document.IsModifiable;
                if (!docIsModifiable)
                {
                    topoSolidTransaction.Start(nameof(TryToCreateNewElemFromPoints));
                }

                _topoSolid = _referenceToposolidCreator.CreateFromPoints(Document, points);
                SetPropertiesToNewToposolid();

                if (!docIsModifiable)
                {
                    topoSolidTransaction.Commit();
                }

                // The fallback runs only after the using block has disposed the first transaction.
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
        // _id is updated to the new element. AddPointsByRebuild relies on this, so it saves the
        // old id before calling the creator.
        _id = _topoSolid.Id;

        _overrideSettingsManager.SetTopoForSettings(this);
        _sketchManager.Init(_topoSolid);
        IoCContainer.InterfaceManager.SetIniTopoSettings(_topoSolid.Id);
    }

    private void RebuildToposolidFromToposurface(IList<XYZ> points)
    {
        // The current element, if it still exists, is removed so the rebuilt one replaces it
        // rather than sitting beside it.
        if (IsElemValid())
        {
            DeleteTopoElement();
        }

        using var topoSolidTransaction = new Transaction(Document);
        SetFailurePreprocessorForTransaction(topoSolidTransaction);

        _topoSolid = _referenceToposolidCreator.CreateFromTopography(points);
        SetPropertiesToNewToposolid();
        ResetTopoPointsFromToposolid();

        topoSolidTransaction.Start(nameof(RebuildToposolidFromToposurface));
        topoSolidTransaction.Commit();
    }

    private void ResetTopoPointsFromToposolid()
    {
        // The editor is disposed at the end of the method by the using declaration.
        using var slabShapeEditor = _topoSolid.GetSlabShapeEditor();
        Enable(slabShapeEditor);

        // This snapshot is taken before any points are created, so newly created points can never
        // land in the deletion set.
        var allPoints = _topoPointsCollector.GetAllPoints();

        var vertices = slabShapeEditor.SlabShapeVertices.Cast<SlabShapeVertex>().ToList();
        var modifiedPoints = new List<ITopoPoint>();

        foreach (var vertex in vertices)
        {
            // A vertex reuses a tracked point found at its position. Only vertices with no match
            // get a new point, which is added to the collector.
            var point = _topoPointsCollector.GetTopoPointByPoint(vertex.Position);
            if (point is null)
            {
                point = _topoPointsFactory.GetTopoPoint(Document, vertex.Position);

                _topoPointsCollector.Add(new List<ITopoPoint> { point });
            }

            modifiedPoints.Add(point);
        }

        // Tracked points that no longer match any vertex of the rebuilt solid are dropped from the
        // collector and deleted from the document.
        var deletedPoints = allPoints.Except(modifiedPoints).ToList();

        _topoPointsCollector.Remove(deletedPoints);
        _topoPointsDeleter.Delete(Document, deletedPoints);
    }

    public bool IsElemValid()
    {
        // Valid means three things: the reference exists, the Revit object is still alive, and the
        // id is real.
        return _topoSolid is not null && _topoSolid.IsValidObject && _topoSolid.Id.Equals(ElementId.InvalidElementId) is false;
    }

    public void AddPointsMain(IList<XYZ> points)
    {
        // If no add strategy is assigned, this call does nothing.
        AddPointsMethod?.Invoke(points);
    }

    protected void AddPointsModifyCurrent(IList<XYZ> points)
    {
        // An invalid element is skipped silently, so the points are not added.
        if (!IsElemValid())
        {
            return;
        }

        AddPointsByModify(points);
    }

    private void AddPointsByRebuild(IList<XYZ> points)
    {
        var allPoints = GetPoints().Concat(points).ToList();
        // The old id and crease lines are captured before the rebuild, because
        // TryToCreateNewElemFromPoints replaces _topoSolid and _id.
        var compareId = _id;
        var toCompareCreases = GetCreases().Select(s => s.Line).ToList();

        TryToCreateNewElemFromPoints(allPoints);
        InsertLinesAsCreases(toCompareCreases);
        DeleteById(compareId);
    }

    private void AddPointsByModify(IList<XYZ> points)
    {
        // Points that cannot be added inside the current shape are handled by expanding the sketch
        // boundary.
        var notAddedPoints = TryToAddPointsInsideMain(points);
        if (!notAddedPoints.Any())
        {
            return;
        }

        AddPointsThrowConvexHull(notAddedPoints);
    }

    private void AddPointsThrowConvexHull(IList<XYZ> points)
    {
        var iniPoints = GetPoints();
        var allPoints = points.Concat(iniPoints).ToList();
        // The hull of both the old and the new points becomes the new boundary, with each hull
        // point raised to the sketch level.
        var allExtendedPoints = _convexHullCreator.Get(Document, allPoints).Select(_sketchManager.ElevatePointToSketchLevel).ToList();

        var curveLoops = ConnectPointsToLines(allExtendedPoints);
        // Creases are read before the sketch changes, so those lost in the edit can be found
        // again.
        var iniCreases = GetCreases();

        _sketchManager.ModifySketch(curveLoops.ToList());

        var nextAllPoints = GetPoints();
        // After the sketch edit, the intended points are compared with the element's points to
        // six-digit precision. The comparer's missed points are then added back inside the shape.
        var missedPoints = _pointsComparer.GetMissed(nextAllPoints, allPoints, false, PointsComparerConstants.PointPrecision6);

        TryToAddPointsInsideMain(missedPoints);

        FindAndReinsertMissedCreases(missedPoints, iniCreases);
    }

    private void FindAndReinsertMissedCreases(IList<XYZ> missedPoints, IList<EnvCrease> iniCreases)
    {
        // Only creases connected to the re-added points are restored, and nothing is done when
        // there are none.
        var missedCreases = GetCreasesConnectedToPointsAsLines(missedPoints, iniCreases);
        if (!missedCreases.Any())
        {
            return;
        }

        InsertLinesAsCreases(missedCreases);
    }
}
