/*
 * Dynamic model updater that checks a model change against the pending-edit snapshot at
 * RevitSession.SelectedIndex. It then either records the change as a new history entry or requests
 * an undo. The constructor must run before Revit asks for GetUpdaterId, because it sets the static
 * id. When no synchronization is running, the snapshot's outline is rebuilt. The undo event is
 * raised if the outline is missing, the XY position changed, or the outline plane no longer faces
 * along or against the snapshot direction. Otherwise solids and loops are rebuilt for each segment
 * on a clone. On success the clone replaces any later entries and becomes current; on failure a
 * dialog is shown. Both outcomes then raise UndoRedoHandler's event.
 */
using Autodesk.Revit.DB;
using HeightWallChanger.Interface.Tools;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Класс обновления редактируемых стен
/// </summary>
internal sealed partial class WallRailingUpdater : IUpdater
{
    /// <summary>
    /// Идентификатор обновления
    /// </summary>
    public static UpdaterId RegisteredUpdaterId;

    public WallRailingUpdater(Autodesk.Revit.ApplicationServices.Application application)
    {
        // The id is static, so GetUpdaterId returns null until an instance exists, and each new
        // instance overwrites it.
        RegisteredUpdaterId = new UpdaterId(application.ActiveAddInId, SchemaIds.ade);
    }

    /// <summary>
    /// Имя обновления
    /// </summary>
    public static readonly string UpdaterName = StringDecoder.aza(117543873);

    /// <summary>
    /// Получить доп. информацию по обновлению
    /// </summary>
    /// <returns>Описание изменений</returns>
    public string GetAdditionalInformation()
    {
        return StringDecoder.aza(117543727);
    }

    /// <summary>
    /// Получить приоритет изменения
    /// </summary>
    /// <returns>Приоритет изменения</returns>
    public ChangePriority GetChangePriority()
    {
        return ChangePriority.InteriorWalls;
    }

    /// <summary>
    /// Получить ID обновления
    /// </summary>
    /// <returns>Возвращает ID обновления</returns>
    public UpdaterId GetUpdaterId()
    {
        return RegisteredUpdaterId;
    }

    /// <summary>
    /// Получить имя обновления
    /// </summary>
    /// <returns>Возвращает имя обновления</returns>
    public string GetUpdaterName()
    {
        return UpdaterName;
    }

