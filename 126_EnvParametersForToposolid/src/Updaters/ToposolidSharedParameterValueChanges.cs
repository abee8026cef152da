/*
 * A Revit updater that reacts to changes on elements carrying the cut and fill volume shared
 * parameters. The constructor builds the shared updater id, registers this instance (replacing any
 * earlier registration under the same id) and then registers triggers for the given element id.
 * Execute keeps the modified elements that have a cut volume parameter and a filled fill volume
 * parameter. Where the override flag is 1 and the element's type has a unit value above 1, it
 * queues a calculation item. Where the flag is 0, it clears the aggregate and cut volume values.
 * Queued items go to one CalculationClass run.
 */
namespace EnvParametersForToposolid.Updaters
{
    using System;
    using System.Linq;
    using System.Collections.Generic;

    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;

    using EnvParametersForToposolid.Entities;
    using EnvParametersForToposolid.Events;

    public partial class ToposolidSharedParameterValueChanges : IUpdater
    {
        private const string ID = "e59a61c0-19a4-42cd-828b-25ebf1d59966";

        /// <summary>
        /// Static, so every new instance overwrites the id that all instances return from
        /// GetUpdaterId.
        /// </summary>
        private static UpdaterId Updater_id { get; set; }

        public ToposolidSharedParameterValueChanges(AddInId addInId, long elementId)
        {
            Updater_id = new UpdaterId(addInId, new Guid(ID));
            RegisterUpdater();
            
            RegisterTriggers(elementId);         
        }

        public void RegisterUpdater()
        {
            // Revit rejects registering an id twice, so an existing registration and its triggers
            // are removed before registering again.
            if (UpdaterRegistry.IsUpdaterRegistered(Updater_id))
            {
                UpdaterRegistry.RemoveAllTriggers(Updater_id);
                UpdaterRegistry.UnregisterUpdater(Updater_id);
            }

            UpdaterRegistry.RegisterUpdater(this, true);
        }

        public void Execute(UpdaterData data)
        {
            // While the flag is set, changes pass through without any recalculation or clearing.
            if (RvtEvents.IsSuspended) return;
            
            Document doc = data.GetDocument();

            UIDocument uidoc = new UIDocument(doc);

            // Despite the name, this holds the modified element ids, not the added ones.
            ICollection<ElementId> addedElementIds = data.GetModifiedElementIds();

            // The current selection is copied into each queued item.
            List<ElementId> idsinSelection = uidoc.Selection.GetElementIds().ToList();

            List<CalculateItem> items = new List<CalculateItem>();
            // Cut_Volume only has to exist, while Fill_Volume must also have a value; elements
            // failing either test are ignored.
            var toposolidInSelection = addedElementIds
                .Where(x => doc.GetElement(x) != null)
                .Select(x => doc.GetElement(x))
                .Where(x => x.get_Parameter(new Guid(ParameterGetter.SharedParameterGuid.Cut_Volume)) != null)
                .Where(x => x.get_Parameter(new Guid(ParameterGetter.SharedParameterGuid.Fill_Volume))?.HasValue == true)
                .ToList();

            foreach (var el in toposolidInSelection)
            {
                Parameter CutVolPar = el.get_Parameter(new Guid(ParameterGetter.SharedParameterGuid.Cut_Volume));
                Parameter AggrSwellParam = el.get_Parameter(new Guid(ParameterGetter.SharedParameterGuid.Aggregate_Swell));
                Parameter AggrShrinkParam = el.get_Parameter(new Guid(ParameterGetter.SharedParameterGuid.Aggregate_Shrinkage));
                Parameter AggrTempParam = el.get_Parameter(new Guid(ParameterGetter.SharedParameterGuid.Load_Bearing_Temp));
                Parameter OverrideParam = el.get_Parameter(new Guid(ParameterGetter.SharedParameterGuid.Boolean_Override));

                // If any of the five parameters is missing, the element is left untouched.
                if (OverrideParam != null && AggrSwellParam != null && AggrShrinkParam != null && AggrTempParam != null &&
                    CutVolPar != null)
                {
                    // Only 1 and 0 are handled; any other flag value does nothing.
                    if (OverrideParam.AsInteger() == 1)
                    {
                        // A missing type parameter falls back to the invalid id, so the element is
                        // skipped.
                        ElementId TypeId = el.get_Parameter(BuiltInParameter.SYMBOL_ID_PARAM)?.AsElementId() ?? ElementId.InvalidElementId;

                        if (TypeId.Value != ElementId.InvalidElementId.Value)
                        {
                            var TypeElement = doc.GetElement(TypeId);

                            bool hasAggregateCoeffs = TypeElement != null;
                            if (hasAggregateCoeffs)
                            {
                                // A missing unit parameter becomes 0, so only values of 2 or more
                                // queue an item.
                                int unit = TypeElement.get_Parameter(BuiltInParameter.UNIT_TYPE_ID)?.AsInteger() ?? 0;

                                if (unit > 1)
                                {
                                    // Always true here, so every queued item is built with this
                                    // option on.
                                    bool ExtrCovSelected = true;

                                    var item = new CalculateItem(el, AggrSwellParam, AggrShrinkParam, AggrTempParam, CutVolPar,
                                        ExtrCovSelected, idsinSelection);

                                    items.Add(item);
                                }
                            }
                        }
                    }
                    else if (OverrideParam.AsInteger() == 0)
                    {
                        if (AggrSwellParam.HasValue) { AggrSwellParam.ClearValue(); }
                        if (AggrShrinkParam.HasValue) { AggrShrinkParam.ClearValue(); }
                        if (AggrTempParam.HasValue) { AggrTempParam.ClearValue(); }
                        // The cut volume is cleared without the HasValue check used for the other
                        // three parameters.
                        CutVolPar.ClearValue();
                    }
                }
            }

            // Returning early means no calculation object is created for an empty list.
            if (!items.Any())
            {
                return;
            }

            CalculationClass calcClass = new CalculationClass(items);
            calcClass.Calculate(new UIApplication(data.GetDocument().Application));
        }

        public string GetAdditionalInformation() =>
            "Updates Cut and Fill Volumes on Toposolids";

        public ChangePriority GetChangePriority() => ChangePriority.FillPatterns;

        public UpdaterId GetUpdaterId() => Updater_id;

        public string GetUpdaterName() => "ToposolidSharedParameterValueChanges";
    }
}
