/*
 * Applies managed topography points to a Revit TopographySurface in one of three ways: building a
 * new surface from all points, editing the existing surface, or binding the old surface, cloning
 * it and editing the clone. A point edit runs inside a TopographyEditScope with one transaction
 * that adds, moves and deletes points. The failure preprocessor watches that transaction, and if
 * it reports that messages need posting, the scope is cancelled. In Recreate mode a cancelled edit
 * falls back to the clone path.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoFailurePrePocessorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.TopoFailurePrePocessorNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TopographyEditService : ISurfaceModifier {
    private readonly ITopoPointManager pointManager;
    private readonly ISurfaceCloner surfaceCloner;
    private readonly ISurfaceBinder surfaceBinder;
    private readonly ITopoFailurePreProccesors failurePreprocessor;
    private Document document;
    public TopographyEditService(ITopoPointManager pointManager, ISurfaceCloner surfaceCloner, ISurfaceBinder surfaceBinder, ITopoFailurePreProccesors failurePreprocessor) {
        this.pointManager = pointManager;
        this.surfaceCloner = surfaceCloner;
        this.surfaceBinder = surfaceBinder;
        this.failurePreprocessor = failurePreprocessor;
    }
    public void ApplySurfaceSettings(Document document, TopographySurface surface, RecreateMode mode) {
        this.document = document;
        switch (mode) {
            case RecreateMode.CreateNew:
                CreateSurface();
                return;
            case RecreateMode.Recreate:
                RecreateSurface(surface);
                return;
            case RecreateMode.RecreateWithSplit:
                ReplaceSurface(surface);
                return;
            default:
                throw new System.ArgumentOutOfRangeException(nameof(mode), mode, null);
        }
    }
    private void RecreateSurface(TopographySurface surface) {
        // EditPoints returns true only when the edit was cancelled; a committed edit ends here,
        // and a cancelled one goes on to binding and cloning.
        if (!EditPoints(surface)) {
            return;
        }
        ReplaceSurface(surface);
    }
    private bool EditPoints(TopographySurface surface) {
        TopographyEditScope editScope = new TopographyEditScope(document, nameof(EditPoints));
        try {
            editScope.Start(surface.Id);
            bool messagePostingNeeded = UpdatePoints(surface);
            // Cancelling the scope discards the point changes made inside it; a clean edit is
            // committed with an EmptyFailurePreprocessor.
            if (messagePostingNeeded) {
                editScope.Cancel();
            }
            else {
                editScope.Commit(new EmptyFailurePreprocessor());
            }
            return messagePostingNeeded;
        }
        finally {
            editScope.Dispose();
        }
    }
    private bool UpdatePoints(TopographySurface surface) {
        Transaction transaction;
        // Three sets are built from the surface's current points. Points the manager finds a
        // managed point for are moved, points that ManagePoints(XYZ) reports true for are deleted,
        // and managed points no surface point matched are added.
        IList<XYZ> points = surface.GetPoints();
        IList<(XYZ Location, ITopoPoint TopoPoint)> matchedPoints = MatchPoints(points);
        IList<XYZ> deletedPoints = GetDeletedPoints(points);
        IList<XYZ> addedPoints = GetAddedPoints(matchedPoints.Select(pair => pair.TopoPoint).ToList());
        transaction = new Transaction(document);
        try {
            // The preprocessor is attached before Start so that it sees failures raised at Commit;
            // its flag is read after disposal.
            failurePreprocessor.Set(transaction);
            transaction.Start(nameof(UpdatePoints));
            AddPoints(surface, addedPoints);
            MovePoints(surface, matchedPoints);
            DeletePoints(surface, deletedPoints);
            transaction.Commit();
        }
        finally {
            transaction.Dispose();
        }
        return failurePreprocessor.IsMessagePostingNeeded;
    }
    private void DeletePoints(TopographySurface surface, IList<XYZ> points) {
        if (points.Any()) {
            surface.DeletePoints(points);
        }
    }
    private void MovePoints(TopographySurface surface, IList<(XYZ Location, ITopoPoint TopoPoint)> points) {
        foreach ((XYZ Location, ITopoPoint TopoPoint) pair in points) {
            XYZ oldPosition = pair.Location;
            XYZ newPosition = pair.TopoPoint.GetPosition();
            // Moves shorter than 1e-5 are skipped, so a point shifted by 0.000001 stays where it
            // is.
            if (oldPosition.DistanceTo(newPosition) < 1e-5) {
                continue;
            }
            surface.MovePoint(oldPosition, newPosition);
        }
    }
    private void AddPoints(TopographySurface surface, IList<XYZ> points) {
        if (!points.Any()) {
            return;
        }
        surface.AddPoints(points);
    }
    private IList<XYZ> GetAddedPoints(IList<ITopoPoint> matchedPoints) {
        // Membership uses ITopoPoint equality: with five managed points of which three were
        // matched, two positions are added.
        HashSet<ITopoPoint> remainingPoints = new HashSet<ITopoPoint>(pointManager.ManagePoints());

        foreach (ITopoPoint point in matchedPoints) {
            if (remainingPoints.Contains(point)) {
                remainingPoints.Remove(point);
            }
        }

        return remainingPoints.Select(point => point.GetPosition()).ToList();
    }
    private IList<XYZ> GetDeletedPoints(IList<XYZ> points) {
        return points.Where(IsDeletedPoint).ToList();
    }
    private IList<(XYZ Location, ITopoPoint TopoPoint)> MatchPoints(IList<XYZ> points) {
        // Surface points for which FindPoint returns null are not moved; they only take part in
        // the delete check.
        return points.Select(PairWithPoint).Where(pair => pair.TopoPoint != null).ToList();
    }
    /// <summary>
    /// Binds the old surface before cloning, then runs the point edit on the clone. A failed edit
    /// on the clone is cancelled and not tried again.
    /// </summary>
    private void ReplaceSurface(TopographySurface surface) {
        surfaceBinder.BindSurface(surface);
        TopographySurface newSurface = surfaceCloner.CreateNewSurface(surface);
        EditPoints(newSurface);
    }
    private void CreateSurface() {
        IList<XYZ> points = GetAllPoints();
        Transaction transaction = new Transaction(document);
        // Any exception from Create or Commit rolls the transaction back and is swallowed, so a
        // failed creation leaves the document unchanged.
        try {
            transaction.Start(nameof(CreateSurface));
            try {
                TopographySurface.Create(document, points);
                transaction.Commit();
            }
            catch (System.Exception) {
                transaction.RollBack();
            }
        }
        finally {
            transaction.Dispose();
        }
    }
    private IList<XYZ> GetAllPoints() {
        return pointManager.ManagePoints().Select(point => point.Point).ToList();
    }
    private bool IsDeletedPoint(XYZ point) {
        return pointManager.ManagePoints(point);
    }
    private (XYZ Location, ITopoPoint TopoPoint) PairWithPoint(XYZ point) {
        return (point, pointManager.FindPoint(point));
    }
}
