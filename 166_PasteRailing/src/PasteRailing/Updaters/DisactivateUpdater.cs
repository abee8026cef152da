using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using PasteRailing.SynchronisationManagerNS;
using PasteRailing.Storages;

namespace PasteRailing.Updaters {
  /// <summary>
  /// Fires when a wall carrying the railing identity entity is created, deleted or has its geometry
  /// changed, and clears the RailingWallGeometryChangeUpdater.IsActive flag.
  /// </summary>
  public class DisactivateUpdater : IUpdater {
    private readonly UpdaterId _updaterId;

    public DisactivateUpdater(AddInId appAddInId) {
      _updaterId = new UpdaterId(appAddInId, new Guid(RailingGuids.DisactivateUpdater));
    }

    private ElementFilter GetElementFilter() {
      // A filter that matches any instance of the Wall element class.
      var isRailingFilter = new ElementClassFilter(typeof(Wall));

      // A filter that matches any element that has an entity attached.
      // The filter takes the schema GUID of the entity we are looking for.
      var isAnnotationUsedFilter = new ExtensibleStorageFilter(new(RailingIdentityStorageV2.Guid));

      // Create a filter to combine the above conditions with a logical AND.
      return new LogicalAndFilter(isRailingFilter, isAnnotationUsedFilter);
    }

    private ChangeType GetChangeType() {
      var geomChange = Element.GetChangeTypeGeometry();
      var create = Element.GetChangeTypeElementAddition();
      var delete = Element.GetChangeTypeElementDeletion();
      // Combines three change types, because ConcatenateChangeTypes takes only two at a time.
      return ChangeType
        .ConcatenateChangeTypes(ChangeType.ConcatenateChangeTypes(geomChange, create), delete);
    }

    public void Execute(UpdaterData data) {
      // While a sync is running the flag is left as it is.
      if (SynchronisationManager.IsSynchronisationActive) return;
      // RailingGeometryChangeUpdater returns early while this flag is true, so clearing it lets
      // that updater act on later changes.
      RailingWallGeometryChangeUpdater.IsActive = false;
    }

    public static void Initialise(UIControlledApplication uiapplication) {
      var updater = new DisactivateUpdater(uiapplication.ActiveAddInId);
      // The second argument marks the updater optional, so a document opened without this add-in
      // gives no warning about it.
      UpdaterRegistry.RegisterUpdater(updater, true);
      UpdaterRegistry.AddTrigger(updater.GetUpdaterId(),
        updater.GetElementFilter(), updater.GetChangeType());
    }

    public static void Unregister(UIControlledApplication uiapplication) {
      var updater = new DisactivateUpdater(uiapplication.ActiveAddInId);
      UpdaterRegistry.UnregisterUpdater(updater.GetUpdaterId());
    }

    public UpdaterId GetUpdaterId() {
      return _updaterId;
    }

    public ChangePriority GetChangePriority() {
      return ChangePriority.FloorsRoofsStructuralWalls;
    }

    public string GetUpdaterName() {
      return "Interface trigger";
    }

    public string GetAdditionalInformation() {
      return string.Empty;
    }
  }
}
