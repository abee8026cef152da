/*
 * Registers a Revit dynamic model updater that reacts to added and deleted elements in the same
 * change. On deletions, it loads unique ids from EnvTopoCalculationStorage, finds toposolids whose
 * stored ExistingTopoId field matches one of them, removes their stored link and clears a set of
 * shared parameters. On additions, it classifies each new element by an integer read from the
 * element that its RBS_MEP_SYSTEM_BAY_PARAM points to. Qualifying elements, or related elements
 * found through CutFillProcessing, become CalculateItem objects. All items gathered in one Execute
 * call go to a single CalculationClass run, and nothing runs while RvtEvents reports suspension.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using CutFillCalculation.Calculation;
using EnvParametersForToposolid.Entities;
using EnvParametersForToposolid.Events;
using EnvParametersForToposolid.Storages;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;

namespace EnvParametersForToposolid.Updaters
{
   public partial class ToposolidAdditionOrDeletionUpdater : IUpdater
   {
      /// <summary>
      /// Static and shared by all instances; GetUpdaterId returns whatever the most recent
      /// constructor stored here.
      /// </summary>
      private static UpdaterId Updater_id { get; set; }
      /// <summary>
      /// A fixed GUID, so the updater id stays the same across sessions for a given add-in id.
      /// </summary>
      private const string ID = "cd410d02-73b7-4ae5-87ee-42452594690b";

      /// <summary>
      /// Builds the updater id from the add-in id and a fixed guid, registers the updater, then
      /// sets its triggers. The id is static, so the last constructed instance determines it.
      /// </summary>
      public ToposolidAdditionOrDeletionUpdater(AddInId addInId)
      {
         Updater_id = new UpdaterId(addInId, new Guid(ID));
         RegisterUpdater();
         RegisterTriggers();
      }

      public void RegisterUpdater()
      {
         // Any earlier registration under the same id is removed with its triggers, so
         // constructing this class again replaces rather than fails.
         if (UpdaterRegistry.IsUpdaterRegistered(Updater_id))
         {
            UpdaterRegistry.RemoveAllTriggers(Updater_id);
            UpdaterRegistry.UnregisterUpdater(Updater_id);
         }

         // The second argument false registers the updater as not optional in the Revit updater
         // registry.
         UpdaterRegistry.RegisterUpdater(this, false);
      }

      public void Execute(UpdaterData data)
      {
         // Returning here skips both the deletion and the addition passes, so no parameters are
         // cleared and no calculation runs for this change.
         if (RvtEvents.IsSuspended)
         {
            return;
         }

         var doc = data.GetDocument();
         UIDocument uiDoc = new UIDocument(doc);

         // The current selection is captured once and passed to every CalculateItem built below.
         List<ElementId> selectedElementIdsList = uiDoc.Selection.GetElementIds().ToList();

         var calItems = new List<CalculateItem>();

         // This list only decides whether the deletion pass runs; the ids actually matched come
         // from storage, not from this list.
         var deletedIds = data.GetDeletedElementIds().ToList();


         if (deletedIds.Any())
         {
            var deletedElementUniqueIds = EnvTopoCalculationStorage.GetUniqueIdsOfDeletedElements(doc);
            if (deletedElementUniqueIds.Any())
            {
               // The false argument is passed through to the storage helper; a null result means
               // there is no schema, and the deletion pass ends.
               var envTopoSchema = EnvTopoCalculationStorage.GetStorageIfExist(doc, false);

               if (envTopoSchema != null)
               {
                  var fbExistingTopoId = envTopoSchema.GetField("ExistingTopoId");

                  // The field is read with Get<string> below, so the pass continues only when the
                  // schema declares that field as String.
                  if (fbExistingTopoId.ValueType.Name.Equals("String"))
                  {
                     // Narrows the search to toposolids that carry an entity of the storage
                     // schema, so GetEntity below reads that schema's data.
                     var allTopos = new FilteredElementCollector(doc)
                        .OfClass(typeof(Toposolid))
                        .WherePasses(new ExtensibleStorageFilter(EnvTopoCalculationStorage.GetStorageGuid())).ToList();


                     foreach (var itemId in deletedElementUniqueIds)
                     {
                        var toposolid = new List<Element>();

                        try
                        {
                           // Empty or null stored ids are excluded before comparing, so an entry
                           // with no link never matches an item id.
                           toposolid = allTopos
                              .Where(x => x.GetEntity(envTopoSchema).Get<string>(fbExistingTopoId) != null)
                              .Where(x => x.GetEntity(envTopoSchema).Get<string>(fbExistingTopoId) != string.Empty)
                              .Where(x => x.GetEntity(envTopoSchema).Get<string>(fbExistingTopoId) == itemId)
                              .ToList();
                        }
                        catch (Exception e)
                        {
                           // Any exception here ends the whole Execute call, so the addition pass
                           // and the calculation are skipped as well.
                           return;
                        }


                        if (toposolid.Any())
                        {
                           // удалим связь из EnvFinalResult
                           var envFinalTopo = toposolid
                              .Where(x => x.get_Parameter(new Guid("3e3bf438-a980-4070-8512-9b53c51d5be1")) != null)
                              .Where(x => x.get_Parameter(new Guid("214c7196-8956-4d1d-8b70-2cfdf808ca5f")).HasValue)
                              .Where(x => x.get_Parameter(new Guid("a5cff545-fe6d-4e91-a27d-a04c80791c4c")).AsInteger() ==
                                          0)
                              .ToList();


                           foreach (var item in envFinalTopo)
                           {
                              var fbExistingTopoState = item.get_Parameter(new Guid(
                                 "3e3bf438-a980-4070-8512-9b53c51d5be1"));

                              var fbLinkToExistingTopoUniqueId =
                                 item.get_Parameter(new Guid(
                                    "3d61f443-afdf-423c-b89c-42619912f7fc"));

                              var fbExistingTopoUnixTimeFinishDate = item.get_Parameter(new Guid(
                                 "214c7196-8956-4d1d-8b70-2cfdf808ca5f"));

                              var fbExistingTopoUnixTimeNowDate = item.get_Parameter(new Guid(
                                 "4696eae1-a3ae-4bfa-b071-f638f31aec4a"));

                              var fbExistingSurfaceWasDeleted = item.get_Parameter(
                                 new Guid("a5cff545-fe6d-4e91-a27d-a04c80791c4c"));

                              // The stored link is removed for each matched toposolid, even when
                              // the parameter checks below fail.
                              EnvTopoCalculationStorage.DeleteLinkedExistingTopoId(doc, item.Id);


                              // Clearing happens only when all five parameters exist;
                              // fbExistingTopoState is needed only for this check.
                              if (fbExistingTopoState != null &&
                                  fbLinkToExistingTopoUniqueId != null &&
                                  fbExistingTopoUnixTimeFinishDate != null &&
                                  fbExistingTopoUnixTimeNowDate != null &&
                                  fbExistingSurfaceWasDeleted != null)
                              {
                                 if (fbLinkToExistingTopoUniqueId.HasValue)
                                 {
                                    fbLinkToExistingTopoUniqueId.ClearValue();
                                 }

                                 if (fbExistingTopoUnixTimeFinishDate.HasValue)
                                 {
                                    fbExistingTopoUnixTimeFinishDate.ClearValue();
                                 }

                                 if (fbExistingTopoUnixTimeNowDate.HasValue)
                                 {
                                    fbExistingTopoUnixTimeNowDate.ClearValue();
                                 }

                                 // Unlike the three above, this parameter is cleared without first
                                 // checking HasValue.
                                 fbExistingSurfaceWasDeleted.ClearValue();
                              }
                           }
                        }
                     }
                  }
               }
            }
         }


         var addedIds = data.GetAddedElementIds().ToList();

         if (addedIds.Any())
         {
            // GetElement is called again in Select; elements that resolve to null are dropped
            // first.
            var addedElements = addedIds
               .Where(x => doc.GetElement(x) != null)
               .Select(x => doc.GetElement(x)).ToList();


            foreach (var item in addedElements)
            {
               // A missing parameter yields InvalidElementId, so the check below skips items that
               // lack it.
               var bayOfItemId = item.get_Parameter(BuiltInParameter.RBS_MEP_SYSTEM_BAY_PARAM)
                                    ?.AsElementId() ??
                                 ElementId.InvalidElementId;

               if (bayOfItemId.Value != ElementId.InvalidElementId.Value)
               {
                  var bayOfItem = doc.GetElement(bayOfItemId);

                  if (bayOfItem != null)
                  {
                     // Reads the integer on the element that the item's parameter points to,
                     // defaulting to 0 when that parameter is absent.
                     var bayCompareIn =
                        bayOfItem.get_Parameter(BuiltInParameter.MEP_ANALYSIS_DISPLAY_REPORT_PARAM)
                                 ?.AsInteger() ?? 0;

                     // The sign picks the path: 0 searches for related elements, a positive value
                     // such as 2 processes the item itself, and a negative value such as -1
                     // matches neither branch.
                     if (bayCompareIn == 0) // это только для топоподосновы
                     {
                        List<Element> newToposolidElements = null;

                        try
                        {
                           // If item is not a Toposolid, the call receives null; any exception
                           // leaves the list null, so no items are added for this element.
                           newToposolidElements =
                              CutFillProcessing.FindNewTopoElements(item as Toposolid);
                        }
                        catch (Exception e)
                        {
                        }


                        if (newToposolidElements != null)
                        {
                           // Keeps found elements that have the first shared parameter, have a
                           // value in the second, and whose third reads 0 as an integer.
                           var elementsWithoutUniqueId = newToposolidElements
                              .Where(x => x.get_Parameter(new Guid("1bba6269-36bc-4b1b-8b5d-66c8c62e40e4")) != null)
                              .Where(x => x.get_Parameter(new Guid("b19e89da-de31-4da3-91b3-7d19ace5f2f8")).HasValue)
                              .Where(x => x.get_Parameter(new Guid("73008200-9da2-4def-8700-7e3b5ebd8217")).AsInteger() ==
                                          0)
                              .ToList();

                           foreach (var elementWithoutUniqueId in elementsWithoutUniqueId)
                           {
                              var fbLinkToExistingTopoUniqueId =
                                 elementWithoutUniqueId.get_Parameter(
                                    new Guid("3d61f443-afdf-423c-b89c-42619912f7fc"));
                              var fbExistingTopoUnixTimeFinishDate =
                                 elementWithoutUniqueId.get_Parameter(new Guid(
                                    "214c7196-8956-4d1d-8b70-2cfdf808ca5f"));
                              var fbExistingTopoUnixTimeNowDate = elementWithoutUniqueId.get_Parameter(new Guid(
                                 "4696eae1-a3ae-4bfa-b071-f638f31aec4a"));
                              var fbExistingSurfaceWasDeleted = elementWithoutUniqueId.get_Parameter(new Guid(
                                 "a5cff545-fe6d-4e91-a27d-a04c80791c4c"));


                              // All four parameters handed to CalculateItem must exist on the
                              // found element.
                              if (fbLinkToExistingTopoUniqueId != null &&
                                  fbExistingTopoUnixTimeFinishDate != null &&
                                  fbExistingTopoUnixTimeNowDate != null &&
                                  fbExistingSurfaceWasDeleted != null)
                              {
                                 var bayOfElementId = elementWithoutUniqueId
                                                         .get_Parameter(BuiltInParameter.RBS_MEP_SYSTEM_BAY_PARAM)
                                                         ?.AsElementId() ??
                                                      ElementId.InvalidElementId;

                                 // The found element's own reference must resolve to an element
                                 // whose integer is positive. This is the opposite test to the one
                                 // the added item passed.
                                 if (bayOfElementId.Value != ElementId.InvalidElementId.Value)
                                 {
                                    var bayOfElement = doc.GetElement(bayOfElementId);

                                    if (bayOfElement != null)
                                    {
                                       var elementCompareIn =
                                          bayOfElement.get_Parameter(BuiltInParameter.MEP_ANALYSIS_DISPLAY_REPORT_PARAM)
                                             ?.AsInteger() ?? 0;

                                       if (elementCompareIn > 0)
                                       {
                                          var calItem =
                                             new CalculateItem(elementWithoutUniqueId, fbLinkToExistingTopoUniqueId,
                                                fbExistingTopoUnixTimeFinishDate, fbExistingTopoUnixTimeNowDate,
                                                fbExistingSurfaceWasDeleted, false, selectedElementIdsList);

                                          calItems.Add(calItem);
                                       }
                                    }
                                 }
                              }
                           }
                        }
                     }
                     else if (bayCompareIn > 0)
                     {
                        // This path uses the added item itself rather than searching for related
                        // elements.
                        var fbExistingTopoState =
                           item.get_Parameter(
                              new Guid("3e3bf438-a980-4070-8512-9b53c51d5be1"));
                        var fbLinkToExistingTopoUniqueId =
                           item.get_Parameter(
                              new Guid("3d61f443-afdf-423c-b89c-42619912f7fc"));
                        var fbExistingTopoUnixTimeFinishDate = item.get_Parameter(new Guid(
                           "214c7196-8956-4d1d-8b70-2cfdf808ca5f"));
                        var fbExistingTopoUnixTimeNowDate = item.get_Parameter(new Guid(
                           "4696eae1-a3ae-4bfa-b071-f638f31aec4a"));
                        var fbExistingSurfaceWasDeleted = item.get_Parameter(new Guid(
                           "a5cff545-fe6d-4e91-a27d-a04c80791c4c"));


                        if (fbExistingTopoState != null &&
                            fbLinkToExistingTopoUniqueId != null &&
                            fbExistingTopoUnixTimeFinishDate != null &&
                            fbExistingTopoUnixTimeNowDate != null &&
                            fbExistingSurfaceWasDeleted != null)
                        {
                           // Only items whose fbExistingTopoState reads 0 produce a CalculateItem.
                           if (fbExistingTopoState.AsInteger() == 0)
                           {
                              var calItem =
                                 new CalculateItem(item, fbLinkToExistingTopoUniqueId,
                                    fbExistingTopoUnixTimeFinishDate, fbExistingTopoUnixTimeNowDate,
                                    fbExistingSurfaceWasDeleted, false, selectedElementIdsList);

                              calItems.Add(calItem);
                           }
                        }
                     }
                  }
               }
            }
         }

         // The deletion pass adds no items, so a change that only deletes elements never starts a
         // calculation.
         if (calItems.Any())
         {
            var calculation = new CalculationClass(calItems);
            // A UIApplication is built from the document's Application, because the updater data
            // carries no UI objects.
            calculation.Calculate(new UIApplication(data.GetDocument().Application));
         }
      }

      public string GetAdditionalInformation()
      {
         return "Find deleted and added topo elements";
      }

      public ChangePriority GetChangePriority()
      {
         // Revit uses this priority to order this updater relative to other registered updaters.
         ChangePriority changePriority = ChangePriority.MassingAndSite;
         return changePriority;
      }

      /// <summary>
      /// Returns the static id that the most recent constructor set.
      /// </summary>
      public UpdaterId GetUpdaterId() => Updater_id;
      public string GetUpdaterName() => "TopoUpdater";
   }
}
