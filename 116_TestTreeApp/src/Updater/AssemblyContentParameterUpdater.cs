/*
 * Marks an assembly whenever a planting instance inside it switches family or type. The
 * constructor builds the updater id from the add-in id and a fixed GUID, registers the updater,
 * then installs the trigger; this order matters because the trigger step only acts once
 * registration has succeeded. Execute maps each changed instance to its assembly and calls
 * ParameterUtils.SetParameterValue with true for it. It does nothing while a synchronization is
 * running or while the line scatter setting is Active.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using AssemblyContentParameterSettings.Common;
using TestTreeApp.Common;
using TestTreeApp.Handlers;
using TestTreeApp.TreeConnection;
using System;

namespace TestTreeApp.Updater
{
    public class AssemblyContentParameterUpdater : IUpdater
    {
        public AssemblyContentParameterUpdater(AddInId addInId)
        {
            // UpdaterId must be assigned before registering, because Revit reads it back through
            // GetUpdaterId during RegisterUpdater.
            UpdaterId = new UpdaterId(addInId, new Guid(Labels.AssemblyContentUpdaterGUID));
            RegisterUpdater();
            SetUpdaterTriggers();
        }

        private UpdaterId UpdaterId { get; set; }

        /// <summary>
        /// An id that is already registered is first stripped of its triggers and unregistered, so
        /// building a second instance replaces the old registration instead of failing as a
        /// duplicate.
        /// </summary>
        private void RegisterUpdater()
        {
            bool activeUpdater = UpdaterRegistry.IsUpdaterRegistered(UpdaterId);

            if (activeUpdater)
            {
                UpdaterRegistry.RemoveAllTriggers(UpdaterId);
                UpdaterRegistry.UnregisterUpdater(UpdaterId);
            }

            UpdaterRegistry.RegisterUpdater(this, true);
        }

        private void SetUpdaterTriggers()
        {
            // Existing triggers are cleared first so repeated calls leave exactly one trigger for
            // this id.
            if (UpdaterId != null && UpdaterRegistry.IsUpdaterRegistered(UpdaterId))
            {
                UpdaterRegistry.RemoveAllTriggers(UpdaterId);
                ElementCategoryFilter plantingFilter = new ElementCategoryFilter(BuiltInCategory.OST_Planting);
                ElementId familyAndTypeId = new ElementId(BuiltInParameter.ELEM_FAMILY_AND_TYPE_PARAM);
                // The trigger fires only for a change to the family-and-type parameter of planting
                // elements, so moves or edits to other parameters are ignored.
                UpdaterRegistry.AddTrigger(UpdaterId, plantingFilter, Element.GetChangeTypeParameter(familyAndTypeId));
            }
        }

        void IUpdater.Execute(UpdaterData data)
        {
            // Changes made while SyncStateTracker reports synchronizing leave assemblies
            // untouched.
            if (SyncStateTracker.IsSynchronizing()) return;
            if (ApplicationSettings.LineScatterActive != LineScatterActive.Active)
            {
                Document doc = data.GetDocument();
                ICollection<ElementId> modifiedIds = data.GetModifiedElementIds();
                Guid guid = ParameterUtils.GetAsmblContParameterGUID();
                List<AssemblyInstance> assemblyInstances = null;
                // Maps each changed instance that sits in an assembly to its assembly; an instance
                // outside any assembly is dropped, as are assemblies that are gone.
                assemblyInstances = modifiedIds.Select(x => doc.GetElement(x)).Cast<FamilyInstance>().Where(x => x != null).Where(x => x.AssemblyInstanceId != null && x.AssemblyInstanceId != ElementId.InvalidElementId).Select(x => doc.GetElement(x.AssemblyInstanceId)).Cast<AssemblyInstance>().Where(x => x != null).ToList();
                if (assemblyInstances != null)
                {
                    if (assemblyInstances.Any())
                    {
                        foreach (AssemblyInstance assemblyInstance in assemblyInstances)
                        {
                            // The list is not deduplicated, so an assembly holding two changed
                            // instances is set twice with the same value.
                            ParameterUtils.SetParameterValue(doc, assemblyInstance.Id, true);
                        }
                    }
                }
            }
        }

        string IUpdater.GetAdditionalInformation()
        {
            return Resource.Messages_Updater;
        }

        ChangePriority IUpdater.GetChangePriority()
        {
            return ChangePriority.Annotations;
        }

        UpdaterId IUpdater.GetUpdaterId() => UpdaterId;

        string IUpdater.GetUpdaterName() => Resource.Messages_Updater_Parameter;
    }
}
