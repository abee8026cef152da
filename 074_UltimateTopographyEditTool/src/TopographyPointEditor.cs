/*
 * Edits the points of a Revit topography surface by setting them to given heights, shifting them
 * by a vector, deleting them, or adding a previous set back. EditPoints(UIDocument,
 * TopographySurface) must run first, because it stores the documents and surface that every other
 * method uses and turns on recording of commands through the command runner. Each change is made
 * on the surface inside a TopographyEditScope that wraps an inner Transaction. The same change is
 * then applied to the point objects and the point manager in separate transactions. When the
 * failure preprocessors report failing points after a move or re-add, a message is posted; if Post
 * returns true, the surface is rebuilt by the cloner and the step is retried. CommitSurfaceUpdate
 * then applies surface settings using the recreate mode chosen along the way.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.PointsOutsideTheBoundaryMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoFailurePrePocessorNS;

using Properties = UltimateTopographyEditTool.Properties;
using UIDocument = Autodesk.Revit.UI.UIDocument;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.TopoFailurePrePocessorNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TopographyPointEditor : ITopoPointEditor
{
    private readonly IPolylineBuilder polylineBuilder;
    private readonly ITopoPointManager pointManager;
    private readonly ITopoFailurePreProccesors failurePreProccesors;
    private readonly IPointsOutsideTheBoundaryMessage pointsOutsideTheBoundaryMessage;
    private readonly ISurfaceCloner topSurfaceRecreator;
    private readonly ISurfaceModifier siteCorrector;
    private readonly IEditCommandRunner commandRunner;
    /// <summary>
    /// Set by EditPoints(UIDocument, TopographySurface); the transactions of every later call are
    /// opened on this document.
    /// </summary>
    private Document document;
    /// <summary>
    /// Replaced by the cloner after a retry, set to null after a whole-surface delete or a failed
    /// creation, so each use first checks IsTopSurfaceValid.
    /// </summary>
    private TopographySurface TopSurface { get; set; }
    private UIDocument uiDoc;
    /// <summary>
    /// CreateNew or Recreate at start, RecreateWithSplit once the surface has been rebuilt; read
    /// only by CommitSurfaceUpdate.
    /// </summary>
    private RecreateMode necessaryAction;
    /// <summary>
    /// Fixed at start: later replacements of TopSurface do not change which element
    /// CommitSurfaceUpdate looks up.
    /// </summary>
    private int updatedTopographySurfaceId;
    /// <summary>
    /// Until this is true, the SetLastTempHistory, RecordAddedPoints and RecordDeletedPoints
    /// methods send nothing to the command runner.
    /// </summary>
    public bool IsOperationInProgress { get; set; }

    public TopographyPointEditor(
        IPolylineBuilder polylineBuilder,
        ITopoPointManager pointManager,
        ITopoFailurePreProccesors failurePreProccesors,
        IPointsOutsideTheBoundaryMessage pointsOutsideTheBoundaryMessage,
        ISurfaceCloner topSurfaceRecreator,
        ISurfaceModifier siteCorrector,
        IEditCommandRunner commandRunner)
    {
        this.polylineBuilder = polylineBuilder;
        this.pointManager = pointManager;
        this.failurePreProccesors = failurePreProccesors;
        this.pointsOutsideTheBoundaryMessage = pointsOutsideTheBoundaryMessage;
        this.topSurfaceRecreator = topSurfaceRecreator;
        this.siteCorrector = siteCorrector;
        this.commandRunner = commandRunner;
    }

    public void EditPoints(UIDocument uidoc, TopographySurface sup)
    {
        uiDoc = uidoc;
        document = uidoc.Document;
        TopSurface = sup;
        // A null surface is stored as -1, the integer value of ElementId.InvalidElementId.
        updatedTopographySurfaceId = sup?.Id.IntegerValue ?? -1;
        pointManager.ManagePoints(sup);

        polylineBuilder.GetPoints();
        necessaryAction = GetNecessaryAction();
        // Set after the mode is chosen, so command recording starts only from here.
        IsOperationInProgress = true;
    }
    /// <summary>
    /// CreateNew when the surface is null, no longer a valid object or has an invalid id; Recreate
    /// otherwise.
    /// </summary>
    private RecreateMode GetNecessaryAction()
    {
        if (!IsTopSurfaceValid())
        {
            return RecreateMode.CreateNew;
        }

        return RecreateMode.Recreate;
    }
    /// <summary>
    /// Unchanged points are dropped first. Then the command is recorded, the surface is edited, and
    /// the points are taken out of the manager. Only after that are the point objects moved and put
    /// back into the manager, so the manager ends up holding them at their new heights.
    /// </summary>
    public void EditPoints(
        IList<ITopoPoint> pointsList,
        IList<double> heightsByOrder)
    {
        (IList<ITopoPoint> filteredPointsList, IList<double> filteredHeightByOrder) =
            FilterPointsWithoutHeightChanging(pointsList, heightsByOrder);

        if (!filteredPointsList.Any())
        {
            return;
        }

        SetLastTempHistory(filteredPointsList, filteredHeightByOrder);

        ChangePointsElevationInSurface(filteredPointsList, filteredHeightByOrder);

        SetPreviousTopography(filteredPointsList.ToList());

        SaveChangesToElevationTable(filteredPointsList, filteredHeightByOrder);

        ThinPreviousTopographyPoints(filteredPointsList);

        polylineBuilder.FinalizePoints();
    }

    /// <summary>
    /// Both lists are read by the same index, so heightsByOrder must hold at least as many entries
    /// as pointsList. Example: a point at Z 10.0 with height 10.000004 differs by 4e-6 and is
    /// dropped, while height 10.0001 is kept.
    /// </summary>
    private (IList<ITopoPoint> filteredPointsList, IList<double> filteredHeightByOrder) FilterPointsWithoutHeightChanging(
        IList<ITopoPoint> pointsList,
        IList<double> heightsByOrder)
    {
        var points = new List<ITopoPoint>();
        var heights = new List<double>();

        for (var index = 0; index < pointsList.Count; index++)
        {
            var point = pointsList[index];
            var height = heightsByOrder[index];

            if (Math.Abs(point.GetPoint().Z - height) < 1e-5)
            {
                continue;
            }

            points.Add(point);
            heights.Add(height);
        }

        return (points, heights);
    }

    private void SetLastTempHistory(IList<ITopoPoint> pointsList, IList<double> heightsByOrder)
    {
        if (!IsOperationInProgress)
        {
            return;
        }

        ICommandItem command = new PointElevationCommand(pointsList, heightsByOrder);
        commandRunner.RunCommand(command);
    }

    /// <summary>
    /// Every point gets the same value, which the filter and SaveChangesToElevationTable compare
    /// with the point's current Z as a target elevation. Example: value 5 with points at Z 3 and Z
    /// 5 keeps only the first and raises it by 2.
    /// </summary>
    public void EditPoints(
        IList<ITopoPoint> pointsList,
        double deltaZ)
    {
        var range = Enumerable.Range(0, pointsList.Count);
        var heightByOrder = range.Select(_ => deltaZ).ToList();

        EditPoints(pointsList, heightByOrder);
    }

    /// <summary>
    /// Without a valid surface only the point objects change. The inner Transaction carries the
    /// elevation edits and must commit before the outer scope commits.
    /// </summary>
    private void ChangePointsElevationInSurface(IList<ITopoPoint> pointsList, IList<double> heightsByOrder)
    {
        if (!IsTopSurfaceValid())
        {
            return;
        }

        using (var transaction = new TopographyEditScope(document, Properties.Resources.t_abc123123))
        {
            transaction.Start(TopSurface.Id);
            using (var innerTransaction = new Transaction(document))
            {
                innerTransaction.Start(Properties.Resources.t_edit);
                for (var index = 0; index < pointsList.Count; index++)
                {
                    var point = pointsList[index];
                    TopSurface.ChangePointElevation(point.GetPoint(), heightsByOrder[index]);
                }
                innerTransaction.Commit();
            }
            // EmptyFailurePreprocessor is used on the outer commit, unlike the moves, where the
            // failure preprocessors are attached to the inner transaction.
            transaction.Commit(new EmptyFailurePreprocessor());
        }
    }

    public void EditPoints(XYZ vector)
    {
        // Moves the points currently held by the polyline builder.
        var plist = polylineBuilder.GetPoints();
        EditPoints(plist, vector);
    }

    /// <summary>
    /// A zero vector or an empty list does nothing. If the surface move fails and the posted
    /// message returns false, the point objects and manager are left untouched.
    /// </summary>
    public void EditPoints(IList<ITopoPoint> plist, XYZ deltaVector)
    {
        if (deltaVector.IsZeroLength())
        {
            return;
        }

        if (!plist.Any())
        {
            return;
        }

        if (!TryMovePointsInModelIfSplit(plist, deltaVector))
        {
            return;
        }

        SetPreviousTopography(plist.ToList());

        MovePointsInTopographyPoints(plist, deltaVector);

        ThinPreviousTopographyPoints(plist);

        polylineBuilder.FinalizePoints();
    }

    /// <summary>
    /// Returns true when no valid surface exists, so the point objects still move. False comes only
    /// from a declined failure message.
    /// </summary>
    private bool TryMovePointsInModelIfSplit(IList<ITopoPoint> plist, XYZ deltaVector)
    {
        if (!IsTopSurfaceValid())
        {
            return true;
        }

        using (var transaction = new TopographyEditScope(document, Properties.Resources.t_abc123123))
        {
            transaction.Start(TopSurface.Id);
            using (var innerTransaction = new Transaction(document))
            {
                // Attached before Start, so failures raised by MovePoints during the inner commit
                // are collected and IsMessagePostingNeeded can be read afterwards.
                failurePreProccesors.Set(innerTransaction);

                innerTransaction.Start(Properties.Resources.t_edit);
                TopSurface.MovePoints(
                    plist
                        .Select(point => point.GetPoint())
                        .ToList(),
                    deltaVector);
                innerTransaction.Commit();
            }
            transaction.Commit(new EmptyFailurePreprocessor());

            if (failurePreProccesors.IsMessagePostingNeeded)
            {
                return MovePointInModelIfException(plist, deltaVector);
            }

            // Only a move with no reported failure is recorded as an ElementShifter command.
            SetLastTempHistory(plist, deltaVector);
            return true;
        }
    }

    /// <summary>
    /// Adds the points back to the surface at their current positions and posts the failing points.
    /// False means the user declined and the caller stops. True rebuilds the surface and tries the
    /// move again.
    /// </summary>
    private bool MovePointInModelIfException(IList<ITopoPoint> plist, XYZ deltaVector)
    {
        var pointsForMenu = plist
            .Select(point => point.GetPoint())
            .ToList();

        AddVerticesListToTopSurface(pointsForMenu);

        var pointsMenyEerror = pointsOutsideTheBoundaryMessage.Post(document, failurePreProccesors.FailingPoints);

        if (!pointsMenyEerror)
        {
            return false;
        }

        TopSurface = RetryFromPreviousTopSurface();
        // The method returns true whatever this retry reports.
        TryMovePointsInModelIfSplit(plist, deltaVector);
        return true;
    }

    private void SetLastTempHistory(IList<ITopoPoint> plist, XYZ deltaVector)
    {
        if (!IsOperationInProgress)
        {
            return;
        }

        ICommandItem command = new ElementShifter(plist, deltaVector);
        commandRunner.RunCommand(command);
    }

    /// <summary>
    /// DeletePointIfEmpty returns true for an empty list or after a successful delete from the
    /// surface. When deleting from the surface throws, OnDeletePoints is used instead.
    /// </summary>
    public void DeletePoints(IList<ITopoPoint> pointsList)
    {
        if (DeletePointIfEmpty(pointsList))
        {
            return;
        }

        OnDeletePoints(pointsList);
    }

    /// <summary>
    /// This path removes the whole surface element, deletes the point elements, empties the
    /// polyline and forgets the surface.
    /// </summary>
    private void OnDeletePoints(IList<ITopoPoint> pointsList)
    {
        ClearElevationTable();

        SetPreviousTopography(pointsList);

        DeletePointsFromModel(pointsList);

        ClearPolylinePoints();

        TopSurface = null;
    }
    private void ClearElevationTable()
    {
        if (!IsTopSurfaceValid())
        {
            return;
        }

        using (var transaction = new Transaction(document))
        {
            transaction.Start(Properties.Resources.t_abc123celtable);
            document.Delete(TopSurface.Id);
            transaction.Commit();
        }
    }

    public bool IsTopSurfaceExist()
    {
        return IsTopSurfaceValid();
    }

    /// <summary>
    /// An empty list does nothing. Otherwise the points are added to the existing surface, or a new
    /// surface is created when none is valid.
    /// </summary>
    public void RestorePreviousHistoryState(IList<ITopoPoint> pointsList)
    {
        if (pointsList.Any())
        {
            if (IsTopSurfaceValid())
            {
                TrySetPreviousToTopSurface(pointsList);
            }
            else
            {
                TryCreateTopSurfaceWithPrevHistoryState(pointsList);
            }
        }
    }

    /// <summary>
    /// Splitting first also adds the accepted points to the manager, so the new surface is built
    /// from every point the manager then holds. On any exception the creation is rolled back and
    /// TopSurface becomes null, but the accepted points are still recorded and the rejected
    /// elements deleted.
    /// </summary>
    private void TryCreateTopSurfaceWithPrevHistoryState(IList<ITopoPoint> pointsList)
    {
        (List<ITopoPoint> pointsWithLoaded, List<ITopoPoint> loadedPoints) =
            SplitPointsByTypeByConstraint(pointsList);

        using (var transaction = new Transaction(document))
        {
            transaction.Start(Properties.Resources.t_abc1234);
            try
            {
                var points = pointManager.ManagePoints().Select(point => point.GetPoint()).ToList();
                TopSurface = TopographySurface.Create(document, points);
                // Initial settings are applied inside the same transaction, so a failure here also
                // rolls back the new surface.
                ServiceLocator.GetTopographyInitializer().SetIniTopoSettings(TopSurface.Id);
                transaction.Commit();
            }
            catch
            {
                TopSurface = null;
                transaction.RollBack();
            }
        }

        RecordAddedPoints(pointsWithLoaded);
        DeletePointsFromModel(loadedPoints);
    }

    /// <summary>
    /// Accepted points go back into the surface and rejected ones lose their elements. A reported
    /// failure then hands the accepted points to the message and retry step.
    /// </summary>
    private void TrySetPreviousToTopSurface(IList<ITopoPoint> pointsList)
    {
        (List<ITopoPoint> pointsWithLoaded, List<ITopoPoint> loadedPoints) =
            SplitPointsByTypeByConstraint(pointsList);

        var points = pointsWithLoaded.Select(point => point.GetPoint()).ToList();
        AddVerticesListToTopSurface(points);

        RecordAddedPoints(pointsWithLoaded);
        DeletePointsFromModel(loadedPoints);

        if (failurePreProccesors.IsMessagePostingNeeded)
        {
            TrySetPreviousIfNotMessagePosting(pointsWithLoaded);
        }
    }

    private void AddVerticesListToTopSurface(
        List<XYZ> points)
    {
        // An empty list opens no transaction.
        if (!points.ToList().Any())
        {
            return;
        }

        using (var transaction = new TopographyEditScope(document, Properties.Resources.t_abc123123))
        {
            transaction.Start(TopSurface.Id);
            using (var innerTransaction = new Transaction(document))
            {
                failurePreProccesors.Set(innerTransaction);

                innerTransaction.Start(Properties.Resources.t_abc1234123);
                TopSurface.AddPoints(points);
                innerTransaction.Commit();
            }

            transaction.Commit(new EmptyFailurePreprocessor());
        }
    }

    private void RecordAddedPoints(IList<ITopoPoint> pointsList)
    {
        if (!IsOperationInProgress)
        {
            return;
        }

        // The re-added points are recorded as an ElementRemovalAction command.
        ICommandItem command = new ElementRemovalAction(document, pointsList);
        commandRunner.RunCommand(command);
    }

    /// <summary>
    /// The points leave the manager first. If Post returns false, their elements are deleted. If it
    /// returns true, the surface is rebuilt and RestorePreviousHistoryState runs again with the
    /// same points, so this repeats while failures keep being reported and accepted.
    /// </summary>
    private void TrySetPreviousIfNotMessagePosting(IList<ITopoPoint> pointsWithLoaded)
    {
        SetPreviousTopography(pointsWithLoaded);

        if (!pointsOutsideTheBoundaryMessage.Post(document, failurePreProccesors.FailingPoints))
        {
            DeletePointsFromModel(pointsWithLoaded);
            return;
        }

        TopSurface = RetryFromPreviousTopSurface();
        RestorePreviousHistoryState(pointsWithLoaded);
    }

    private TopographySurface RetryFromPreviousTopSurface()
    {
        // Recorded so CommitSurfaceUpdate later applies settings in the split mode.
        necessaryAction = RecreateMode.RecreateWithSplit;
        return topSurfaceRecreator.Recreate(TopSurface);
    }

    /// <summary>
    /// Points are checked in ascending Z, and each accepted point joins the manager at once, so
    /// later points are judged against a set that already holds it. Example: Z values 3, 1, 2 are
    /// checked as 1, 2, 3.
    /// </summary>
    private (List<ITopoPoint> pointsToAdd, List<ITopoPoint> pointsToSplit) SplitPointsByTypeByConstraint(IList<ITopoPoint> pointsList)
    {
        var pointsToAdd = new List<ITopoPoint>();
        var pointsToSplit = new List<ITopoPoint>();

        var pointsSortedByHight = pointsList
            .OrderBy(point => point.GetPoint().Z)
            .ToList();

        foreach (var point in pointsSortedByHight)
        {
            if (pointManager.ManagePoints(point))
            {
                pointManager.ManagePoints(new List<ITopoPoint> { point });
                pointsToAdd.Add(point);
            }
            else
            {
                pointsToSplit.Add(point);
            }
        }
        return (pointsToAdd, pointsToSplit);
    }

    public ElementId GetTopSurfaceId()
    {
        if (!IsTopSurfaceValid())
        {
            return ElementId.InvalidElementId;
        }

        return TopSurface.Id;
    }

    /// <summary>
    /// Any exception from the boundary test counts as not on the boundary.
    /// </summary>
    public bool IsOnBoundary(XYZ point)
    {
        try
        {
            return IsTopSurfaceValid() && TopSurface.IsBoundaryPoint(point);
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// The element is looked up by the id stored at start, not by the current TopSurface.
    /// </summary>
    public void CommitSurfaceUpdate()
    {
        var firstTopography = document.GetElement(new ElementId(updatedTopographySurfaceId)) as TopographySurface;

        siteCorrector.ApplySurfaceSettings(document, firstTopography, necessaryAction);
    }

    private bool IsTopSurfaceValid()
    {
        return TopSurface != null
            && TopSurface.IsValidObject
            && !TopSurface.Id.Equals(ElementId.InvalidElementId);
    }

    /// <summary>
    /// True means the caller has nothing more to do. False only when the surface delete threw.
    /// </summary>
    private bool DeletePointIfEmpty(IList<ITopoPoint> pointsList)
    {
        if (!pointsList.Any())
        {
            return true;
        }

        if (!DeletePointFromModelIfSplit(pointsList))
        {
            return false;
        }

        SetPreviousTopography(pointsList.ToList());
        DeletePointsFromModel(pointsList.ToList());
        ClearPolylinePoints();

        return true;
    }

    private void ClearPolylinePoints()
    {
        using (var transaction = new Transaction(document))
        {
            transaction.Start(Properties.Resources.t_edit);
            // Passing an empty list inside a transaction clears the builder's points.
            polylineBuilder.AddPoints(new List<ITopoPoint>());
            transaction.Commit();
        }
    }

    /// <summary>
    /// Returns true with no surface, letting the caller delete the point elements directly.
    /// </summary>
    private bool DeletePointFromModelIfSplit(IList<ITopoPoint> pointsList)
    {
        if (!IsTopSurfaceExist())
        {
            return true;
        }

        using (var transaction = new TopographyEditScope(document, Properties.Resources.t_abc123123))
        {
            transaction.Start(TopSurface.Id);
            using (var innerTransaction = new Transaction(document))
            {
                innerTransaction.Start(Properties.Resources.t_abc123);
                try
                {
                    // The deletion command is recorded before the surface call, inside the same
                    // try.
                    RecordDeletedPoints(pointsList);

                    TopSurface.DeletePoints(
                            pointsList
                            .Select(point => point.GetPoint())
                            .ToList());
                }
                catch (Exception)
                {
                    // The inner transaction is rolled back before the outer scope is cancelled,
                    // leaving the surface as it was.
                    innerTransaction.RollBack();
                    transaction.Cancel();
                    return false;
                }

                innerTransaction.Commit();
            }

            transaction.Commit(new EmptyFailurePreprocessor());
        }

        return true;
    }

    private void RecordDeletedPoints(IList<ITopoPoint> pointsList)
    {
        if (!IsOperationInProgress)
        {
            return;
        }

        ICommandItem command = new DeletePointsCommand(document, pointsList);
        commandRunner.RunCommand(command);
    }

    private void DeletePointsFromModel(IList<ITopoPoint> pointsList)
    {
        using (var transaction = new Transaction(document))
        {
            transaction.Start(Properties.Resources.t_abc123a);
            // Points whose element id is negative have no element to delete and are skipped.
            // Delete is called only when at least one id remains.
            List<ElementId> ids = pointsList
                .Select(point => new ElementId(point.GetElementId())).Where(eId => eId.IntegerValue >= 0).ToList();

            if (ids.Any())
            {
                document.Delete(ids);
            }
            transaction.Commit();
        }

        // The view is refreshed after the commit so the removed elements disappear at once.
        uiDoc.RefreshActiveView();
    }

    /// <summary>
    /// Puts the edited points back into the manager after they were moved.
    /// </summary>
    private void ThinPreviousTopographyPoints(IList<ITopoPoint> pointsList)
    {
        pointManager.ManagePoints(pointsList.ToList());
    }

    /// <summary>
    /// Takes the points out of the manager before they are moved or deleted.
    /// </summary>
    private void SetPreviousTopography(IList<ITopoPoint> pointsList)
    {
        pointManager.RemovePoints(pointsList);
    }

    private void SaveChangesToElevationTable(IList<ITopoPoint> pointsList, IList<double> heightsByOrder)
    {
        using (var transaction = new Transaction(document))
        {
            transaction.Start(Properties.Resources.t_abc123ChangePointHeight);
            for (var index = 0; index < pointsList.Count; index++)
            {
                var point = pointsList[index];
                // Target minus current Z: a target of 12 for a point at Z 10 moves it by (0, 0,
                // 2).
                var deltaZ = heightsByOrder[index] - point.GetPoint().Z;
                point.MoveTo(TopSurface, XYZ.BasisZ * deltaZ);
            }
            transaction.Commit();
        }
    }

    /// <summary>
    /// Every point object is moved by the same vector that was already applied to the surface.
    /// </summary>
    private void MovePointsInTopographyPoints(IList<ITopoPoint> pointsList, XYZ vector)
    {
        using (var transaction = new Transaction(document))
        {
            transaction.Start(Properties.Resources.t_abc123);
            foreach (var point in pointsList)
            {
                point.MoveTo(TopSurface, vector);
            }
            transaction.Commit();
        }
    }
}
