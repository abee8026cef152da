/*
 * Reconciles an existing toposolid's points with the points of a reference sketch. ModifyPoints
 * reads the sketch points and the solid's current points. It deletes the non-corner points that
 * the comparer reports as missed, and does this before any transaction opens. Inside a single
 * transaction it then checks elevation, re-aligns the kept corner points to the reference top
 * faces, adds new points and moves matched existing points to their target heights. A failure
 * preprocessor is attached to that transaction, and its IsSlabShapeEditorFailed flag, read after
 * commit, is the method's result.
 */
namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS.FinishToposolidModifierNS;

using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using CommonToolsNS.FailureProcessorsNS.ToposolidFailurePreProcessorNS;
using CommonToolsNS.PointsComparerNS;
using CommonToolsNS.TopoPointNS;
using CommonToolsNS.TopoPointNS.TopoPointsFactoryNS;
using CommonToolsNS.ToposolidElevationManagerNS;
using CommonToolsNS.TopoSolidsAlignerNS;
using CommonToolsNS.XYZComparerNS;
using Common.DTO.TopoElementNS;
using MainSelectionProviderNS;
using StartModeNS.PointsAlignManagerNS.PointsAlignerNS;

internal class FinishToposolidModifier : IFinishToposolidModifier
{
    private readonly IPointsComparer _pointsComparer;
    private readonly IPointsAligner _pointsAligner;
    private readonly IToposolidFailurePreProcessor _toposolidFailurePreProcessor;
    private readonly IRTreeXYZComparer _rTreeXyzComparer;
    private readonly ITopoSolidsAligner _topoSolidsAligner;
    private readonly IToposolidElevationManager _toposolidElevationManager;
    private readonly ITopoPointsFactory _topoPointsFactory;
    /// <summary>
    /// Set by Initialise from the element passed to ModifyPoints. The helpers that resolve elements
    /// and topo points read it, so Initialise must run before any of them.
    /// </summary>
    private Document _doc = null!;

    public FinishToposolidModifier(
        IPointsComparer pointsComparer,
        IPointsAligner pointsAligner,
        IToposolidFailurePreProcessor toposolidFailurePreProcessor,
        IRTreeXYZComparer rTreeXyzComparer,
        ITopoSolidsAligner topoSolidsAligner,
        IToposolidElevationManager toposolidElevationManager,
        ITopoPointsFactory topoPointsFactory)
    {
        _pointsComparer = pointsComparer;
        _pointsAligner = pointsAligner;
        _toposolidFailurePreProcessor = toposolidFailurePreProcessor;
        _rTreeXyzComparer = rTreeXyzComparer;
        _topoSolidsAligner = topoSolidsAligner;
        _toposolidElevationManager = toposolidElevationManager;
        _topoPointsFactory = topoPointsFactory;
    }

    public bool ModifyPoints(ITopoElement topoSolidElement, ReferenceGeometry referenceGeometry)
    {
        Initialise(topoSolidElement);

        IList<XYZ>? allPoints = referenceGeometry.AllPointsInsideSketch;

        IList<XYZ> iniPoints = GetPointsFromToposolid(topoSolidElement);

        IList<XYZ> missedPoints = GetMissedPoints(allPoints, iniPoints);

        // Missed points that the element reports as corners are not deleted. Inside the
        // transaction they get new elevations from ChangePointsElevation instead.
        IList<XYZ> cornerPoints = GetCornerPoints(topoSolidElement, missedPoints);

        List<XYZ> pointsToDelete = missedPoints
            .Except(cornerPoints)
            .ToList();

        // This deletion runs before the transaction below is created, so it is not part of the
        // "Modify topo" transaction.
        DeleteOrModifyPointsWithoutSketchModifying(topoSolidElement, pointsToDelete);

        using Transaction trans = new(topoSolidElement.Document);
        // The preprocessor is attached before Start. Its IsSlabShapeEditorFailed flag is read
        // after Commit and becomes the return value.
        SetFailureProcessor(trans);
        
        trans.Start("Modify topo");

        CheckForElevationModification(topoSolidElement, allPoints);

        ChangePointsElevation(cornerPoints, referenceGeometry, topoSolidElement);

        // New points are compared against iniPoints, the list read before the deletion. The
        // comparer gets the full Epsilon here, not the tenth used for missed points.
        IList<XYZ> pointsToAdd = GetNewPoints(allPoints, iniPoints);

        topoSolidElement.TryToAddPointsInsideMain(pointsToAdd);

        // Points just added are excluded, so only points that already existed are moved to a new
        // height.
        IList<XYZ> pointsToModifyElevation = GetPointsToChangeElevation(allPoints, 
            iniPoints, 
            pointsToAdd);

        FindIniPointAndModifyHeight(pointsToModifyElevation, topoSolidElement);

        trans.Commit();

        // True when the preprocessor recorded a slab shape editor failure during the transaction,
        // false otherwise.
        bool isError = _toposolidFailurePreProcessor.IsSlabShapeEditorFailed;
        
        return isError;
    }

    private double SketchElevation(ITopoElement topoSolidElement)
    {
        return ((_doc.GetElement((_doc.GetElement(topoSolidElement.Id) as Toposolid)!.SketchId) as Sketch)!
            .SketchPlane.GetPlane().Origin.Z);
    }

    private void CheckForElevationModification(ITopoElement topoSolidElement, 
        IList<XYZ> finPoints)
    {
        Toposolid? toposolid = (_doc.GetElement(topoSolidElement.Id) as Toposolid)!;
        _toposolidElevationManager.CheckElevation(toposolid, finPoints);
    }

