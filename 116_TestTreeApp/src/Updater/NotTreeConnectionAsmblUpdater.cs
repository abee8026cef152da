/*
 * Sets an assembly content parameter and fills the Comments of linked planting elements whenever
 * assemblies change. The constructor registers the updater with Revit and adds a trigger for every
 * change type in the Assemblies category. Revit then calls Execute with the changed ids. Execute
 * picks unpinned modified assemblies whose content parameter reads 0, sets that parameter through
 * ParameterUtils, and passes all modified ids to UpdateSchemaData. UpdateSchemaData follows the
 * element ids stored in each planting-named assembly's extensible-storage entity and writes either
 * the assembly's name or its content parameter string into those elements' Comments parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using AssemblyContentParameterSettings.Common;
using TestTreeApp.Common;
using TestTreeApp.Handlers;

namespace TestTreeApp.Updater
{
    public class NotTreeConnectionAsmblUpdater : IUpdater
    {
        /// <summary>
        /// Set once in the constructor and handed to Revit through GetUpdaterId; every registry
        /// call below is keyed on it.
        /// </summary>
        private UpdaterId updaterId;

        public NotTreeConnectionAsmblUpdater(AddInId addInId)
        {
            // The GUID is fixed, so each load of the add-in produces the same updater id, which is
            // what lets Register find and replace an earlier registration.
            SetUpdaterID(new UpdaterId(
                addInId,
                new Guid("687be896-4432-4ec8-8463-2bfb863a6de7")));
            // Register must run before Trigger, because Trigger adds its trigger only when the id
            // is already registered.
            Register();
            Trigger();
        }

        private UpdaterId GetUpdaterID()
        {
            return updaterId;
        }

        private void SetUpdaterID(UpdaterId value)
        {
            updaterId = value;
        }

        private void Register()
        {
            // An id already in the registry has its triggers cleared and is unregistered first, so
            // the RegisterUpdater call below registers this instance instead of meeting an
            // existing entry.
            if (UpdaterRegistry.IsUpdaterRegistered(GetUpdaterID()))
            {
                UpdaterRegistry.RemoveAllTriggers(GetUpdaterID());
                UpdaterRegistry.UnregisterUpdater(GetUpdaterID());
            }

            // The second argument registers the updater as optional.
            UpdaterRegistry.RegisterUpdater(this, true);
        }

        private void Trigger()
        {
            if (GetUpdaterID() != null && UpdaterRegistry.IsUpdaterRegistered(GetUpdaterID()))
            {
                // Clearing first keeps repeated calls from stacking duplicate triggers on the same
                // id.
                UpdaterRegistry.RemoveAllTriggers(GetUpdaterID());

                // The trigger fires on any change kind for assemblies, but Execute works only on
                // GetModifiedElementIds.
                UpdaterRegistry.AddTrigger(
                    GetUpdaterID(),
                    new ElementCategoryFilter(BuiltInCategory.OST_Assemblies),
                    Element.GetChangeTypeAny());
            }
        }

        void IUpdater.Execute(UpdaterData data)
        {
            // Nothing runs while SyncStateTracker reports a synchronization, and the whole body is
            // skipped while line scatter is Active.
            if (SyncStateTracker.IsSynchronizing()) return;

            if (ApplicationSettings.LineScatterActive != LineScatterActive.Active)
            {
                var d = data.GetDocument();
                // When the LineScatterAsmbl storage exists, two filtered queries feed asmblToSet;
                // when it is missing, only the planting-named query in the else branch does.
                var storage = d.GetStorageIfExist(false, StorageMode.LineScatterAsmbl);
                var asmblParamGUID = ParameterUtils.GetAsmblContParameterGUID();

                var ids = data.GetModifiedElementIds();
                var asmblToSet = new List<AssemblyInstance>();

                if (storage != null)
                {
                    // The field is looked up once and only tested for null inside the first query;
                    // an assembly passes that test only if the field exists and its entity for
                    // this storage is valid.
                    var trConElmntsField = storage.GetField(Common.StorageString.TreeConnectedElements);

                    // Both queries end with the same conditions: the content parameter must have a
                    // value, the assembly must be unpinned, and the value must read 0. An assembly
                    // that meets both queries is added twice, so its parameter is set twice to the
                    // same value.
                    var modElmntsOfCurTCategAssembl = ids
                        .Select(d.GetElement)
                        .OfType<AssemblyInstance>()
                        .Where(x => x.Category.Id == new ElementId(BuiltInCategory.OST_Assemblies))
                        .Where(d.IsCurrentProject)
                        .Where(x => trConElmntsField != null && x.GetEntity(storage).IsValid())
                        .Where(d.HasField)
                        .Where(x => x.HasValue(asmblParamGUID))
                        .Where(x => !x.IsPinned && x.GetValue(asmblParamGUID, null) == 0)
                        .ToList();

                    // This query selects by naming category (Planting) instead of element
                    // category, and uses GetBoolValue in place of the entity check.
                    var modElmntsOfCurTreeFamilAssembl = ids
                        .Select(d.GetElement)
                        .OfType<AssemblyInstance>()
                        .Where(x => x.NamingCategoryId == new ElementId(BuiltInCategory.OST_Planting))
                        .Where(d.IsCurrentProject)
                        .Where(d.GetBoolValue)
                        .Where(d.HasField)
                        .Where(x => x.HasValue(asmblParamGUID))
                        .Where(x => !x.IsPinned && x.GetValue(asmblParamGUID, null) == 0)
                        .ToList();

                    if (modElmntsOfCurTCategAssembl != null)
                    {
                        if (modElmntsOfCurTCategAssembl.IsValid())
                        {
                            asmblToSet.AddRange(modElmntsOfCurTCategAssembl);
                        }
                    }

                    if (modElmntsOfCurTreeFamilAssembl != null)
                    {
                        if (modElmntsOfCurTreeFamilAssembl.IsValid())
                        {
                            asmblToSet.AddRange(modElmntsOfCurTreeFamilAssembl);
                        }
                    }
                }
                else
                {
                    // Without the storage, each element is fetched twice per id: once to drop ids
                    // that no longer resolve, and once to project it.
                    asmblToSet = ids
                        .Where(x => d.GetElement(x) != null)
                        .Select(d.GetElement)
                        .OfType<AssemblyInstance>()
                        .Where(x => x.NamingCategoryId == new ElementId(BuiltInCategory.OST_Planting))
                        .Where(d.IsCurrentProject)
                        .Where(x => x.IsValidObject)
                        .Where(x => x.IsPinned == false)
                        .Where(x => x.HasValue(asmblParamGUID))
                        .Where(x => !x.IsPinned && x.GetValue(asmblParamGUID, null) == 0)
                        .ToList();
                }

                if (asmblToSet != null)
                {
                    if (asmblToSet.IsValid())
                    {
                        // Execute runs inside the transaction Revit is committing, so these
                        // parameter writes become part of that same change.
                        foreach (var a in asmblToSet)
                        {
                            ParameterUtils.SetParameterValue(d, a.Id, true);
                        }
                        // Every modified id is passed on, not only the assemblies set above, and
                        // this call is reached only when asmblToSet passes IsValid.
                        UpdateSchemaData(d, ids);
                    }
                }
            }
        }

        /// <summary>
        /// PlantingRegionAssemblyRead holds, per assembly, a dictionary whose keys are the linked
        /// element ids. PlantingRegionRead holds, per element, a string that chooses what gets
        /// copied into that element's Comments.
        /// </summary>
        private void UpdateSchemaData(Document doc, ICollection<ElementId> ids)
        {
            var schemaRead = doc.GetStorageIfExist(false, StorageMode.PlantingRegionAssemblyRead);
            var phVals = doc.GetStorageIfExist(false, StorageMode.PlantingRegionRead);

            var guidAsmblTypeParam = ParameterUtils.GetAsmblContParameterGUID();

            // Both storages must exist; if either is missing, nothing is written.
            if (schemaRead != null && phVals != null)
            {
                var elmntsForPhVals = ids
                    .Select(doc.GetElement)
                    .OfType<AssemblyInstance>()
                    .Where(doc.IsCurrentProject)
                    .Where(x => x.NamingCategoryId == new ElementId(BuiltInCategory.OST_Planting))
                    .ToList();

                if (elmntsForPhVals.IsValid())
                {
                    var idsField = schemaRead.GetField(Common.StorageString.PlantingRegionId);

                    foreach (var ass in elmntsForPhVals)
                    {
                        var ent = ass.GetEntity(schemaRead);
                        List<ElementId> associatedIds = null;

                        // Only the dictionary keys are used and the string values are ignored. A
                        // null or empty dictionary leaves associatedIds null, so the assembly is
                        // skipped.
                        var idsContainer = ent.Get<IDictionary<ElementId, string>>(idsField);
                        if (idsContainer != null && idsContainer.Any())
                        {
                            associatedIds = idsContainer.Keys.ToList();
                        }

                        if (associatedIds != null)
                        {
                            if (associatedIds.IsValid())
                            {
                                foreach (var id in associatedIds)
                                {
                                    var elmnt = doc.GetElement(id);

                                    var phValsField = phVals.GetField(Common.StorageString.PlantingRegionValues);
                                    if (phValsField != null)
                                    {
                                        // Ids that no longer resolve, and elements without a
                                        // PlantingRegionRead entity, are skipped.
                                        if (elmnt != null && elmnt.GetEntity(phVals).Schema != null)
                                        {
                                            var entity = elmnt.GetEntity(phVals);
                                            var curentPhVals = entity.Get<string>(phValsField);

                                            // Only the exact strings Name and Assembly Code act;
                                            // any other value, null or empty leaves Comments
                                            // unchanged. For example, with Name and an assembly
                                            // named A1, the element's Comments becomes A1.
                                            if (curentPhVals != null)
                                                if (curentPhVals != String.Empty)
                                                    if (curentPhVals == "Name")
                                                    {
                                                        var assmblParam = elmnt.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                                                        if (assmblParam != null)
                                                        {
                                                            assmblParam.Set(ass.Name);
                                                        }
                                                    }
                                                    else if (curentPhVals == "Assembly Code")
                                                    {
                                                        var assmblParam = elmnt.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                                                        if (assmblParam != null)
                                                        {
                                                            // The content parameter is copied only when it
                                                            // exists, has a value and reads as a non-empty
                                                            // string; otherwise Comments keeps its old text.
                                                            if (ass.get_Parameter(guidAsmblTypeParam) != null)
                                                            {
                                                                if (ass.get_Parameter(guidAsmblTypeParam).HasValue)
                                                                {
                                                                    if (ass.get_Parameter(guidAsmblTypeParam).AsString() != null)
                                                                    {
                                                                        if (ass.get_Parameter(guidAsmblTypeParam).AsString() != String.Empty)
                                                                        {
                                                                            var value = ass.get_Parameter(guidAsmblTypeParam).AsString();
                                                                            assmblParam.Set(value);
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        string IUpdater.GetAdditionalInformation()
        {
            return "Updates the tree connection line data for each changed assembly instance.";
        }

        ChangePriority IUpdater.GetChangePriority()
        {
            // Connections priority sets where Revit orders this updater among others, by the kind
            // of change it makes.
            return ChangePriority.Connections;
        }

        UpdaterId IUpdater.GetUpdaterId()
        {
            return GetUpdaterID();
        }

        string IUpdater.GetUpdaterName()
        {
            return "Connection line well data schema updater";
        }
    }
}
