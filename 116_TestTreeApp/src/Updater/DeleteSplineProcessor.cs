/*
 * Keeps plant storage consistent when spline lines are deleted: a Revit dynamic updater fires when
 * line elements carrying the spline schema are deleted, then cleans up plants in the active view
 * that still point at a missing line. Construction registers the updater and then attaches its
 * trigger, in that order, because AddTrigger only acts once the id is registered. Execute finds
 * the dangling spline ids through the plants and passes them one by one to DeleteSplineData,
 * threading the user's disassemble answer through the calls. Assemblies chosen for disassembly are
 * gathered in the shared ApplicationSettings.AssemblyInstances list and handed off as a
 * DisassembleMode request after the loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using TestTreeApp.Common;
using TestTreeApp.Handlers;
using TestTreeApp.TreeConnection;

namespace TestTreeApp.Updater
{
    /// <summary>
    /// Удаление сплайна с чертежных видов
    /// </summary>
    public class DeleteSplineProcessor : IUpdater
    {
        private UpdaterId updaterId;

        UpdaterId UpdaterId { get => updaterId; set => updaterId = value; }

        public DeleteSplineProcessor(AddInId addInId)
        {
            // The id pairs the add-in id with a fixed GUID, so every construction yields the same
            // id and Register can find an earlier registration of it.
            UpdaterId = new UpdaterId(addInId, new Guid(Constants.DeleteSplineUpdaterGuid));
            Register();
            AddTrigger();
        }

        /// <summary>
        /// The Revit API rejects registering an id that is already registered, so any earlier
        /// registration and its triggers are removed first; the updater is then registered as
        /// optional, so a document does not warn when it is absent.
        /// </summary>
        private void Register()
        {
            var isUpdaterRegistered = UpdaterRegistry.IsUpdaterRegistered(UpdaterId);

            if (isUpdaterRegistered)
            {
                UpdaterRegistry.RemoveAllTriggers(UpdaterId);
                UpdaterRegistry.UnregisterUpdater(UpdaterId);
            }

            UpdaterRegistry.RegisterUpdater(this, true);
        }

        /// <summary>
        /// Does nothing when the id is not registered; otherwise existing triggers are cleared, so
        /// repeated calls do not stack duplicates.
        /// </summary>
        private void AddTrigger()
        {
            var isUpdaterRegistered = UpdaterId != null && UpdaterRegistry.IsUpdaterRegistered(UpdaterId);

            if (isUpdaterRegistered)
            {
                UpdaterRegistry.RemoveAllTriggers(UpdaterId);
                // The trigger matches only elements that are both in the Lines category and carry
                // an entity of the new-spline schema, and it fires only on their deletion.
                var filter = new LogicalAndFilter(new ElementCategoryFilter(BuiltInCategory.OST_Lines),
                    new ExtensibleStorageFilter(new Guid(StorageUtils.GetStorageGuid(StorageMode.NewSpline))));

                UpdaterRegistry.AddTrigger(UpdaterId, filter, Element.GetChangeTypeElementDeletion());
            }
        }

        /// <summary>
        /// Returns at once during synchronization or while line scatter is active. The deleted ids
        /// are not read from the update data; they are recomputed from the plants' stored
        /// references.
        /// </summary>
        void IUpdater.Execute(UpdaterData data)
        {
            if (SyncStateTracker.IsSynchronizing())
                return;

            if (ApplicationSettings.LineScatterActive == LineScatterActive.Active)
                return;

            try
            {
                var doc = data.GetDocument();

                var modifyList = GetListOfElementsModified(doc);
                // Starts as null, meaning the user has not been asked yet; each call returns the
                // value for the next one, so the dialog appears at most once per run.
                var isPressedYes = default(bool?);
                // Cleared before the loop so only assemblies collected in this run reach the
                // disassemble request below; DeleteSplineData creates the list on first use.
                ApplicationSettings.AssemblyInstances = null;

                foreach (var deletedSpline in modifyList)
                {
                    isPressedYes = DeleteSplineData(doc, deletedSpline, isPressedYes);
                }

                // The list only grows after the user answers Yes, so a non-empty list switches the
                // state to DisassembleMode and makes the request without a form.
                if (ApplicationSettings.AssemblyInstances != null &&
                    ApplicationSettings.AssemblyInstances.Any())
                {
                    ApplicationSettings.CurrentState = RequestId.DisassembleMode;
                    ApplicationFacade.MakeRequestWithoutForm(ApplicationSettings.CurrentState);
                }
            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        /// Returns the distinct keys stored by planting instances in the active view that no longer
        /// resolve to an element, or an empty list if the plant schema does not exist. Plants
        /// without the entity or with an empty dictionary are skipped. Example: plant A holds
        /// {u1:0, u2:1} and plant B holds {u2:0}; the keys u1, u2, u2 reduce to u1, u2, and only u2
        /// remains once GetElement(u2) returns null.
        /// </summary>
        private List<string> GetListOfElementsModified(Document doc)
        {
            var storage = default(Schema);
            var modifyList = new List<string>();

            var isStorageExist = (storage = StorageUtils.GetStorageIfExist(doc, false, StorageMode.NewPlant)) != null;
            if (isStorageExist)
            {
                var field = storage.GetField(Constants.PlantStorage);

                var plantsOnView = new FilteredElementCollector(doc, doc.ActiveView.Id)
                    .OfClass(typeof(FamilyInstance))
                    .OfCategory(BuiltInCategory.OST_Planting);

                modifyList = plantsOnView
                    .Where(a => a.GetEntity(storage).Schema != null)
                    .Where(a => a.GetEntity(storage).Get<IDictionary<string, int>>(field).Any())
                    .Select(a => a.GetEntity(storage).Get<IDictionary<string, int>>(field))
                    .SelectMany(b => b.Select(a => a.Key))
                    .Distinct()
                    .Where(a => doc.GetElement(a) == null)
                    .ToList();
            }

            return modifyList;
        }

        /// <summary>
        /// Removes a deleted spline's key from the plants in the active view and, outside
        /// ShowSelected mode, decides whether the assembly holding those plants is queued for
        /// disassembly. If the spline still resolves to an element, nothing changes and
        /// isPressedYes is returned as given.
        /// </summary>
        public static bool? DeleteSplineData(Document doc, string deletedSpline, bool? isPressedYes)
        {
            if (doc.GetElement(deletedSpline) == null)
            {
                if (ApplicationSettings.FindExistingMode != FindExistingMode.ShowSelected)
                {
                    Schema storagePlant;
                    var storageAsmbl = StorageUtils.GetStorageIfExist(doc, false, StorageMode.Assembly);
                    var storageLineScatterAsmbl = StorageUtils.GetStorageIfExist(doc, false,
                        StorageMode.LineScatterAsmbl);

                    var isStorageExist = (storagePlant = StorageUtils.GetStorageIfExist(doc, false, StorageMode.NewPlant)) != null;
                    if (isStorageExist)
                    {
                        var field = storagePlant.GetField(Constants.PlantStorage);

                        var allPlantsOnActiveView = new FilteredElementCollector(doc, doc.ActiveView.Id)
                            .OfClass(typeof(FamilyInstance))
                            .OfCategory(BuiltInCategory.OST_Planting);

                        // Only plants whose stored dictionary contains the deleted spline's key
                        // are affected; with none, the method returns without any change.
                        var plantsToCleanupOnView = allPlantsOnActiveView
                            .Where(a => a.GetEntity(storagePlant).Schema != null)
                            .Where(a => a.GetEntity(storagePlant).Get<IDictionary<string, int>>(field).ContainsKey(deletedSpline))
                            .ToList();

                        var isPlantsOnView = plantsToCleanupOnView.Any();

                        if (isPlantsOnView)
                        {
                            ElementId assemblyFoundByPlants = null;
                            // The assembly checks run only when CheckIfPlantsInOneAssembly reports
                            // true; the plant storage update further down runs either way.
                            if (AssemblyBL.CheckIfPlantsInOneAssembly(doc,plantsToCleanupOnView, out assemblyFoundByPlants))
                            {
                                // Assembly and line-scatter schemas missing from the document are
                                // dropped; with neither present, the assembly checks are skipped.
                                var schemaStorages = new List<Schema>() { storageAsmbl, storageLineScatterAsmbl }.Where(a => a != null).ToList();
                                var areStoragesExist = schemaStorages.Any();
                                if (areStoragesExist)
                                {
                                    if (assemblyFoundByPlants != null)
                                    {
                                        var assemblyInstanceByStorage = doc.GetElement(assemblyFoundByPlants) as AssemblyInstance;
                                        // Keeps the schemas of which the assembly carries an
                                        // entity; the dialog below is considered only when at
                                        // least one remains.
                                        var connectionsExist = schemaStorages.Where(a =>
                                                                   assemblyInstanceByStorage.GetEntity(a).Schema != null)
                                                               .ToList();

                                        var disassembleFlagIsTrue = false;
                                        // When the assembly's HasTreeLineConnection value differs
                                        // from the default, StorageShapes is called on it with an
                                        // empty string and the flag is set, which suppresses the
                                        // disassemble dialog.
                                        var isStorageTree = storageLineScatterAsmbl != null;
                                        if (isStorageTree)
                                        {
                                            var field2 = storageLineScatterAsmbl.GetField(Constants.HasTreeLineConnection);
                                            if (assemblyInstanceByStorage.GetEntity(storageLineScatterAsmbl).Schema != null)
                                            {
                                                if (assemblyInstanceByStorage.GetEntity(storageLineScatterAsmbl).Get<string>(field2) != Constants.DefaultStringValue)
                                                {
                                                    disassembleFlagIsTrue = true;
                                                    StorageUtils.StorageShapes(doc, storageLineScatterAsmbl,assemblyInstanceByStorage, string.Empty, true);
                                                }
                                            }
                                        }

                                        if (connectionsExist.Any() && disassembleFlagIsTrue == false)
                                        {
                                            // Only the first spline that reaches this point in a
                                            // run shows the dialog; Yes gives true, while No or
                                            // cancelling gives false, and later splines reuse that
                                            // answer.
                                            if (isPressedYes == null)
                                            {
                                                var taskDialog = new TaskDialog(Localizer.Translate(Constants.MessageTextDeleteSpline))
                                                {
                                                    MainContent = Localizer.Translate(Constants.MessageDisassemble),
                                                    AllowCancellation = true,
                                                    CommonButtons = TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No
                                                };

                                                var result = taskDialog.Show();

                                                if (result == TaskDialogResult.Yes)
                                                {
                                                    isPressedYes = true;
                                                }
                                                else
                                                {
                                                    isPressedYes = false;
                                                }
                                            }

                                            if (isPressedYes != null && (bool)isPressedYes)
                                            {
                                                if (assemblyInstanceByStorage != null)
                                                {
                                                    // Created on first use because Execute resets the
                                                    // shared list to null before each run.
                                                    if (ApplicationSettings.AssemblyInstances == null)
                                                    {
                                                        ApplicationSettings.AssemblyInstances = new List<AssemblyInstance>();
                                                    }

                                                    var isAssemblyExist =
                                                        ApplicationSettings.AssemblyInstances
                                                            .Where(a =>
                                                                a.GetEntity(storagePlant).Schema != null)
                                                            .Any();

                                                    if (isAssemblyExist == false)
                                                    {
                                                        ApplicationSettings.AssemblyInstances.Add(assemblyInstanceByStorage);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Runs whenever affected plants exist, whatever the assembly outcome,
                            // passing those plants and the deleted key to UpdatePlantStorage.
                            StorageUtils.UpdatePlantStorage(storagePlant, field, plantsToCleanupOnView, deletedSpline);

                            // After the plant update, StorageShapes is called with an empty string
                            // on every line scatter that
                            // GetAllTransformingLineScattersWithoutTreeconnectionElements returns.
                            var allLines = AssemblyBL.GetAllTransformingLineScattersWithoutTreeconnectionElements(doc);

                            var isLineScattererNotHasTreeLines = allLines.Any();

                            if (isLineScattererNotHasTreeLines)
                            {
                                foreach (var lineScatter in allLines)
                                {
                                    StorageUtils.StorageShapes(doc, storageLineScatterAsmbl, lineScatter, string.Empty, true);
                                }
                            }
                        }
                    }
                }
                else
                {

                    // ShowSelected mode repeats the plant lookup but only runs UpdatePlantStorage,
                    // with no assembly check, dialog or line-scatter update.
                    Schema storage;

                    var isStorageExist = (storage = StorageUtils.GetStorageIfExist(doc, false, StorageMode.NewPlant)) != null;
                    if (isStorageExist)
                    {
                        var field = storage.GetField(Constants.PlantStorage);

                        var plantsOnView = new FilteredElementCollector(doc, doc.ActiveView.Id)
                                .OfClass(typeof(FamilyInstance))
                                .OfCategory(BuiltInCategory.OST_Planting);

                        var plantToSave = plantsOnView
                            .Where(a =>
                                a.GetEntity(storage).Schema != null)
                            .Where(a =>
                                a.GetEntity(storage).Get<IDictionary<string, int>>(field).ContainsKey(deletedSpline))
                            .ToList();

                        var isPlantsOnView = plantToSave.Any();

                        if (isPlantsOnView)
                        {
                            StorageUtils.UpdatePlantStorage(storage, field, plantToSave, deletedSpline);
                        }
                    }
                }
            }

            // Example: with three dangling splines where only the second passes the assembly
            // checks, the first call returns null, the second shows the dialog and returns false
            // on No, and the third receives false and returns it without asking.
            return isPressedYes;
        }

        string IUpdater.GetAdditionalInformation() => "Plants storage changer for views";

        ChangePriority IUpdater.GetChangePriority() => ChangePriority.Annotations;

        UpdaterId IUpdater.GetUpdaterId() => UpdaterId;

        string IUpdater.GetUpdaterName() => "Delete Spline Processor";
    }
}
