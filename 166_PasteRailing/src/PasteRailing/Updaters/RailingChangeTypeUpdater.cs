using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using PasteRailing.Messages;
using PasteRailing.SynchronisationManagerNS;
using PasteRailing.Storages;
using PasteRailing.MainLogic;
using MiscTools;

namespace PasteRailing.Updaters {
  /// <summary>
  /// Change RailingType
  /// </summary>
  public class RailingChangeTypeUpdater : IUpdater {
    private readonly UpdaterId _updaterId;
    private Document _doc;

    public RailingChangeTypeUpdater(AddInId appAddInId) {
      _updaterId = new UpdaterId(appAddInId, new Guid(RailingGuids.RailingChangeTypeUpdater));
    }

    private ElementFilter GetElementFilter() {
      // A filter that matches any instance of the Railing element class.
      var isRailingFilter = new ElementClassFilter(typeof(Railing));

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
    /// Re-places railings whose type changed and removes railings left outside the updated layout,
    /// asking first when tags depend on them.
    /// </summary>
    public void Execute(UpdaterData data) {
      if(SynchronisationManager.IsSynchronisationActive){return;}

      _doc = data.GetDocument();
      var modifiedElementIds = data.GetModifiedElementIds();
      // Ids are converted to unique ids because the journal and storage helpers look elements up
      // by unique id.
      var allChangedIds = modifiedElementIds.Select(_doc.GetElement).Select(e => e.UniqueId).ToList();
      var railingIdsSatisfyRulesForUpdate = new List<string>();

      foreach (var id in allChangedIds) {
        var isNeedToUpdateMemory = DoWorkForChangedRailing(id);
        if (isNeedToUpdateMemory) {
          railingIdsSatisfyRulesForUpdate.Add(id);
        }
      }

      ModifyWalls(railingIdsSatisfyRulesForUpdate);
    }

    private bool DoWorkForChangedRailing(string railingId) {
      var element = _doc.GetElement(railingId);
      if (element == null) return false;
      // Only railings for which ResetRailingType returns true take part in the wall update.
      return RailingJournalV2.ResetRailingType(element);
    }

    private void ModifyWalls(List<string> railingIdsSatisfyRulesForUpdate) {
      // railings, which satisfy rules as overlay railings by themselves
      var actualStateRailingIds
        = PrepareActualRailingIds(railingIdsSatisfyRulesForUpdate);

      // walls, attached to overlay railings
      var wallIdsWidhOverlayRailings
        = RailingJournalV2
          .GetWallsConnectedToRailings(_doc, actualStateRailingIds);

      // walls, joined to the ends of those walls
      var expandedWallIds = ExpandWallIds(wallIdsWidhOverlayRailings);

      // search railings which attached to walls with expanded list
      var railingsAttachedToWalls
        = RailingJournalV2.GetRailingsConnectedToWalls(_doc, expandedWallIds);

      // search all RelativeOption objects attached to actualStateRailingIds
      var relativeOptionsOnRailings
        = RailingJournalV2.CollectAllOptions(_doc, actualStateRailingIds);

      // filter out railings remained by user which don't belong to walls which contains overlay raillings
      var railingIdsRelativeToWalls = FilterRailings(railingsAttachedToWalls, relativeOptionsOnRailings);

      // to be on the safe side, find out options again to avoid collision with duplicated options objects
      // attached to another railings
      var wallIdsWidhValidOverlayRailings
        = RailingJournalV2.GetWallsConnectedToRailings(_doc, railingIdsRelativeToWalls);

      var allOverlayRailingIds = new List<ElementId>();

      foreach (var relativeOption in relativeOptionsOnRailings) {
        // select walls attached to Overlay railings
        var selectedWallIdsWidhOverlayRailings
          = RailingJournalV2
            .GetWallIdsByOptions(_doc, wallIdsWidhValidOverlayRailings, relativeOption);

        // Options that match no wall are skipped, so no empty PasteWallRailing is built.
        if (!selectedWallIdsWidhOverlayRailings.Any()) continue;

        PasteWallRailing pasteWallRailing
          = new PasteWallRailing(selectedWallIdsWidhOverlayRailings
            .Select(id => _doc.GetElement(id).Id)
            .ToList(), relativeOption);

        allOverlayRailingIds.AddRange(pasteWallRailing.warning_overlay_railings);
      }

      // show message to user how many railings are overlayed
      if (allOverlayRailingIds.Any()) {
        // Overlaps from every option set are collected first and reported in one message.
        OverlayRailingsMessage.Post(_doc, allOverlayRailingIds);
      }

      // railings which still exist in the document
      var railingToDelete 
        = railingIdsRelativeToWalls
          .Where(railingId => _doc.GetElement(railingId) != null)
          .ToList();

      if (railingToDelete.Any()) {
        // ask about annotations; railings are deleted directly only if there are no annotations
        var isAnnotationsMessagePosted = DeleteAnnotations(railingToDelete);
        var railingElementIds
          = railingToDelete
            .Select(railingId => _doc.GetElement(railingId))
            .Where(e => e != null)
            .Select(e => e.Id)
            .ToList();

        // When tags exist, deleting is left to the message posted in DeleteAnnotations, and
        // nothing is deleted here.
        if (!isAnnotationsMessagePosted && railingElementIds.Any()) {
          _doc.Delete(railingElementIds);
        }
      }

      // delete options that were created for deleted Railings
      RailingJournalV2.Delete(_doc, railingToDelete);
    }

    private IList<string> ExpandWallIds(IList<string> wallIds) {
      var processedIds = new HashSet<string>(wallIds);

      foreach (var wallId in wallIds) {
        var wall = _doc.GetElement(wallId) as Wall;
        if (wall == null) continue;
        var locationCurve = wall.Location as LocationCurve;
        if (locationCurve == null) continue;
        // A location curve has two ends, indexed 0 and 1.
        var wallsAdjacentToEndPoints 
          = Enumerable
            .Range(0, 2)
            .SelectMany(end => locationCurve
              .get_ElementsAtJoin(end)
              .Cast<Element>()
              .Select(e => e.UniqueId))
            .ToList();

        foreach (var id in wallsAdjacentToEndPoints) {
          // The HashSet drops walls reached from more than one end or wall.
          processedIds.Add(id);
        }
      }

      IList<string> result = processedIds.ToList();
      return result;
    }

    /// <summary>
    /// Returns true when a tag-deletion message was posted, and false when no railing has dependent
    /// tags.
    /// </summary>
    private bool DeleteAnnotations(List<string> railingIds) {
      var annotationIds
        = railingIds
          .Select(_doc.GetElement)
          .SelectMany(e => e.GetDependentElements(new ElementClassFilter(typeof(IndependentTag))))
          .ToList();

      if (!annotationIds.Any()) {
        return false;
      }

      var railingElementIds
        = railingIds
          .Select(railingId => _doc.GetElement(railingId))
          .Select(e => e.Id)
          .ToList();

      // The first list holds tags plus railings to delete; the second holds the tags alone.
      DeleteAnnotationsMessage.Post(_doc, annotationIds.Concat(railingElementIds).ToList(), annotationIds);

      return true;
    }

    private IList<string> PrepareActualRailingIds(IList<string> ids) {
      var railingsWithValidTypes = ids.Where(id => PreparedRailingSatisfyRules(id)).ToList();
      return railingsWithValidTypes;
    }

    /// <summary>
    /// Only railings with at least one option created automatically count for the update.
    /// </summary>
    private bool PreparedRailingSatisfyRules(string id) {
      var relativeOptions
        = RailingJournalV2
          .CollectAllOptions(_doc, new List<string> { id });
      var result
        = relativeOptions
          .Any(opt => opt.CreationOption.IsThe(CreationOption.Automatic));

      return result;
    }

    static public void Initialise(UIControlledApplication uiapplication) {
      var updater = new RailingChangeTypeUpdater(uiapplication.ActiveAddInId);
      UpdaterRegistry.RegisterUpdater(updater, true);
      UpdaterRegistry.AddTrigger(updater.GetUpdaterId(),
        updater.GetElementFilter(), updater.GetChangeType());
    }

    static public void Unregister(UIControlledApplication uiapplication) {
      var updater = new RailingChangeTypeUpdater(uiapplication.ActiveAddInId);
      UpdaterRegistry.UnregisterUpdater(updater.GetUpdaterId());
    }

    public UpdaterId GetUpdaterId() {
      return _updaterId;
    }

    public ChangePriority GetChangePriority() {
      return ChangePriority.FloorsRoofsStructuralWalls;
    }

    public string GetUpdaterName() {
      return "Railing change type updater";
    }

    public string GetAdditionalInformation() {
      return string.Empty;
    }

    private IList<string> FilterRailings(IList<string> railingIds, IList<WallRailingOptions> options) {
      var result = railingIds.Where(id => HaveRelativeOptions(id, options)).ToList();
      return result;
    }

    private bool HaveRelativeOptions(string id, IList<WallRailingOptions> options) {
      var relativeOptions
        = RailingJournalV2
          .CollectAllOptions(_doc, new List<string> { id });
      var result
        = relativeOptions
          .Any(opt => options.Any(option => option.Equal(opt)));

      return result;
    }
  }
}