    ///<inheritdoc/>
    void IUpdater.Execute(UpdaterData data)
    {
        // Changes that arrive while SyncStateTracker.IsSynchronizing is set are ignored entirely.
        if (!SyncStateTracker.IsSynchronizing)
        {
            var document = data.GetDocument();
            if (!DocumentValidator.IsDocumentValid(document))
            {
                return;
            }

            ElementId modifiedId;
            try
            {
                // A negative SelectedIndex or a pending-edit list rejected by CollectionUtil.mc
                // ends processing. Any exception in these checks also returns silently.
                if (RevitSession.SelectedIndex < 0 || !CollectionUtil.mc(RevitSession.PendingEdits))
                {
                    return;
                }

                // Only the first modified id that passes the cached filter is considered. A null
                // or invalid result ends processing.
                modifiedId =
                    data.GetModifiedElementIds().FirstOrDefault(
                        UpdaterLambdaCache.ModifiedElementFilter ??= UpdaterLambdaCache.Instance.bcz);
                if (modifiedId == null || modifiedId == ElementId.InvalidElementId)
                {
                    return;
                }
            }
            catch
            {
                return;
            }

            // The warning flag and document and ribbon hooks are reset before any checks, so they
            // are cleared even when the change is later undone.
            FailureHandler.UpdaterWarningShown = false;
            DocumentChangeHooks.DetachAll();
            RibbonTabWatcher.Detach();
            try
            {
                // A fresh SavedViewState is created and filled from the active UI document. A
                // failure here is ignored.
                RevitSession.MainController = new SavedViewState();
                RevitSession.MainController.mk(RevitSession.ActiveUiDocument);
            }
            catch
            {
            }

            var snapshot = RevitSession.PendingEdits[RevitSession.SelectedIndex];
            snapshot.arg.Parameters.Cast<Parameter>().First(
                UpdaterLambdaCache.FirstParameterFilter ??= UpdaterLambdaCache.Instance.bcz);

            // A missing outline means the change cannot be used, so the undo handler's event is
            // raised.
            var (outline, lines) = FamilyInstanceHelpers.BuildOutlineLoop(snapshot.arg);
            if (outline == null)
            {
                RevitSession.SetPendingRequest(UndoLastChangeHandler.GetExternalEvent().Raise());
            }
            else
            {
                // Width becomes the length of the first line that passes the cached filter.
                snapshot.Width = lines.FirstOrDefault(UpdaterLambdaCache.FirstLineFilter ??= UpdaterLambdaCache.Instance.bcz).Item2.ApproximateLength;
                var location = RevitExtensions.CloneXYZ((snapshot.arg.Location as LocationPoint).Point);
                // Only X and Y are compared, each after Round2, so a change in Z alone is not
                // treated as a move.
                if (!RevitExtensions.Round2(location.X).Equals(RevitExtensions.Round2(snapshot.StartPoint.X)) ||
                    !RevitExtensions.Round2(location.Y).Equals(RevitExtensions.Round2(snapshot.StartPoint.Y)))
                {
                    RevitSession.SetPendingRequest(UndoLastChangeHandler.GetExternalEvent().Raise());
                }
                else
                {
                    // StartPoint is refreshed on the stored snapshot before it is cloned, so both
                    // the stored snapshot and the clone carry it, together with Width.
                    snapshot.StartPoint = location;
                    // Both vectors are rounded with GeometryUtils.RoundTo to 0 digits. For
                    // EndPoint (1,0,0), EndPoint × Z is (0,-1,0), so an outline normal of (0,±1,0)
                    // passes and (1,0,0) triggers an undo.
                    var normal = RevitExtensions.CloneXYZ(GeometryUtils.RoundTo(outline.GetPlane().Normal, 0));
                    var direction = GeometryUtils.RoundTo(snapshot.EndPoint.CrossProduct(XYZ.BasisZ).Normalize(), 0);
                    if (!normal.IsAlmostEqualTo(direction) && !normal.IsAlmostEqualTo(direction.Negate()))
                    {
                        RevitSession.SetPendingRequest(UndoLastChangeHandler.GetExternalEvent().Raise());
                    }
                    else
                    {
                        // The level of the snapshot's element becomes the session's TargetLevel.
                        RevitSession.TargetLevel = RevitSession.ActiveDocument.GetElement(snapshot.arg.LevelId) as Level;
                        // Evaluate with 0.5 and normalized true gives the midpoint of each
                        // selected line. These two midpoints form RevitSession.EndPoints.
                        var startPoint = lines.FirstOrDefault(UpdaterLambdaCache.FirstLineStartFilter ??= UpdaterLambdaCache.Instance.bda).Item2.Evaluate(.5, true);
                        var endPoint = lines.FirstOrDefault(UpdaterLambdaCache.FirstLineEndFilter ??= UpdaterLambdaCache.Instance.bdb).Item2.Evaluate(.5, true);
                        RevitSession.EndPoints = new List<XYZ>
                        {
                            startPoint,
                            endPoint
                        };
                        // Solid groups are rebuilt on a clone. If any segment fails, the clone is
                        // discarded and PendingEdits is unchanged.
                        var updated = RevitExtensions.CloneElementSnapshot(snapshot);
                        var allSucceeded = true;
                        foreach (var index in updated.ElementIds)
                        {
                            var indexHolder = new IndexHolder { Index = index };
                            var segment = RevitSession.ViewEditor.bpz[indexHolder.Index];
                            var outerLoops = new List<CurveLoopInfo>();
                            var innerLoops = new List<CurveLoopInfo>();
                            var success = false;
                            var solids = new List<Solid>();
                            var otherSolids = new List<Solid>();
                            // An exception from the geometry build leaves success false and solids
                            // empty, which counts as a failure below.
                            try
                            {
                                (success, _, solids, otherSolids) =
                                    GeometryBuilder.bex(segment, updated, out outerLoops, out innerLoops);
                            }
                            catch (Exception)
                            {
                            }

                            // The first segment that fails stops the loop and rejects the whole
                            // change.
                            if (!success || !CollectionUtil.mc(solids))
                            {
                                allSucceeded = false;
                                break;
                            }

                            // The group is a tuple copy, so its new solids and loops take effect
                            // only when it is written back at Index.
                            var group = updated.SolidGroups.First(indexHolder.bdd);
                            group.Item2 = solids.Select(UpdaterLambdaCache.FirstSolidSelector ??= UpdaterLambdaCache.Instance.bcz).ToList();
                            group.Item3 = otherSolids.Select(UpdaterLambdaCache.FirstSolidOtherSelector ??= UpdaterLambdaCache.Instance.bda).ToList();
                            group.Item4 = outerLoops.Select(UpdaterLambdaCache.LoopSelector ??= UpdaterLambdaCache.Instance.bcz).ToList();
                            group.Item5 = innerLoops.Select(UpdaterLambdaCache.OtherLoopSelector ??= UpdaterLambdaCache.Instance.bda).ToList();
                            updated.SolidGroups[indexHolder.Index] = group;
                        }

                        if (!allSucceeded)
                        {
                            // On failure the user sees FailureMessage, the session is marked
                            // dirty, and the undo-redo event is raised.
                            var message = DialogHelper.FailureMessage;
                            DialogHelper.ShowDialog(message);
                            RevitSession.IsDirty = true;
                            RevitSession.SetPendingRequest(UndoRedoHandler.UndoRedoEvent.Raise());
                        }
                        else
                        {
                            // Entries after the current one are dropped before the new one is
                            // appended. For example, with 5 edits and SelectedIndex 2, entries 3
                            // and 4 are removed, the clone becomes entry 3, and SelectedIndex
                            // becomes 3.
                            var removeCount = RevitSession.PendingEdits.Count - RevitSession.SelectedIndex - 1;
                            try
                            {
                                RevitSession.PendingEdits.RemoveRange(RevitSession.SelectedIndex + 1, removeCount);
                            }
                            catch
                            {
                            }

                            RevitSession.PendingEdits.Add(updated);
                            RevitSession.SelectedIndex = RevitSession.PendingEdits.Count - 1;
                            try
                            {
                                // CommandRouter.abp is disabled and refreshed. An error here does
                                // not stop the undo-redo event from being raised.
                                CommandRouter.abp.IsEnabled = false;
                                CommandRouter.abp.Refresh();
                            }
                            catch
                            {
                            }

                            RevitSession.SetPendingRequest(UndoRedoHandler.UndoRedoEvent.Raise());
                        }
                    }
                }
            }
        }
    }

    [Serializable]
    private sealed partial class UpdaterLambdaCache
    {
        /// <summary>
        /// Each delegate field is filled with ??= on first use and reused on later Execute calls.
        /// </summary>
        public static readonly UpdaterLambdaCache Instance = new UpdaterLambdaCache();
        public static Func<ElementId, bool> ModifiedElementFilter;
        public static Func<Parameter, bool> FirstParameterFilter;
        public static Func<(LineLayouts.LinePosition, Line), bool> FirstLineFilter;
        public static Func<(LineLayouts.LinePosition, Line), bool> FirstLineStartFilter;
        public static Func<(LineLayouts.LinePosition, Line), bool> FirstLineEndFilter;
        public static Func<Solid, Solid> FirstSolidSelector;
        public static Func<Solid, Solid> FirstSolidOtherSelector;
        public static Func<CurveLoopInfo, CurveLoopInfo> LoopSelector;
        public static Func<CurveLoopInfo, CurveLoopInfo> OtherLoopSelector;
    }

    private sealed partial class IndexHolder
    {
        public int Index;
    }
}
