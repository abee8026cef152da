/*
 * Keeps plant data in step when spline lines are deleted: a Revit updater fires on deletion of
 * line elements that carry the NewSpline storage entity. Execute finds spline ids still listed in
 * the plant instances of the active view that no longer resolve to an element, and runs
 * DeleteSplineData for each one. That method drops the spline from the plants' storage and may
 * collect an assembly to take apart. The user's answer is carried between calls as a nullable
 * bool, so the question is asked at most once per run. The assemblies collected in
 * ApplicationSettings.AssemblyInstances lead to one disassemble request at the end.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using TestTreeApp.Common;
using TestTreeApp.Handlers;
using TestTreeApp.TreeConnection;

namespace TestTreeApp.Updater
{
    public class DeleteSplineProcessor : IUpdater
    {
        /// <summary>
        /// The steps must run in this order: the id has to exist before registration, and
        /// InitializeTrigger only adds triggers once the id is registered.
        /// </summary>
        public DeleteSplineProcessor(AddInId addInId)
        {
            // Every instance gets the same fixed GUID, so a new instance finds and replaces any
            // earlier registration under this id.
            this.UpdaterId = new UpdaterId(addInId, new Guid("4ECBF3F9-F59C-4FD0-9BA1-600A3E53AC97"));

            this.InitializeUpdater();

            this.InitializeTrigger();
        }

        private UpdaterId UpdaterId { get; set; }

        private void InitializeUpdater()
        {
            // Any earlier registration and its triggers are removed first, so RegisterUpdater
            // always starts from a fresh id; the true argument registers the updater as optional.
            var isAlreadyRegistered = UpdaterRegistry.IsUpdaterRegistered(this.UpdaterId);
            if (isAlreadyRegistered)
            {
                UpdaterRegistry.RemoveAllTriggers(this.UpdaterId);
                UpdaterRegistry.UnregisterUpdater(this.UpdaterId);
            }

            UpdaterRegistry.RegisterUpdater(this, true);
        }

        private void InitializeTrigger()
        {
            // When registration did not take place, no trigger is added, and Execute is then never
            // called.
            var isAlreadyRegistered = this.UpdaterId != null && UpdaterRegistry.IsUpdaterRegistered(this.UpdaterId);

            if (isAlreadyRegistered)
            {
                UpdaterRegistry.RemoveAllTriggers(this.UpdaterId);

                // The trigger matches only line-category elements that hold an entity of the
                // NewSpline schema; other deleted lines do not start the updater.
                var filter = new LogicalAndFilter(
                    new ElementCategoryFilter(BuiltInCategory.OST_Lines),
                    new ExtensibleStorageFilter(new Guid(StorageUtils.GetStorageGuid(StorageMode.NewSpline))));

                UpdaterRegistry.AddTrigger(this.UpdaterId, filter, Element.GetChangeTypeElementDeletion());
            }
        }

        void IUpdater.Execute(UpdaterData data)
        {
            // In a background service, or while a line scatter is running, the updater does
            // nothing, so no dialog is shown and no storage is changed.
            if (ApplicationFacade.IsBackgroundService) { return; }
            if (ApplicationSettings.LineScatterActive == LineScatterActive.Active)
                return;

            try
            {
                var doc = data.GetDocument();
                // The ids come from the plants' stored dictionaries, not from the UpdaterData, so
                // only deleted splines that some plant still refers to are handled.
                var deletedElements = this.GetDeletedElementTags(doc);

                // Null means the user has not been asked yet; the first dialog sets this value,
                // and later splines in the same run reuse it.
                bool? isPressedYes = null;
                // The shared list is cleared so this run only disassembles the assemblies it
                // collects itself.
                ApplicationSettings.AssemblyInstances = null;
                foreach (var deletedSpline in deletedElements)
                {
                    isPressedYes = DeleteSplineData(doc, deletedSpline, isPressedYes);
                }
                // The disassemble request is made once, after all splines are processed, and only
                // if at least one assembly was collected.
                if (ApplicationSettings.AssemblyInstances != null && ApplicationSettings.AssemblyInstances.Any())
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
        /// Returns the distinct spline unique ids held as keys in the plant dictionaries that no
        /// longer resolve to an element. For example, plant A {s1:0, s2:1} and plant B {s2:0} with
        /// s2 deleted give [s2]. When the plant schema does not exist, the list is empty.
        /// </summary>
        private List<string> GetDeletedElementTags(Document doc)
        {
            var deletedTags = new List<string>();

            // Get plant storage
            var storage = StorageUtils.GetStorageIfExist(doc, false, StorageMode.NewPlant);

            if (storage != null)
            {
                // Get used spline ids
                var transformingLinesStoredInPlants = storage.GetField(Constants.IdsField);
                // Only planting family instances in the active view are scanned, so plants visible
                // only in other views add no ids.
                var scatterTags = new FilteredElementCollector(doc, doc.ActiveView.Id)
                    .OfClass(typeof(FamilyInstance))
                    .OfCategory(BuiltInCategory.OST_Planting)
                    .Where(x => x.GetEntity(storage).IsValid())
                    .Where(x => x.GetEntity(storage).Get<IDictionary<string, int>>(transformingLinesStoredInPlants) != null)
                    .Select(x => x.GetEntity(storage).Get<IDictionary<string, int>>(transformingLinesStoredInPlants))
                    .SelectMany(dictionary => dictionary.Keys)
                    .Distinct()
                    .Where(x => doc.GetElement(x) == null)
                    .ToList();
                deletedTags = scatterTags;
            }

            return deletedTags;
        }

        /// <summary>
        /// Removes one deleted spline from the plant storage and, outside ShowSelected mode, may
        /// queue the plants' assembly for disassembly. Returns the user's answer so the caller can
        /// pass it to the next call. If the id still resolves to an element, nothing happens and
        /// the answer given is returned unchanged.
        /// </summary>
        public static bool? DeleteSplineData(Document doc, string deletedSpline, bool? isPressedYes)
        {
            if (doc.GetElement(deletedSpline) == null)
            {
                // In ShowSelected mode (else branch), only the plant storage is updated: no
                // dialog, no assembly handling and no scatter refresh.
                if (ApplicationSettings.FindExistingMode != FindExistingMode.ShowSelected)
                {
                    // Get plant storage
                    var plantStorage = StorageUtils.GetStorageIfExist(doc, false, StorageMode.NewPlant);
                    // Get assembly extensible storage
                    var assemblyStorage = StorageUtils.GetStorageIfExist(doc, false, StorageMode.Assembly);
                    // Get plant ES line scatter storage
                    var plantScatterStorage = StorageUtils.GetStorageIfExist(doc, false, StorageMode.LineScatterAsmbl);
                    if (plantStorage != null)
                    {
                        // Get used spline ids
                        var transformingLinesStoredInPlants = plantStorage.GetField(Constants.IdsField);
                        // Get plants in the active view that refer to the deleted spline
                        var scatterTags = new FilteredElementCollector(doc, doc.ActiveView.Id)
                            .OfClass(typeof(FamilyInstance))
                            .OfCategory(BuiltInCategory.OST_Planting)
                            .Where(x => x.GetEntity(plantStorage).IsValid())
                            .Where(x => x.GetEntity(plantStorage).Get<IDictionary<string, int>>(transformingLinesStoredInPlants).ContainsKey(deletedSpline))
                            .ToList();

                        // Whatever the assembly outcome or the user's answer, the storage of these
                        // plants is updated afterwards.
                        if (scatterTags.Any())
                        {
                            // Check if the plants are in one assembly
                            ElementId assemblyInstanceId = null;
                            // The out parameter receives the shared assembly's id when the plants
                            // belong to one assembly.
                            var contain = AssemblyBL.CheckIfPlantsInOneAssembly(doc, scatterTags, out assemblyInstanceId);
                            if (contain)
                            {
                                // Get existing assembly schemas
                                var storages = new List<Schema>() { assemblyStorage, plantScatterStorage }.Where(x => x != null).ToList();
                                var isContain = storages.Any();
                                if (isContain)
                                {
                                    // Collect the assembly for disassembling
                                    if (assemblyInstanceId != null)
                                    {
                                        var newAssemblyInstance = doc.GetElement(assemblyInstanceId) as AssemblyInstance;
                                        // These are the schemas that actually hold a valid entity
                                        // on this assembly; the prompt depends on there being at
                                        // least one.
                                        var assemblyESData = storages.Where(x => newAssemblyInstance.GetEntity(x).IsValid()).ToList();
                                        var isPlantAddedWithPlantScatter = false;
                                        if (plantScatterStorage != null)
                                        {
                                            var typeMarkName = plantScatterStorage.GetField(Constants.SourceField);
                                            if (newAssemblyInstance.GetEntity(plantScatterStorage).Schema != null)
                                            {
                                                // A source value other than the default product name
                                                // marks the assembly as made by the plant scatter:
                                                // its shapes are stored again, and the user is not
                                                // asked.
                                                if (newAssemblyInstance.GetEntity(plantScatterStorage).Get<string>(typeMarkName) != Constants.DefaultAssemblyProductName)
                                                {
                                                    isPlantAddedWithPlantScatter = true;
                                                    StorageUtils.StorageShapes(doc, plantScatterStorage, newAssemblyInstance, String.Empty, true);
                                                }
                                            }
                                        }
                                        if (assemblyESData.Any() && !isPlantAddedWithPlantScatter)
                                        {
                                            // The dialog appears only while no answer exists; Yes
                                            // gives true, and No or a cancelled dialog gives
                                            // false.
                                            if (!isPressedYes.HasValue)
                                            {
                                                TaskDialog taskDialog = new TaskDialog(LanguageManager.Translate("Убрать продукцию растения из состава сборки?"));
                                                taskDialog.MainContent = LanguageManager.Translate("Часть линии больше не содержит продукции растения, входящего в состав существующей сборки. Убрать продукцию растения из состава сборки?");
                                                taskDialog.AllowCancellation = true;
                                                taskDialog.CommonButtons = TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No;
                                                TaskDialogResult resultTaskDialog = taskDialog.Show();

                                                if (resultTaskDialog == TaskDialogResult.Yes)
                                                {
                                                    isPressedYes = true;
                                                }
                                                else
                                                {
                                                    isPressedYes = false;
                                                }
                                            }
                                            if (isPressedYes.HasValue)
                                            {
                                                if (isPressedYes.Value)
                                                {
                                                    if (newAssemblyInstance != null)
                                                    {
                                                        // The list is created on first use, because Execute
                                                        // reset it to null.
                                                        if (ApplicationSettings.AssemblyInstances == null)
                                                        {
                                                            ApplicationSettings.AssemblyInstances = new List<AssemblyInstance>();
                                                        }
                                                        // Assemblies are compared by Id, so one assembly
                                                        // shared by several deleted splines is queued once.
                                                        var isContainsSameInstance = ApplicationSettings.AssemblyInstances.Where(x => x.Id == newAssemblyInstance.Id).Any();
                                                        if (!isContainsSameInstance)
                                                        {
                                                            ApplicationSettings.AssemblyInstances.Add(newAssemblyInstance);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // PlantStorage UpdatePlantData
                            StorageUtils.UpdatePlantStorage(plantStorage, transformingLinesStoredInPlants, scatterTags, deletedSpline);
                            // Update scatter placement in case of assembly if something was saved there
                            var assemlyScatters = AssemblyBL.GetAllTransformingLineScattersWithoutTreeconnectionElements(doc);
                            // The shapes of every line-scatter assembly found are stored again, so
                            // their saved placement follows the changed plant data.
                            if (assemlyScatters.Any())
                            {
                                foreach (var assemblyScatter in assemlyScatters)
                                {
                                    StorageUtils.StorageShapes(doc, plantScatterStorage, assemblyScatter, String.Empty, true);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Get plant storage
                    var plantStorage = StorageUtils.GetStorageIfExist(doc, false, StorageMode.NewPlant);
                    // In ShowSelected mode, the same plant query is run, and the deleted spline is
                    // only removed from their storage.
                    if (plantStorage != null)
                    {
                        // Get used spline ids
                        var transformingLinesStoredInPlants = plantStorage.GetField(Constants.IdsField);
                        // Get plants in the active view that refer to the deleted spline
                        var scatterTags = new FilteredElementCollector(doc, doc.ActiveView.Id)
                            .OfClass(typeof(FamilyInstance))
                            .OfCategory(BuiltInCategory.OST_Planting)
                            .Where(x => x.GetEntity(plantStorage).IsValid())
                            .Where(x => x.GetEntity(plantStorage).Get<IDictionary<string, int>>(transformingLinesStoredInPlants).ContainsKey(deletedSpline))
                            .ToList();

                        if (scatterTags.Any())
                        {
                            // PlantStorage UpdatePlantData
                            StorageUtils.UpdatePlantStorage(plantStorage, transformingLinesStoredInPlants, scatterTags, deletedSpline);
                        }
                    }
                }
            }
            // If no dialog was shown in this call, the value passed in comes back unchanged.
            return isPressedYes;
        }

        string IUpdater.GetAdditionalInformation() => "Удаление линии";

        ChangePriority IUpdater.GetChangePriority() => ChangePriority.Annotations;

        UpdaterId IUpdater.GetUpdaterId() => this.UpdaterId;

        string IUpdater.GetUpdaterName() => "Renumbering placed plant ids in plants storage";
    }
}
