using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using PasteRailing.Messages;
using PasteRailing.MainLogic;
using PasteRailing.SynchronisationManagerNS;
using PasteRailing.Storages;

namespace PasteRailing.Updaters {
  public class RailingGeometryChangeUpdater : IUpdater {
    private readonly UpdaterId _updaterId;
    private Document _doc;

    public RailingGeometryChangeUpdater(AddInId appAddInId) {
      _updaterId = new UpdaterId(appAddInId, new Guid(RailingGuids.RailingGeometryChangeUpdater));
    }

    private ElementFilter GetElementFilter() {
      // A filter that matches any instance of the CurveElement element class.
      var isRailingFilter = new ElementClassFilter(typeof(CurveElement));

      // A filter that matches any element that has an entity attached.
      // The filter takes the schema GUID of the entity we are looking for.
      var isAnnotationUsedFilter = new ExtensibleStorageFilter(new(RailingIdentityStorageV2.Guid));

      // Create a filter to combine the above conditions with a logical AND.
      return new LogicalAndFilter(isRailingFilter, isAnnotationUsedFilter);
    }

    private ChangeType GetChangeType() {
      return Element.GetChangeTypeAny();
    }

    /// <summary>
    /// Fires on any change to a curve element that carries the railing identity entity, and asks
    /// whether the railings tied to it should be deleted or detached.
    /// </summary>
    public void Execute(UpdaterData data) {
      // return if any synchronisation is active or auto-resize is currently proceeds
      if (SynchronisationManager.IsSynchronisationActive) {
        return;
      }

      // Returns early while the flag is true; DisactivateUpdater clears it when a tracked wall
      // changes.
      if (RailingWallGeometryChangeUpdater.IsActive) {
        return;
      }
      // document
      _doc = data.GetDocument();
      //show message about if should delete railings or not. it's the Updater's job to select action according
      //to message response
      var isNowNeedToDeleteRailings = DetachRailingMessage.ShowDeleteMessage();
      // we'll delete railings only if isNowNeedToDeleteRailings is true;
      // as will as we'll attempts to rebase railings only if we don't need to delete them
      if (isNowNeedToDeleteRailings) {
        // collect all ids of customly modified railings with relative options
        // which will be marked as obsoleted
        var list = data.GetModifiedElementIds()
            .Select(_doc.GetElement)
            .SelectMany(RailingIdentityStorageV2.Get)
            .ToList();
        // Journal entries go first, while their railing ids are still in the list; the identity
        // links are removed after.
        RailingJournalV2.Delete(_doc, list.ToList());
        // remove all ids of customly modified railings 
        // which will bee marked as obsoleted
        RailingIdentityStorageV2.Remove(list.Select(_doc.GetElement).ToList());
        //remove modified elems from storage
        RailingIdentityStorageV2.Remove(data.GetModifiedElementIds().Select(_doc.GetElement).ToList());
      } else {
        // Detaching is handled through DetachRailingMessage; journal and identity storage are left
        // as they are.
        DetachRailingMessage.Throw(_doc);
      }
    }

    static public void Initialise(UIControlledApplication uiapplication) {
      var updater = new RailingGeometryChangeUpdater(uiapplication.ActiveAddInId);
      UpdaterRegistry.RegisterUpdater(updater, true);
      UpdaterRegistry.AddTrigger(updater.GetUpdaterId(),
        updater.GetElementFilter(), updater.GetChangeType());
    }

    static public void Unregister(UIControlledApplication uiapplication) {
      var updater = new RailingGeometryChangeUpdater(uiapplication.ActiveAddInId);
      UpdaterRegistry.UnregisterUpdater(updater.GetUpdaterId());
    }

    public UpdaterId GetUpdaterId() {
      return _updaterId;
    }

    public ChangePriority GetChangePriority() {
      return ChangePriority.FloorsRoofsStructuralWalls;
    }

    public string GetUpdaterName() {
      return "Railing geometry change updater";
    }

    public string GetAdditionalInformation() {
      return string.Empty;
    }
  }
}
