/*
 * Refreshes the spline storage of plan views when a view is added or its annotation crop shape
 * changes, through a Revit dynamic updater that is registered and triggered the same way as the
 * spline deletion updater. Execute takes a single view from the change and ignores templates,
 * non-plan views and dependent views. For every line in that view whose new-spline dictionary is
 * not empty, it sends the stored keys, ordered by their values, to StoragePlants together with the
 * line's unique id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using TestTreeApp.Common;
using TestTreeApp.Handlers;

namespace TestTreeApp.Updater
{
    /// <summary>
    /// Внесение изменений в "ведомость материалов" при копировании вида
    /// </summary>
    public class DuplicateViewUpdater : IUpdater
    {
        private UpdaterId viewUpdaterId;

        UpdaterId UpdaterId { get => viewUpdaterId; set => viewUpdaterId = value; }

        public DuplicateViewUpdater(AddInId addInId)
        {
            UpdaterId = new UpdaterId(addInId, new Guid(Constants.DuplicateViewUpdaterGuid));
            Register();
            AddTrigger();
        }

        /// <summary>
        /// As in the deletion updater, an earlier registration with the same id is removed before
        /// registering the updater as optional.
        /// </summary>
        private void Register()
        {
            var isUpdaterRegistered = UpdaterRegistry.IsUpdaterRegistered(UpdaterId);

            if (isUpdaterRegistered)
            {
                UpdaterRegistry.RemoveAllTriggers(UpdaterId);
                UpdaterRegistry.UnregisterUpdater(UpdaterId);
            }

            UpdaterRegistry.RegisterUpdater(this, true);
        }

        /// <summary>
        /// Two triggers on the Views category: element addition, which includes duplicated views,
        /// and a change of the annotation crop region shape parameter.
        /// </summary>
        private void AddTrigger()
        {
            var isUpdaterRegistered = UpdaterId != null && UpdaterRegistry.IsUpdaterRegistered(UpdaterId);

            if (isUpdaterRegistered)
            {
                UpdaterRegistry.RemoveAllTriggers(UpdaterId);
                UpdaterRegistry.AddTrigger(UpdaterId,
                    new ElementCategoryFilter(BuiltInCategory.OST_Views),
                    Element.GetChangeTypeElementAddition());

                UpdaterRegistry.AddTrigger(UpdaterId,
                    new ElementCategoryFilter(BuiltInCategory.OST_Views),
                    Element.GetChangeTypeParameter(new ElementId(BuiltInParameter.VIEWER_ANNOTATION_CROP_REGION_SHAPE)));
            }
        }

        void IUpdater.Execute(UpdaterData data)
        {
            if (SyncStateTracker.IsSynchronizing())
                return;

            if (ApplicationSettings.LineScatterActive == LineScatterActive.Active)
                return;

            var doc = data.GetDocument();

            var view = default(View);

            // Only the first added id is used, or the first modified id when nothing was added;
            // other elements in the same change are ignored, and a non-view element leaves view
            // null.
            if (data.GetAddedElementIds().Any())
            {
                view = doc.GetElement(data.GetAddedElementIds().First()) as View;
            }
            else if(data.GetModifiedElementIds().Any())
            {
                view = doc.GetElement(data.GetModifiedElementIds().First()) as View;
            }

            var isViewExist = view != null;
            if (isViewExist)
            {
                var isViewNotTemplate = view.IsTemplate == false;
                if (isViewNotTemplate)
                {
                    var isViewPlan = view is ViewPlan;

                    if (isViewPlan)
                    {
                        // GetPrimaryViewId returns InvalidElementId when the view is not
                        // dependent, so dependent views are skipped.
                        var point = view.GetPrimaryViewId();
                        var isPrimaryElementInvalid = point.Equals(ElementId.InvalidElementId);

                        if (isPrimaryElementInvalid)
                        {
                            var storageLine = StorageUtils.GetStorageIfExist(doc, false, StorageMode.NewSpline);

                            var isStorageLineExist = storageLine != null;

                            if (isStorageLineExist)
                            {
                                var field = storageLine.GetField(Constants.LineStorage);

                                // The collector is limited to elements visible in this view, and
                                // these are line elements; only those holding at least one
                                // dictionary entry are kept.
                                var allPlantsOnActiveDocument = new FilteredElementCollector(doc, view.Id)
                                                                    .OfCategory(BuiltInCategory.OST_Lines)
                                                                        .Where(a => a.GetEntity(storageLine).Schema != null)
                                                                            .Where(
                                                                                a => a.GetEntity(storageLine)
                                                                                    .Get<IDictionary<string, int>>(field)
                                                                                    .Any())
                                                                                        .ToList();

                                var isPlantsOnView = allPlantsOnActiveDocument.Any();

                                if (isPlantsOnView)
                                {
                                    foreach (var plantOnView in allPlantsOnActiveDocument)
                                    {
                                        // Keys are ordered by their stored values: {p3:2, p1:0,
                                        // p2:1} becomes [p1, p2, p3], which StoragePlants receives
                                        // with the line's unique id and false.
                                        var storagePlantIds = plantOnView.GetEntity(storageLine)
                                            .Get<IDictionary<string, int>>(field)
                                            .OrderBy(a => a.Value).Select(a => a.Key).ToList();

                                        StorageUtils.StoragePlants(doc, plantOnView.UniqueId, storagePlantIds, false);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        string IUpdater.GetAdditionalInformation() => "Plants storage changer for views";

        ChangePriority IUpdater.GetChangePriority() => ChangePriority.Annotations;

        UpdaterId IUpdater.GetUpdaterId() => UpdaterId;

        string IUpdater.GetUpdaterName() => "Duplicate View Updater";
    }
}
