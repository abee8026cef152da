using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using PasteRailing.MainLogic;
using PasteRailing.Messages;
using PasteRailing.Storages;
using PasteRailing.SynchronisationManagerNS;

namespace PasteRailing.Updaters {
  /// <summary>
  /// When a wall carrying the railing identity entity changes its geometry, the railings placed on it are placed
  /// again, with their stored options, on the walls they were built from. IsActive stays true from then until
  /// DisactivateUpdater (ordered after this one) clears it, so that RailingGeometryChangeUpdater leaves the rebuilt
  /// railings alone.
  /// </summary>
  public class RailingWallGeometryChangeUpdater : IUpdater {
    private readonly UpdaterId _updaterId;
    private Document _doc;

    public static bool IsActive { get; set; }

    public RailingWallGeometryChangeUpdater(AddInId appAddInId) {
      _updaterId = new UpdaterId(appAddInId, new Guid(RailingGuids.RailingWallGeometryChangeUpdater));
    }

    private ElementFilter GetElementFilter() {
      var isWallFilter = new ElementClassFilter(typeof(Wall));
      var isAnnotationUsedFilter = new ExtensibleStorageFilter(new(RailingIdentityStorageV2.Guid));
      return new LogicalAndFilter(isWallFilter, isAnnotationUsedFilter);
    }

    private ChangeType GetChangeType() {
      return Element.GetChangeTypeGeometry();
    }

    public void Execute(UpdaterData data) {
      if (SynchronisationManager.IsSynchronisationActive) return;

      _doc = data.GetDocument();
      var wallIds = data.GetModifiedElementIds().Select(_doc.GetElement).Select(e => e.UniqueId).ToList();

      var railingIds = RailingJournalV2.GetRailingsConnectedToWalls(_doc, wallIds);
      if (!railingIds.Any()) return;

      IsActive = true;

      var railingWallIds = RailingJournalV2.GetWallsConnectedToRailings(_doc, railingIds);
      var overlayRailingIds = new List<ElementId>();

      foreach (var options in RailingJournalV2.CollectAllOptions(_doc, railingIds)) {
        var optionWallIds = RailingJournalV2.GetWallIdsByOptions(_doc, railingWallIds, options);
        if (!optionWallIds.Any()) continue;

        var pasteWallRailing = new PasteWallRailing(optionWallIds.Select(id => _doc.GetElement(id).Id).ToList(), options);
        overlayRailingIds.AddRange(pasteWallRailing.warning_overlay_railings);
      }

      // The old railings go with their journal records once the new ones stand.
      var oldRailingIds = railingIds.Where(id => _doc.GetElement(id) != null).Select(id => _doc.GetElement(id).Id).ToList();
      RailingJournalV2.Delete(_doc, railingIds);
      if (oldRailingIds.Any()) _doc.Delete(oldRailingIds);

      if (overlayRailingIds.Any()) OverlayRailingsMessage.Post(_doc, overlayRailingIds);
    }

    static public void Initialise(UIControlledApplication uiapplication) {
      var updater = new RailingWallGeometryChangeUpdater(uiapplication.ActiveAddInId);
      UpdaterRegistry.RegisterUpdater(updater, true);
      UpdaterRegistry.AddTrigger(updater.GetUpdaterId(),
        updater.GetElementFilter(), updater.GetChangeType());
    }

    static public void Unregister(UIControlledApplication uiapplication) {
      var updater = new RailingWallGeometryChangeUpdater(uiapplication.ActiveAddInId);
      UpdaterRegistry.UnregisterUpdater(updater.GetUpdaterId());
    }

    public UpdaterId GetUpdaterId() {
      return _updaterId;
    }

    public ChangePriority GetChangePriority() {
      return ChangePriority.FloorsRoofsStructuralWalls;
    }

    public string GetUpdaterName() {
      return "Railing wall geometry change updater";
    }

    public string GetAdditionalInformation() {
      return string.Empty;
    }
  }
}
