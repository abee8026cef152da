/*
 * Renews the stored plant id lists of placed line instances when a plan view is created or its
 * scale changes. A Revit updater with a fixed GUID registers itself and triggers on view additions
 * and on changes to VIEW_SCALE. Execute takes the first added or modified element; for a
 * non-template, non-dependent plan view it reads the NewSpline entity of each line-category family
 * instance in that view. It then stores that instance's plant ids again, in the order of their
 * stored index values.
 */
#region usings

using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using TestTreeApp.Common;
using TestTreeApp.Handlers;

#endregion

namespace TestTreeApp.Updater
{
    public class DuplicateViewUpdater : IUpdater
    {
        public DuplicateViewUpdater(AddInId addInId)
        {
            // This GUID differs from that of the spline-deletion updater, so the two register
            // separately.
            this.UpdaterId = new UpdaterId(addInId, new System.Guid("A128D360-EB8D-4DDE-A200-D05B15847AC1"));

            this.InitializeUpdater();
            this.InitializeTrigger();
        }

        private UpdaterId UpdaterId { get; set; }

        private void InitializeUpdater()
        {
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
            var isAlreadyRegistered = this.UpdaterId != null && UpdaterRegistry.IsUpdaterRegistered(this.UpdaterId);

            if (isAlreadyRegistered)
            {
                // Triggers are cleared first so that re-running this method does not add
                // duplicates.
                UpdaterRegistry.RemoveAllTriggers(this.UpdaterId);

                //When a view is added
                UpdaterRegistry.AddTrigger(this.UpdaterId,
                    new ElementCategoryFilter(BuiltInCategory.OST_Views),
                    Element.GetChangeTypeElementAddition());
                //When view scale is changed
                UpdaterRegistry.AddTrigger(this.UpdaterId,
                    new ElementCategoryFilter(BuiltInCategory.OST_Views),
                    Element.GetChangeTypeParameter(new ElementId(BuiltInParameter.VIEW_SCALE)));
            }
        }

        void IUpdater.Execute(UpdaterData data)
        {
            if (ApplicationFacade.IsBackgroundService) { return; }
            if (ApplicationSettings.LineScatterActive == LineScatterActive.Active)
                return;


            // Only the first id is looked at, and additions win over modifications; if one change
            // adds several views, only the first is handled.
            var doc = data.GetDocument();
            Autodesk.Revit.DB.View view = null;
            if (data.GetAddedElementIds().Any())
            {
                view = doc.GetElement(data.GetAddedElementIds().First()) as Autodesk.Revit.DB.View;
            }
            else if (data.GetModifiedElementIds().Any())
            {
                view = doc.GetElement(data.GetModifiedElementIds().First()) as Autodesk.Revit.DB.View;
            }

            if (view != null && view.IsTemplate == false && view is ViewPlan)
            {
                // Dependent views return a valid primary view id and are skipped; only independent
                // plan views are handled.
                var id = view.GetPrimaryViewId();
                if (id.Equals(ElementId.InvalidElementId))
                {
                    var plantStorage = StorageUtils.GetStorageIfExist(doc, false, StorageMode.NewSpline);
                    if (plantStorage != null)
                    {
                        var fields = plantStorage.GetField("Plants");
                        // The type check needs exactly FamilyInstance. The schema-name test does
                        // not depend on the element, so it keeps all elements or none.
                        var plants = new FilteredElementCollector(doc, view.Id).OfCategory(BuiltInCategory.OST_Lines)
                            .Where(x => x.GetType() == typeof(FamilyInstance))
                            .Where(x => plantStorage.SchemaName == Constants.ParameterSplineGUID)
                            .Where(x => x.GetEntity(plantStorage).IsValid())
                            .ToList();
                        if (plants.Any())
                        {
                            foreach (var plant in plants)
                            {
                                // Keys are sorted by their stored integer, so {a:2, b:0, c:1}
                                // becomes [b, c, a] before being written back.
                                var plantIds = plant.GetEntity(plantStorage).Get<IDictionary<string, int>>(fields)
                                    .OrderBy(x => x.Value)
                                    .Select(x => x.Key)
                                    .ToList();
                                StorageUtils.StoragePlants(doc, plant.UniqueId, plantIds, false);
                            }
                        }
                    }
                }
            }
        }

        string IUpdater.GetAdditionalInformation() => "Удаление линии";

        ChangePriority IUpdater.GetChangePriority() => ChangePriority.Annotations;

        UpdaterId IUpdater.GetUpdaterId() => this.UpdaterId;

        string IUpdater.GetUpdaterName() => "Renumbering placed plant ids in plants storage";
    }
}
