/*
 * Routes the add-in's request states to the Revit work done on filled regions and the elements
 * picked around them, with all shared state kept in GlobalSettings (the view model, the main form,
 * the pending temporary region id and the current request). EditFillRegionTypeMode disables the
 * form, creates a temporary region of the selected type and posts the Type Properties command.
 * PickProcessorMode then deletes that region, re-enables the form and reloads the region types
 * before starting a pick session. WorkWithFilledRegions turns the picked pool into regions, writes
 * their storage and an optional assembly, then clears the pool and queues the next picking
 * request.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using TreeAreaOutline.Handlers.ApplicationHandlers;
using TreeAreaOutline.Settings;

namespace TreeAreaOutline.MainBL
{
    /// <summary>
    /// Static class for storing all Versions of the Main Processor.
    /// </summary>
    public static class Modes
    {
        public static void PickProcessorMode(UIApplication uiapp, RequestId request)
        {
            // Null and InvalidElementId both mean no temporary region is pending, so the cleanup
            // below runs only for a real id left by EditFillRegionTypeMode.
            if (GlobalSettings.TempElementForEditType != null)
            {
                if (GlobalSettings.TempElementForEditType != ElementId.InvalidElementId)
                {
                    GlobalSettings.ViewDataModel.PoolOfPickedElements = new List<Entities.PickedElement>();

                    // The types are reloaded because the Type Properties dialog may have changed
                    // them; the selection falls back to the first type, or null when the document
                    // has none.
                    var filledRegions = Main.GetAllFilledRegionTypesFromDocument(uiapp.ActiveUIDocument.Document);
                    GlobalSettings.ViewDataModel.FilledRegionTypes = filledRegions;
                    GlobalSettings.ViewDataModel.SelectedFilledRegionType = GlobalSettings
                        .ViewDataModel.FilledRegionTypes.FirstOrDefault();

                    GlobalSettings.MainForm.IsEnabled = true;
                    DeleteTempRegion(uiapp, GlobalSettings.TempElementForEditType);
                    // Resetting the id to InvalidElementId makes the cleanup run only once per
                    // temporary region.
                    GlobalSettings.TempElementForEditType = ElementId.InvalidElementId;
                }
            }
            // The picker starts whether or not a cleanup happened.
            var pickProcessor = new PickProcessor();
            pickProcessor.Start(uiapp);
        }

        private static void DeleteTempRegion(UIApplication uiapp, ElementId elementId)
        {
            Document doc = uiapp.ActiveUIDocument.Document;
            // Deleting an element changes the document, so it needs its own open transaction,
            // named after this method.
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start(nameof(DeleteTempRegion));
                doc.Delete(elementId);
                transaction.Commit();
            }
        }
        
        /// <summary>
        /// Create path: Main.CreateShadows is given null instead of an existing region, and its
        /// result is returned unchanged.
        /// </summary>
        public static List<(
            Autodesk.Revit.DB.FilledRegion, 
            List<(Element, ElementId)>)> CreateFillRegionsMode(UIApplication uiapp)
        {
            var res = new List<(
                Autodesk.Revit.DB.FilledRegion,
                List<(Element, ElementId)>)>();
            UIDocument uidoc = uiapp.ActiveUIDocument;
            Document doc = uidoc.Document;
            
            res = Main.CreateShadows(uiapp, null);
            return res;
        }

        /// <summary>
        /// Edit path: the picked elements are widened to every region sharing their plantings, and
        /// CreateShadows runs once per region, with all results concatenated into one list.
        /// </summary>
        public static List<(
            Autodesk.Revit.DB.FilledRegion,
            List<(Element, ElementId)>)> EditFillRegionsMode(UIApplication uiapp)
        {
            var res = new List<(
                Autodesk.Revit.DB.FilledRegion,
                List<(Element, ElementId)>)>();
            UIDocument uidoc = uiapp.ActiveUIDocument;
            Document doc = uidoc.Document;
            
            List<Element> filledRegions = new List<Element>();
            filledRegions = GlobalSettings.ViewDataModel.PoolOfPickedElements.Select(x => x.Element).ToList();
            bool isNotUniqueWarning = false;
            // The helper sets the out flag when the regions are not unique; it is only read after
            // the loop.
            filledRegions = Main.GetAllFilledRegionsWithTheSamePlantings(doc, filledRegions, out isNotUniqueWarning);

            foreach (var filledRegion in filledRegions)
            {
                res.AddRange(Main.CreateShadows(uiapp, filledRegion));
            }

            // Showing the dialog after the loop gives at most one warning per call, whatever the
            // number of regions.
            if (isNotUniqueWarning)
            {
                TaskDialog.Show("WARNING".GetLocalizationGlobal(),
                    "SOME_CONTOUR_INTERSECT".GetLocalizationGlobal());
            }

            return res;
        }

        /// <summary>
        /// Opens the Revit Type Properties dialog for the selected region type by creating a
        /// temporary region, selecting it and posting the command. Once that region exists, the
        /// form stays disabled until PickProcessorMode deletes it.
        /// </summary>
        public static void EditFillRegionTypeMode(UIApplication uiapp)
        {
            UIDocument uidoc = uiapp.ActiveUIDocument;
            Document doc = uidoc.Document;
            // The form stays disabled while the temporary region exists; it is re-enabled here
            // only if creation fails, and otherwise by PickProcessorMode.
            GlobalSettings.MainForm.IsEnabled = false;
            
            Element tempRegion = Main.CreateTempRegionForEditType(
                doc,GlobalSettings.ViewDataModel.SelectedFilledRegionType.Id);
            if (tempRegion != null)
            {
                // Storing the id is what lets PickProcessorMode find and delete this region later.
                GlobalSettings.TempElementForEditType = tempRegion.Id;
                Main.SelectTempRegionForPostCommand(uiapp, tempRegion);

                RevitCommandId editTypeCommand = 
                    RevitCommandId.LookupPostableCommandId(PostableCommand.TypeProperties);
                // If the command id cannot be found, nothing is posted, but the region and the
                // disabled form remain until PickProcessorMode runs.
                if (editTypeCommand != null)
                {
                    // A posted command runs only after the current API call returns, so the dialog
                    // opens after this method has queued the next request.
                    uiapp.PostCommand(editTypeCommand);
                }
            }
            else
            {
                GlobalSettings.MainForm.IsEnabled = true;
            }
            // The next request follows the picking mode flag: element picking or filled-region
            // picking. WorkWithFilledRegions makes the same choice.
            if (GlobalSettings.ViewDataModel.IsPlantingAndAssembliesPickingMode)
            {
                GlobalSettings.CurrentState = RequestId.PickElements;
            }
            else
            {
                GlobalSettings.CurrentState = RequestId.PickFillRegions;
            }
            ApplicationFacade.MakeRequestWithoutForm(GlobalSettings.CurrentState);
        }

        /// <summary>
        /// Nothing happens for a null or empty pool. The first picked element alone picks the mode.
        /// For example, a pool of [filled region, planting] goes to edit mode, and a pool of
        /// [planting, filled region] goes to create mode.
        /// </summary>
        public static void WorkWithFilledRegions(UIApplication uiapp)
        {
            if (GlobalSettings.ViewDataModel.PoolOfPickedElements != null)
            {
                if (GlobalSettings.ViewDataModel.PoolOfPickedElements.Any())
                {
                    List<(FilledRegion, List<(Element, ElementId)>)> 
                        filledRegionsAndPlantingsCollection = null;
                    bool isEditMode = false;
                    if (GlobalSettings.ViewDataModel.PoolOfPickedElements.FirstOrDefault().IsFilledRegion)
                    {
                        isEditMode = true;
                    }

                    if (isEditMode)
                    {
                        filledRegionsAndPlantingsCollection = EditFillRegionsMode(uiapp);
                    }
                    else
                    {
                        filledRegionsAndPlantingsCollection = CreateFillRegionsMode(uiapp);
                        // Only the create path writes the plant and hole storage here; the edit
                        // path works on regions that already have storage.
                        Main.SetFilledRegionsStorageWithPlants(uiapp, filledRegionsAndPlantingsCollection);
                        Main.SetFilledRegionsStorageWithHolesFlag(uiapp, filledRegionsAndPlantingsCollection);
                    }

                    // An empty result skips storage and assembly work, but the pool is still
                    // cleared and picking is still re-queued.
                    if (filledRegionsAndPlantingsCollection.Any())
                    {
                        if (GlobalSettings.ViewDataModel.IsCreateAssemblyIsNeeded)
                        {
                            List<ElementId> elementIds = null;
                            // Assembly members come from the regions' stored plantings in edit
                            // mode, and from the ids of the picked elements in create mode.
                            if (isEditMode)
                            {
                                elementIds = Main.GetAllPlantingsFromFilledRegionStorage(
                                    uiapp, 
                                    filledRegionsAndPlantingsCollection
                                        .Select(x => x.Item1)
                                        .Cast<Element>()
                                        .ToList());
                            }
                            else
                            {
                                elementIds = GlobalSettings.ViewDataModel.PoolOfPickedElements
                                    .Select(x=>x.ElementId).ToList();
                            }

                            AssemblyInstance assemblyInstance =
                                Main.CreateAssemblyFromElements(uiapp, elementIds, filledRegionsAndPlantingsCollection);
                            // A null assembly skips the storage and comment-parameter write in
                            // this branch.
                            if (assemblyInstance != null)
                            {
                                Main.SetFilledRegionsStorageWithAssemblyAndSetParameter(uiapp, assemblyInstance, 
                                    filledRegionsAndPlantingsCollection, GlobalSettings.ViewDataModel.SelectedCommentType, GlobalSettings.ViewDataModel.CustomCommentText);
                            }
                        }
                        else
                        {
                            if (isEditMode)
                            {
                                // Without an assembly, edit mode updates the existing storage,
                                // while create mode writes new storage with a null assembly.
                                Main.UpdateRegionsStorageWithAssemblyAndSetParameter(uiapp, 
                                    filledRegionsAndPlantingsCollection, GlobalSettings.ViewDataModel.SelectedCommentType, GlobalSettings.ViewDataModel.CustomCommentText);
                            }
                            else
                            {
                                Main.SetFilledRegionsStorageWithAssemblyAndSetParameter(uiapp, 
                                    null, 
                                    filledRegionsAndPlantingsCollection, GlobalSettings.ViewDataModel.SelectedCommentType, GlobalSettings.ViewDataModel.CustomCommentText);
                            }
                        }
                    }
                    // The pool is cleared so the next picking pass starts empty.
                    GlobalSettings.ViewDataModel.PoolOfPickedElements = new List<Entities.PickedElement>();
                    if (GlobalSettings.ViewDataModel.IsPlantingAndAssembliesPickingMode)
                    {
                        GlobalSettings.CurrentState = RequestId.PickElements;
                    }
                    else
                    {
                        GlobalSettings.CurrentState = RequestId.PickFillRegions;
                    }

                    ApplicationFacade.MakeRequestWithoutForm(GlobalSettings.CurrentState);
                    // In ToFinish run mode, GlobalType is set to Exit after the next request has
                    // been queued.
                    if (GlobalSettings.RunMode == RunMode.ToFinish)
                    {
                        GlobalSettings.GlobalType = GlobalType.Exit;
                    }
                }
            }
        }
    }
}
