/*
 * Flags newly created assemblies when the document's stored settings choose line scatter. The
 * constructor registers the updater under a fixed GUID, replacing any earlier registration, and
 * then adds an addition trigger on the Assemblies category. Execute first reads the settings
 * schema and the entity on project information. Only when the stored line type equals the
 * line-scatter resource text does it call ParameterUtils.SetParameterValue with true for each
 * added assembly. It is skipped during synchronization and while the line scatter setting is
 * Active.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using TestTreeApp.TreeConnection;
using AssemblyContentParameterSettings.Common;
using TestTreeApp.Common;
using StorageUtils = TestTreeApp.Common.StorageUtils;
using System;
using Autodesk.Revit.DB.ExtensibleStorage;
using TestTreeApp.Handlers;

namespace TestTreeApp.Updater
{
    public class AssemblyCreateUpdater : IUpdater
    {
        public AssemblyCreateUpdater(AddInId addInId)
        {
            UpdaterId = new UpdaterId(addInId, new Guid(Labels.AssemblyCreateUpdaterGUID));
            RegisterUpdater();
            SetUpdaterTriggers();
        }

        private UpdaterId UpdaterId { get; set; }

        private void RegisterUpdater()
        {
            bool activeUpdater = UpdaterRegistry.IsUpdaterRegistered(UpdaterId);

            if (activeUpdater)
            {
                UpdaterRegistry.RemoveAllTriggers(UpdaterId);
                UpdaterRegistry.UnregisterUpdater(UpdaterId);
            }

            // Passing true registers the updater as optional.
            UpdaterRegistry.RegisterUpdater(this, true);
        }

        private void SetUpdaterTriggers()
        {
            if (UpdaterId != null && UpdaterRegistry.IsUpdaterRegistered(UpdaterId))
            {
                UpdaterRegistry.RemoveAllTriggers(UpdaterId);
                ElementCategoryFilter assemblyFilter = new ElementCategoryFilter(BuiltInCategory.OST_Assemblies);
                // Because the change type is element addition, Execute sees only the ids of newly
                // created assemblies through GetAddedElementIds.
                UpdaterRegistry.AddTrigger(UpdaterId, assemblyFilter, Element.GetChangeTypeElementAddition());
            }
         }

        public void Execute(UpdaterData data)
        {
            if (SyncStateTracker.IsSynchronizing()) return;
            if (ApplicationSettings.LineScatterActive != LineScatterActive.Active)
            {
                Document doc = data.GetDocument();
                // If the settings schema is not found, this returns null and no assembly is
                // touched.
                Schema schemaScatter = StorageUtils.GetStorageIfExist(doc, false, StorageMode.AssemblyContentSettingsRead);
                if (schemaScatter != null)
                {
                    Field fieldlineType = schemaScatter.GetField(Labels.LineTypeValueField);
                    // A project information element without an entity of this schema yields an
                    // entity whose Schema is null, so that case is skipped before the field is
                    // read.
                    if (doc.ProjectInformation.GetEntity(schemaScatter).Schema != null)
                    {
                        Entity entityScatter = doc.ProjectInformation.GetEntity(schemaScatter);
                        string lineTypeSchemaValue = entityScatter.Get<string>(fieldlineType);
                        // A stored line type other than the line-scatter text leaves new
                        // assemblies unflagged even though the updater fired.
                        if (lineTypeSchemaValue == Resource.LineType_LineScatter)
                        {
                            ICollection<ElementId> modifiedIds = data.GetAddedElementIds();
                            // Only added elements passing the category trigger that are
                            // AssemblyInstance are kept.
                            List<AssemblyInstance> assemblyInstances = modifiedIds.Select(x => doc.GetElement(x)).Where(x => x != null).OfType<AssemblyInstance>().Where(x => x != null).ToList();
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

        string IUpdater.GetUpdaterName() => Resource.Messages_Updater_Create;
    }
}
