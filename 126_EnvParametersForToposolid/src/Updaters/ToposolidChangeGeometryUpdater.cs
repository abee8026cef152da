/*
 * Recalculates environment parameters when Revit reports geometry changes. Each modified element's
 * host is read, and the host's topo setting index picks one of two paths. With setting 0, the code
 * searches extensible storage for toposolids whose existing-topo field holds the modified
 * element's UniqueId, and queues those that pass further checks. With a positive setting, the
 * modified element itself is queued if it has all five shared parameters and calculation mode 0.
 * The whole batch then goes to one CalculationClass run, unless RvtEvents.IsSuspended is set.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using EnvParametersForToposolid.Entities;
using EnvParametersForToposolid.Events;
using EnvParametersForToposolid.Storages;
using System;
using System.Collections.Generic;
using System.Linq;
using RvtElement = Autodesk.Revit.DB.Element;

namespace EnvParametersForToposolid.Updaters
{
    /// <summary>
    /// Обновление при изменении геометрии
    /// </summary>
    public partial class ToposolidChangeGeometryUpdater : IUpdater
    {
        private const string ID = "a388e108-935a-4364-8a2f-13f8608e741f";
        /// <summary>
        /// Static, so every instance shares one id, and a later construction overwrites it with the
        /// same Guid under its own add-in id.
        /// </summary>
        private static UpdaterId Updater_id { get; set; }

        public ToposolidChangeGeometryUpdater(AddInId addInId)
        {
            // The id must exist before RegisterUpdater and RegisterTriggers run, because both look
            // up this value.
            Updater_id = new UpdaterId(addInId, new Guid(ID));
            RegisterUpdater();
            RegisterTriggers();
        }

        /// <summary>
        /// Регистрация обновлений
        /// </summary>
        public void RegisterUpdater()
        {
            // A previous registration under the same id is cleared, with its triggers, so the
            // repeat registration below starts from a clean state.
            if (UpdaterRegistry.IsUpdaterRegistered(Updater_id))
            {
                UpdaterRegistry.UnregisterUpdater(Updater_id);
                UpdaterRegistry.RemoveAllTriggers(Updater_id);
            }

            // The second argument registers the updater as non-optional.
            UpdaterRegistry.RegisterUpdater(this, false);
        }

        /// <summary>
        /// Method that is called when a change triggers the updater.
        /// </summary>
        /// <param name="data">Current update state.</param>
        public void Execute(UpdaterData data)
        {
            // While events are suspended, every change in the transaction is ignored and no
            // calculation is made.
            if (RvtEvents.IsSuspended)
                return;

            var doc = data.GetDocument();

            // The current selection is read once and handed unchanged to every CalculateItem built
            // in this pass.
            var selectedElements = new UIDocument(doc).Selection.GetElementIds().ToList();

            var modifiedElements = data.GetModifiedElementIds();

            // Ids that no longer resolve to an element are dropped, so the loop below never sees
            // null.
            var elements = modifiedElements
                .Where(x => doc.GetElement(x) != null)
                .Select(x => doc.GetElement(x))
                .ToList();

            var consList = new List<CalculateItem>();

            foreach (RvtElement e in elements)
            {
                // Elements without a host parameter get InvalidElementId and are skipped by the
                // next check.
                var id = e.get_Parameter(BuiltInParameter.HOST_ID_PARAM)?.AsElementId()
                         ?? ElementId.InvalidElementId;

                if (id.Value != ElementId.InvalidElementId.Value)
                {
                    var basement = doc.GetElement(id);

                    if (basement != null)
                    {
                        // A host with no setting parameter counts as 0 and takes the
                        // storage-search path.
                        var setting = basement.get_Parameter(BuiltInParameter.TOPO_SETTING_INDEX)?.AsInteger() ?? 0;

                        if (setting == 0)
                        {
                            // If the storage schema is not in the document, this element
                            // contributes nothing.
                            var envTopoSchema = EnvTopoCalculationStorage.GetStorageIfExist(doc, false);
                            if (envTopoSchema != null)
                            {
                                var fbExistingTopoId = envTopoSchema.GetField(FieldNames.ExistingTopoId);

                                // If the existing-topo field is not declared as a string, the updater
                                // returns here and skips every remaining modified element, not
                                // just this one.
                                if (!fbExistingTopoId.ValueType.Name.Equals(typeof(string).Name)) return;
                                // Every toposolid carrying the calculation storage is collected
                                // again for each modified element that reaches this point.
                                var toposolid = new FilteredElementCollector(doc)
                                    .OfClass(typeof(Toposolid))
                                    .WherePasses(new ExtensibleStorageFilter(EnvTopoCalculationStorage.GetStorageGuid()))
                                    .ToList();

                                var existingToposolids = new List<RvtElement>();

                                // An exception while reading any entity ends the whole Execute, so
                                // items already queued are not calculated.
                                try
                                {
                                    // A toposolid is kept only when its stored existing-topo
                                    // string is non-null, non-empty and equal to the modified
                                    // element's UniqueId.
                                    existingToposolids = toposolid
                                        .Where(x => x.GetEntity(envTopoSchema).Get<string>(fbExistingTopoId) != null)
                                        .Where(x => x.GetEntity(envTopoSchema).Get<string>(fbExistingTopoId) != string.Empty)
                                        .Where(x => x.GetEntity(envTopoSchema).Get<string>(fbExistingTopoId) == e.UniqueId)
                                        .ToList();
                                }
                                catch (Exception)
                                {
                                    return;
                                }

                                if (existingToposolids.Any())
                                {
                                    // Keeps dependents that have the existing-topo parameter, a
                                    // basement parameter with a value, and calculation mode 0.
                                    var newToposolids = existingToposolids
                                        .Where(x => x.get_Parameter(new Guid(ParameterNames.EnvToolExistingTopoGuidParName)) != null)
                                        .Where(x => x.get_Parameter(new Guid(ParameterNames.EnvToolBasementGuidParName)).HasValue)
                                        .Where(x => x.get_Parameter(new Guid(ParameterNames.EnvToolCalculationModeParName)).AsInteger() == 0)
                                        .ToList();

                                    foreach (var item in newToposolids)
                                    {
                                        var pArea = item.get_Parameter(new Guid(ParameterNames.EnvToolAreaParName));
                                        var pBasementGuid = item.get_Parameter(new Guid(ParameterNames.EnvToolBasementGuidParName));
                                        var pExistingTopoGuid = item.get_Parameter(new Guid(ParameterNames.EnvToolExistingTopoGuidParName));
                                        var pOldArea = item.get_Parameter(new Guid(ParameterNames.EnvToolOldAreaParName));

                                        // All four parameters are needed by CalculateItem, so a
                                        // dependent lacking any one is skipped.
                                        if (pArea == null || pBasementGuid == null || pExistingTopoGuid == null || pOldArea == null) continue;

                                        var id2 = item.get_Parameter(BuiltInParameter.HOST_ID_PARAM)?.AsElementId()
                                                  ?? ElementId.InvalidElementId;

                                        // Each dependent toposolid is checked against its own
                                        // host, not the modified element's host.
                                        if (id2.Value != ElementId.InvalidElementId.Value)
                                        {
                                            var basementItem = doc.GetElement(id2);

                                            if (basementItem != null)
                                            {
                                                var setting2 = basementItem.get_Parameter(BuiltInParameter.TOPO_SETTING_INDEX)?.AsInteger() ?? 0;

                                                // Only dependents whose host has a positive setting
                                                // are queued, each marked as not new.
                                                if (setting2 > 0)
                                                {
                                                    var isNewToposolid = false;

                                                    var calculateItem = new CalculateItem(item, pArea, pOldArea, pExistingTopoGuid, pBasementGuid,
                                                        isNewToposolid, selectedElements);

                                                    consList.Add(calculateItem);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (setting > 0)
                        {
                            // On this path the modified element is the one recalculated, so its
                            // own shared parameters are read.
                            var areaParameter = e.get_Parameter(new Guid(ParameterNames.EnvToolAreaParName));
                            var oldAreaParameter = e.get_Parameter(new Guid(ParameterNames.EnvToolOldAreaParName));
                            var existingTopoGuidparameter = e.get_Parameter(new Guid(ParameterNames.EnvToolExistingTopoGuidParName));
                            var basementGuidParameter = e.get_Parameter(new Guid(ParameterNames.EnvToolBasementGuidParName));
                            var modeParameter = e.get_Parameter(new Guid(ParameterNames.EnvToolCalculationModeParName));

                            if (areaParameter != null && oldAreaParameter != null && existingTopoGuidparameter != null
                                                      && basementGuidParameter != null && modeParameter != null)
                            {
                                // Elements in any calculation mode other than 0 are left alone.
                                if (modeParameter.AsInteger() == 0)

                                {
                                    var isNew = false;
                                    var calculateItem = new CalculateItem(e,
                                        areaParameter,
                                        oldAreaParameter,
                                        existingTopoGuidparameter,
                                        basementGuidParameter,
                                        isNew,
                                        selectedElements);

                                    consList.Add(calculateItem);
                                }
                            }
                        }
                    }
                }
            }

            // No qualifying element means no CalculationClass is created.
            if (!consList.Any()) return;

            // All queued items from this transaction are calculated together in one call.
            var ca = new CalculationClass(consList);
            ca.Calculate(new UIApplication(data.GetDocument().Application));
        }

        public string GetAdditionalInformation() => "Calc environment parameters for Toposolid on change toposolid geometry";

        /// <summary>
        /// The updater runs in the floors, roofs and structural walls priority group.
        /// </summary>
        public ChangePriority GetChangePriority()
            => ChangePriority.FloorsRoofsStructuralWalls;

        public UpdaterId GetUpdaterId()
            => Updater_id;

        /// <summary>
        /// The name comes from the shared IUpdaterNames constants.
        /// </summary>
        public string GetUpdaterName() => IUpdaterNames.ChangeToposolidGeometryUpdaterName;
    }
}