    private void AlignToInitialRefSurface(ITopoElement topoSolidElement, ReferenceGeometry referenceGeometry)
    {
        Toposolid? toposolid = _doc.GetElement(topoSolidElement.Id) as Toposolid;
        if (toposolid is null) return;

        IList<XYZ? >? points = _topoSolidsAligner.Align(referenceGeometry.TopFaces, toposolid);

        topoSolidElement.TryToAddPointsInsideMain(points);
        
        referenceGeometry.AddToAllPoints(points);
    }

    /// <summary>
    /// Rereads the element's points after the additions and builds the spatial index over them.
    /// Each target point is then paired with its nearest existing point. The point list and the
    /// elevation list stay the same length and order, because a point and its elevation are either
    /// added together or both skipped.
    /// </summary>
    private void FindIniPointAndModifyHeight(IList<XYZ> pointsToModifyHeight, 
        ITopoElement topoSolidElement)
    {
        IList<XYZ> iniPoints = topoSolidElement.GetPoints();

        _rTreeXyzComparer.InitialiseAndDistinct(iniPoints, Constants.Epsilon, true);
        List<ITopoPoint> topoPointsToModify = [];
        List<double> elevationsForPoints = [];

        foreach (XYZ point in pointsToModifyHeight)
        {
            // A match must lie strictly within Epsilon in plan, whatever its height; a point with
            // no existing counterpart that close is skipped.
            XYZ? closestPoint = _rTreeXyzComparer.Nearest(point, Constants.Epsilon);
            if (closestPoint is null) continue;

            topoPointsToModify.Add(_topoPointsFactory.GetTopoPoint(_doc, closestPoint));
            elevationsForPoints.Add(point.Z);
        }

        topoSolidElement.ChangePointsElevation(topoPointsToModify, elevationsForPoints);
    }

    private void ChangePointsElevation(IList<XYZ> points, ReferenceGeometry referenceGeometry, 
        ITopoElement topoSolidElement)
    {
        // With no corner points there is nothing to align, so the aligner is never called with an
        // empty list.
        if (!points.Any()) return;

        IList<double?> elevations = _pointsAligner.Align(
            points, 
            referenceGeometry.TopFaces);

        // The original index is kept so that each surviving point can still be paired with its own
        // aligned elevation after filtering. For example, a point at Z 10.0 with an aligned value
        // of 10.5 is kept and later gets 10.5. A null aligned value, or a difference within
        // Epsilon, drops the point.
        List<(XYZ, int)> indexedPoints = points
            .Select((s, index) => (s, index))
            .Where(x => elevations[x.index] != null)
            .Where(x => Math.Abs(x.s.Z - elevations[x.index]!.Value) > Constants.Epsilon)
            .ToList();

        if (!indexedPoints.Any()) return;

        List<ITopoPoint> pointsToChangeHeight = indexedPoints
            .Select(s => s.Item1)
            .Select(s => _topoPointsFactory.GetTopoPoint(_doc, s))
            .ToList();

        // Elevations are read by the stored index, so they match pointsToChangeHeight one to one.
        // The null-forgiving Value is covered by the null filter above.
        List<double> elevationsForPoints = indexedPoints
            .Select(s => elevations[s.Item2])
            .Select(s => s!.Value)
            .ToList();

        topoSolidElement.ChangePointsElevation(pointsToChangeHeight, elevationsForPoints);
    }

    private IList<XYZ> GetPointsToChangeElevation(IList<XYZ> finPoints, IList<XYZ> iniPoints, 
        IList<XYZ> pointsToAdd)
    {
        // Uses the same argument order as GetNewPoints but passes false as the third argument. It
        // then removes the points just passed to TryToAddPointsInsideMain, so those are not
        // adjusted a second time.
        return _pointsComparer.GetMissed(iniPoints, finPoints, false, Constants.Epsilon)
            .Except(pointsToAdd)
            .ToList();
    }

    private void Initialise(ITopoElement topoSolidElement)
    {
        _doc = topoSolidElement.Document;
    }

    private IList<XYZ> GetPointsFromToposolid(ITopoElement topoSolidElement)
    {
        return topoSolidElement.GetPoints();
    }

    private IList<XYZ> GetMissedPoints(IList<XYZ> currentPoints, IList<XYZ> iniPoints)
    {
        // Passes the sketch points first and uses a tenth of Epsilon, a tighter tolerance than
        // GetNewPoints and GetPointsToChangeElevation use.
        return _pointsComparer.GetMissed(currentPoints, iniPoints, true, Constants.Epsilon / 10);
    }

    private IList<XYZ> GetCornerPoints(ITopoElement topoSolidElement, IList<XYZ> missedPoints)
    {
        return topoSolidElement.GetCornerPoints(missedPoints);
    }

    private void DeleteOrModifyPointsWithoutSketchModifying(ITopoElement topoSolidElement, 
        IList<XYZ>? pointsToDelete)
    {
        // Returns early when the list is empty, so the element call is skipped when there is
        // nothing to delete.
        if (!pointsToDelete.Any()) return;
        
        topoSolidElement.DeletePointsWithoutSketchModifying(pointsToDelete);
    }

    private IList<XYZ> GetNewPoints(IList<XYZ> finPoints, IList<XYZ> iniPoints)
    {
        // The initial points are passed first here, the reverse of GetMissedPoints, with the full
        // Epsilon as the tolerance.
        return _pointsComparer.GetMissed(iniPoints, finPoints, true, Constants.Epsilon);
    }

    private void SetFailureProcessor(Transaction trans)
    {
        _toposolidFailurePreProcessor.Set(trans);
    }
}
