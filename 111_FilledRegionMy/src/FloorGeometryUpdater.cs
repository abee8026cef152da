/*
 * Dynamic updater that reacts to modified host elements by handing them on for region refresh
 * outside the updater. Execute skips its work while SyncState reports synchronisation or the
 * document is disabled. Otherwise it makes sure the shared external event is raised and passes the
 * modified elements to ExternalEventRegistry.
 */
#region Namespaces
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using FilledRegionMy.Common;
using System;
using System.Linq;
using System.Resources;

#endregion

/// <summary>
/// Обновление забетонированных областей при изменении основы
/// </summary>
internal sealed class FloorGeometryUpdater : IUpdater
{
    #region Private fields
    private readonly UpdaterId _updaterId;
    /// <summary>
    /// Set on each Execute from the triggering document and used to resolve the modified ids to
    /// elements.
    /// </summary>
    private Document _doc;
    #endregion

    #region Constructor
    public FloorGeometryUpdater(AddInId id)
    {
        _updaterId = new UpdaterId(id,
            new Guid(Data.FloorGeometryChangeUpdaterGuid));
    }
    #endregion

    #region Public methods
    public void Execute(UpdaterData data)
    {
        // Any exception in the body is caught and discarded, so Execute returns silently.
        try
        {
        if (SyncState.IsSynchronizing) return;
        if (DocumentGuard.IsDocumentDisabled(data.GetDocument())) return;

        _doc = data.GetDocument();

        var elements = data
                            .GetModifiedElementIds()
                            .ToList();

        if (!CollectionHelpers.HasItems(elements)) return;

        var extEvent = ExternalEventRegistry.GetOrCreateExternalEvent();
        // The event is raised only when it is not already pending, so a burst of changes leaves a
        // single queued external event.
        if (!extEvent.IsPending)
            extEvent.Raise();

        ExternalEventRegistry.RaiseRegionUpdate(elements.Select(_doc.GetElement).ToList());
        }
        catch { }
    }

    public UpdaterId GetUpdaterId()
    {
        return _updaterId;
    }

    public ChangePriority GetChangePriority()
    {
        return ChangePriority.FloorsRoofsStructuralWalls;
    }

    public string GetUpdaterName()
    {
        return "Updater_FilledRegionMy_ChangeGeometry";
    }

    public string GetAdditionalInformation()
    {
        return "Скрипт обновления забетонированных областей после редактирования геометрии основы";
    }
    #endregion
}
