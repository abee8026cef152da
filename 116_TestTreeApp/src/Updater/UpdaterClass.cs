/*
 * Keeps landscape data consistent through a Revit dynamic model updater that reacts when planting
 * family instances, model lines or assemblies tagged with the add-in's extensible storage schemas
 * change. The constructor builds the updater id from the add-in id and a fixed GUID, registers the
 * updater (replacing any earlier registration under that id), and then attaches three filtered
 * triggers. RegUpdater has to run before RegisterTriggers, because triggers are only added once
 * the id is registered. On each triggered change, Execute refreshes the modified plantings, moves
 * plantings attached to modified lines, and collects the assemblies connected to either. It then
 * rebuilds those assemblies' shapes and lists their UniqueIds in a dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using TestTreeApp.Common;
using TestTreeApp.Handlers;

namespace TestTreeApp.Updater
{
    public class UpdaterClass : IUpdater
    {
        /// <summary>
        /// Holds the id that Revit asks for through GetUpdaterId, and that registration and every
        /// trigger are keyed on.
        /// </summary>
        private UpdaterId registeredId;

        /// <summary>
        /// The id must be set before RegUpdater and RegisterTriggers run, since both read it.
        /// </summary>
        public UpdaterClass(AddInId addInId)
        {
            _updaterId = new UpdaterId(addInId, new Guid(UpdaterGuid.UpdaterGuid_001));
            RegUpdater();
            RegisterTriggers();
        }
        private UpdaterId _updaterId
        {
            get { return registeredId; }
            set { registeredId = value; }
        }
        /// <summary>
        /// Revit calls this inside the transaction that made the triggered changes, so edits made
        /// here become part of that same transaction.
        /// </summary>
        void IUpdater.Execute(UpdaterData data)
        {
            // Changes made during synchronization are ignored, so the updater does not react to
            // them.
            if (SyncStateTracker.IsSynchronizing())
                return;
            // While line scatter is active the updater does nothing.
            switch (ApplicationSettings.LineScatterActive)
            {
                case LineScatterActive.Active:
                    return;
                default:
                {
                    // Work only proceeds when the UpdateElements setting is Working.
                    if (ApplicationSettings.UpdateElements != TestTreeApp.Handlers.UpdateElements.Working)
                        return;
                        Document document = data.GetDocument();
                        ICollection<ElementId> modifiedElementIds = data.GetModifiedElementIds();
                        List<string> values = new List<string> { };
                        // If the document has no plant schema, the planting step is skipped
                        // entirely.
                        Autodesk.Revit.DB.ExtensibleStorage.Schema storage = StorageUtils.GetStorageIfExist(document,false, StorageMode.NewPlant);
                        if (storage != null)
                        {
                            Autodesk.Revit.DB.ExtensibleStorage.Field field = storage.GetField(StorageChanged.PlantChanged);
                            // This query is lazy, so Any, the foreach and the Select below each
                            // re-run it against the document. It keeps non-type elements that are
                            // Generic Model family instances with a valid plant entity and a
                            // non-empty named parameter.
                            IEnumerable<Element> newPlants = modifiedElementIds
                            .Select(document.GetElement)
                            .Where(x => !(x is ElementType))
                            .Where(x => (x as FamilyInstance)?.Symbol.Category?.Id.IntegerValue == (int)BuiltInCategory.OST_GenericModel)
                            .Where(x => x.GetEntity(storage).IsValid())
                            .Where(x => x.LookupParameter("Растение")?.AsString()?.Length > 0);
                            if (newPlants?.Any() == true)
                            {
                                foreach (var newPlant in newPlants)
                                    UpdateElements.UpdatePlanting(document, newPlant, null);

                                // Connected assembly ids are appended to values; if the lookup
                                // throws, they are left out and the line step still runs.
                                try
                                {
                                    values.AddRange(StorageUtils.GetConnectedAssemblyIds(document, newPlants.Select(x => x.UniqueId).ToList(), StorageMode.NewPlant));
                                }
                                catch (Exception) { }
                            }
                        }

                        Autodesk.Revit.DB.ExtensibleStorage.Schema storageSpline = StorageUtils.GetStorageIfExist(document, false, StorageMode.NewSpline);
                        if (storageSpline != null)
                        {
                            Autodesk.Revit.DB.ExtensibleStorage.Field field = storageSpline.GetField(StorageChanged.SplineChanged);

                            // Lines qualify only if they are CurveElements in the Lines category
                            // with a valid spline entity and the same non-empty parameter.
                            IEnumerable<Element> newPipes = modifiedElementIds
                             .Select(document.GetElement).Where(x => x is CurveElement && x.Category.Id.IntegerValue.Equals((int)BuiltInCategory.OST_Lines))
                             .Where(x => x.GetEntity(storageSpline).IsValid())
                             .Where(x => x.LookupParameter("Растение")?.AsString()?.Length > 0);
                            if (newPipes?.Any() == true)
                            {
                                // Each qualifying line moves the plantings attached to it.
                                foreach (var newPipe in newPipes)
                                    UpdateElements.MoveAttachedPlantings(document, newPipe as CurveElement);

                                try
                                {
                                    values.AddRange(StorageUtils.GetConnectedAssemblyIds(document, newPipes.Select(x => x.UniqueId).ToList(), StorageMode.NewSpline));
                                }
                                catch (Exception) { }
                            }
                        }

                        // values pools the assembly ids from both the plant step and the line
                        // step.
                        if (values != null && CollectionChecks.fh(values))
                        {
                            // Distinct collapses ids reported by both steps: plant ids [A, B] plus
                            // line ids [B] give two assemblies, A and B.
                            List<Element> uploadElements = values.Distinct().Select(s => document.GetElement(s)).ToList();
                            Autodesk.Revit.DB.ExtensibleStorage.Schema storageScatter = StorageUtils.GetStorageIfExist(document, false, StorageMode.LineScatterAsmbl);
                            
                            if (storageScatter != null)
                            {
                                
                                // Each connected assembly has its stored shapes rebuilt against
                                // the line scatter assembly schema.
                                foreach (var uploadElement in uploadElements)
                                {
                                    StorageUtils.StorageShapes(document, storageScatter, uploadElement, MessageText.LineScatterFamilyLoadFromFile, true);
                                }
                                // The dialog is only shown when the assembly schema exists; it
                                // lists one UniqueId per line.
                                TaskDialog.Show(Localizer.Translate(MessageText.LanleTroConnection), Localizer.Translate(MessageText.AplicationAutoUpdateShapes) + MessageText.SelectedElements + System.Environment.NewLine + System.Environment.NewLine + string.Join(System.Environment.NewLine, uploadElements.Select(x => x.UniqueId).ToList()));
                            }
                        }
                    

                }
                    break;
            }
        }
        /// <summary>
        /// Descriptive text that Revit shows for this updater.
        /// </summary>
        string IUpdater.GetAdditionalInformation()
        {
            return "Update changes UniqueId";
        }
        /// <summary>
        /// Views priority sets where this updater is ordered among the other updaters Revit runs.
        /// </summary>
        ChangePriority IUpdater.GetChangePriority()
        {
            return ChangePriority.Views;
        } 
        UpdaterId IUpdater.GetUpdaterId()
        {
            return _updaterId;
        }
        string IUpdater.GetUpdaterName()
        {
            return "Plant changes UniqueId";
        }
        /// <summary>
        /// An existing registration under the same id is removed, together with its triggers, so
        /// this instance replaces it. The updater is then registered as optional.
        /// </summary>
        private void RegUpdater()
        {
            if (UpdaterRegistry.IsUpdaterRegistered(_updaterId))
            {
                UpdaterRegistry.RemoveAllTriggers(_updaterId);
                UpdaterRegistry.UnregisterUpdater(_updaterId);
            }
            UpdaterRegistry.RegisterUpdater(this, true);
        }
        /// <summary>
        /// Existing triggers are cleared first, so repeated calls do not stack duplicate triggers.
        /// </summary>
        private void RegisterTriggers()
        {
            if (_updaterId is not null
                && UpdaterRegistry.IsUpdaterRegistered(_updaterId))
            {
                UpdaterRegistry.RemoveAllTriggers(_updaterId);
                // Plant trigger: Generic Model elements that carry the plant schema entity.
                ElementCategoryFilter categoryFilterPlant = new ElementCategoryFilter(BuiltInCategory.OST_GenericModel);
                ExtensibleStorageFilter storagePlant = new ExtensibleStorageFilter(new Guid(StorageUtils.GetStorageGuid(StorageMode.NewPlant)));
                LogicalAndFilter andPlantFilter = new LogicalAndFilter(new List<ElementFilter>
                {
                    categoryFilterPlant,
                    storagePlant
                });
                // Plants fire only on geometry changes, while lines and assemblies fire on any
                // change.
                UpdaterRegistry.AddTrigger(_updaterId, andPlantFilter, Element.GetChangeTypeGeometry());
                // Spline trigger: Lines category elements that carry the spline schema entity.
                ElementCategoryFilter categoryFilterSpline = new ElementCategoryFilter(BuiltInCategory.OST_Lines);
                ExtensibleStorageFilter storageSpline = new ExtensibleStorageFilter(new Guid(StorageUtils.GetStorageGuid(StorageMode.NewSpline)));
                LogicalAndFilter andSplineFilter = new LogicalAndFilter(new List<ElementFilter>
                {
                    categoryFilterSpline,
                    storageSpline
                });
                UpdaterRegistry.AddTrigger(_updaterId, andSplineFilter, Element.GetChangeTypeAny());
                // Assembly trigger: assemblies that carry the line scatter assembly schema entity.
                ElementCategoryFilter categoryFilterLineScatterAssemblyies = new ElementCategoryFilter(BuiltInCategory.OST_Assemblies);
                ExtensibleStorageFilter storageAssmblies = new ExtensibleStorageFilter(new Guid(StorageUtils.GetStorageGuid(StorageMode.LineScatterAsmbl)));
                LogicalAndFilter andFilter = new LogicalAndFilter(new List<ElementFilter>
                {
                    categoryFilterLineScatterAssemblyies,
                    storageAssmblies
                });
                UpdaterRegistry.AddTrigger(_updaterId, andFilter, Element.GetChangeTypeAny());
            }
        }
    }
}
