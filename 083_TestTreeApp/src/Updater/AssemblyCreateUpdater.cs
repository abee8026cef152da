/*
 * Registers a Revit dynamic model updater that fires when elements of the assemblies category are
 * added. It passes each new assembly of the spline, connection or support-line type to
 * ParameterUtils.SetParameterValue with true. Unlike the content-parameter updater, it acts only
 * when a settings string stored on the project information equals
 * Constants.UpdateAssemblyParameter. Construction sets the id, registers the updater and then adds
 * the trigger, in that order because the later steps read the id and AddTrigger does nothing for
 * an unregistered id.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using TestTreeApp.Handlers;
using System.Collections;
using AssemblyContentParameterSettings.Common;
using TestTreeApp.Common;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace TestTreeApp.Updater
{
    public class AssemblyCreateUpdater : IUpdater
    {
        public AssemblyCreateUpdater(AddInId addInId)
        {
            // A fixed GUID keeps the id the same across constructions, so RegisterUpdater can
            // replace a previous registration of this updater.
            SetUpdaterId(new UpdaterId(addInId, new Guid("bb16d693-04f9-4b15-820f-56f6a1023d6f")));

            RegisterUpdater();
            AddTrigger();
        }

        private UpdaterId UpdaterId { get; set; }

        private UpdaterId SetUpdaterId(UpdaterId updaterId)
        {
            return UpdaterId = updaterId;
        }

        private void RegisterUpdater()
        {
            var isUpdaterRegistered = UpdaterRegistry.IsUpdaterRegistered(GetUpdaterId());

            if (isUpdaterRegistered)
            {
                UpdaterRegistry.RemoveAllTriggers(GetUpdaterId());
                UpdaterRegistry.UnregisterUpdater(GetUpdaterId());
            }
            // The true argument registers the updater as optional.
            UpdaterRegistry.RegisterUpdater(this, true);
        }

        private void AddTrigger()
        {
            var isUpdaterRegistered = GetUpdaterId() != null && UpdaterRegistry.IsUpdaterRegistered(GetUpdaterId());

            if (isUpdaterRegistered)
            {
                UpdaterRegistry.RemoveAllTriggers(GetUpdaterId());
                UpdaterRegistry.AddTrigger(
                    GetUpdaterId(),
                    new ElementCategoryFilter(
                        Autodesk.Revit.DB.BuiltInCategory.OST_Assemblies),
                    Element.GetChangeTypeElementAddition());
            }
        }

        public void Execute(UpdaterData data)
        {
            if (AppSettings.RevitDocEdit()) { return; }
            if (ApplicationSettings.LineScatterActive == LineScatterActive.Active) { return; }

            Document doc = data.GetDocument();

            // The false argument and the AssemblyContentSettingsRead mode are passed to
            // StorageUtils, and when it returns no schema nothing is changed.
            Schema connSchema = StorageUtils.GetStorageIfExist(doc, false, StorageMode.AssemblyContentSettingsRead);
            if (connSchema != null)
            {
                Field fieldValue = connSchema.GetField("ParameterValue");
                // The entity is read twice here. To proceed, the project information must carry an
                // entity with a schema, and its ParameterValue string then decides whether added
                // assemblies get updated.
                if (doc.ProjectInformation.GetEntity(connSchema).Schema != null)
                {
                    Entity connEntity = doc.ProjectInformation.GetEntity(connSchema);
                    string connection = connEntity.Get<string>(fieldValue);
                    if (connection == Constants.UpdateAssemblyParameter)
                    {
                        ICollection<ElementId> addedElements = data.GetAddedElementIds();

                        // Added ids are resolved to elements and filtered by type first, so
                        // non-assembly additions in the category are dropped before the type-name
                        // check.
                        var assemblyInstances = addedElements
                        .Select(id => doc.GetElement(id))
                        .Where(e => e is AssemblyInstance)
                        .Cast<AssemblyInstance>()
                        .Where(a => a.AssemblyTypeName == Constants.SplineAssemblyName || a.AssemblyTypeName == Constants.ConnectionAssemblyName || a.AssemblyTypeName == Constants.SupportLineAssemblyName)
                        .ToList();
                        if (assemblyInstances != null)
                        {
                            if (assemblyInstances.Any())
                            {
                                foreach (AssemblyInstance assemblyInstance in assemblyInstances)
                                {
                                    ParameterUtils.SetParameterValue(doc, assemblyInstance.Id, true);
                                }
                            }
                        }
                    }
                }
            }
        }

        public string GetAdditionalInformation()
        {
            return "Automatically add value to Asselmby parameter";
        }

        public ChangePriority GetChangePriority()
        {
            return ChangePriority.RoomsSpacesZones;
        }

        public UpdaterId GetUpdaterId()
        {
            return UpdaterId;
        }

        public string GetUpdaterName()
        {
            return "AssemblyCreateUpdater";
        }
    }
}
