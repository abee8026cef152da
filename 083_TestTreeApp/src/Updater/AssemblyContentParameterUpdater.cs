/*
 * Registers a Revit dynamic model updater that reacts when the family-and-type parameter of a
 * planting element changes. It passes each affected assembly of one of three named types to
 * ParameterUtils.SetParameterValue with true. The constructor stores the updater id, registers the
 * updater and then adds its trigger, and Revit later calls Execute with the modified element ids.
 * Execute does nothing while AppSettings.RevitDocEdit() is true or line scatter is active.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using TestTreeApp.Handlers;
using AssemblyContentParameterSettings.Common;
using TestTreeApp.Common;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace TestTreeApp.Updater
{
    public class AssemblyContentParameterUpdater : IUpdater
    {

        public AssemblyContentParameterUpdater(AddInId addInId)
        {
            // The fixed GUID gives the same id on every construction, which is what lets
            // RegisterUpdater find and replace an earlier registration.
            SetUpdaterId(new UpdaterId(addInId, new Guid("58bcf14f-88bb-46da-9ba5-2bd7999582bd")));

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
            // An updater already registered under this id has its triggers removed and is
            // unregistered first, so registration starts fresh; the true argument marks the
            // updater as optional.
            var isUpdaterRegistered = UpdaterRegistry.IsUpdaterRegistered(GetUpdaterId());

            if (isUpdaterRegistered)
            {
                UpdaterRegistry.RemoveAllTriggers(GetUpdaterId());
                UpdaterRegistry.UnregisterUpdater(GetUpdaterId());
            }
            UpdaterRegistry.RegisterUpdater(this, true);
        }

        private void AddTrigger()
        {
            var isUpdaterRegistered = GetUpdaterId() != null && UpdaterRegistry.IsUpdaterRegistered(GetUpdaterId());

            if (isUpdaterRegistered)
            {
                // Old triggers are cleared so that repeated calls leave exactly one trigger:
                // planting-category elements whose family-and-type parameter changes.
                UpdaterRegistry.RemoveAllTriggers(GetUpdaterId());
                UpdaterRegistry.AddTrigger(
                    GetUpdaterId(),
                    new ElementCategoryFilter(
                        Autodesk.Revit.DB.BuiltInCategory.OST_Planting),
                    Element.GetChangeTypeParameter(new ElementId(BuiltInParameter.ELEM_FAMILY_AND_TYPE_PARAM)));
            }
        }

        public void Execute(UpdaterData data)
        {
            if (AppSettings.RevitDocEdit()) { return; }
            if (ApplicationSettings.LineScatterActive == LineScatterActive.Active) { return; }

            Document doc = data.GetDocument();
            ICollection<ElementId> modifiedElements = data.GetModifiedElementIds();

            Guid paramGuid = ParameterUtils.GetAsmblContParameterGUID();

            // Maps each modified planting element to the assembly that contains it, skips elements
            // that are not in an assembly, and keeps only assemblies whose type name matches the
            // spline, connection or support-line constant. Two modified trees in one assembly
            // yield that assembly twice, so its value is set twice.
            List<AssemblyInstance> assemblyInstances = modifiedElements
                .Select(id => doc.GetElement(id))
                .Cast<FamilyInstance>()
                .Where(fi => fi.AssemblyInstanceId != null && fi.AssemblyInstanceId != ElementId.InvalidElementId)
                .Select(fi => doc.GetElement(fi.AssemblyInstanceId))
                .Cast<AssemblyInstance>()
                .Where(assemblyInstance => assemblyInstance != null)
                .Where(assemblyInstance => assemblyInstance.AssemblyTypeName == Constants.SplineAssemblyName
                    || assemblyInstance.AssemblyTypeName == Constants.ConnectionAssemblyName
                    || assemblyInstance.AssemblyTypeName == Constants.SupportLineAssemblyName)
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
            return "AssemblyContentParameterUpdater";
        }
    }
}
