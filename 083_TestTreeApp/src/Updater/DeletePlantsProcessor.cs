/*
 * Keeps planting data consistent after plants that carry the NewPlant storage are deleted in
 * Revit. The constructor registers the updater afresh and then sets its single trigger on deletion
 * of such plants. On each trigger, Execute collects plant keys stored on model lines that no
 * longer resolve to an element. For each of them it regroups, or deletes, every line and assembly
 * that listed that plant. The isDelete value is carried through every DeleteSplineData call in one
 * pass, and the assemblies gathered along the way are flagged in storage and listed in a dialog.
 */
namespace TestTreeApp.Updater
{
    #region Namespaces
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.ExtensibleStorage;
    using Autodesk.Revit.UI;

    using Common;
    using Handlers;
    using static Common.StorageUtils;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TreeConnection;
    using static Common.Constants.RevitInternalKeywords.Category;
    using static Common.Constants.RevitInternalKeywords.Parameters;
    using static Common.Constants.ParameterAssets.Values.Parameters;
    using static Common.Constants.Messages.SharedParameters;
    using static Common.Constants.SharedParameterAssets;
    using static Common.Constants.RevitInternalKeywords.Parameters.Default;
    #endregion

    /// <summary>
    /// Revit updater that runs when plants are deleted and reconciles the spline lines and
    /// assemblies that referenced those plants.
    /// </summary>
    public class DeletePlantsProcessor : IUpdater
    {
        public DeletePlantsProcessor(AddInId addInId)
        {
            // The id comes from a constant GUID, so every instance gets the same id, and
            // RegistUpdater replaces any earlier registration under it.
            UpdaterId = new UpdaterId(addInId, new Guid(GUIDs.DeletePlantsGuid));

            // Registration must come first: AddTriggerNewPlant adds its trigger only when the id
            // is already registered.
            RegistUpdater();
            AddTriggerNewPlant();
        }

        private UpdaterId UpdaterId { get; set; }

        #region Registration & Unregistration
        private void RegistUpdater()
        {
            // Revit refuses to register the same id twice, so an existing registration is cleared,
            // triggers included, before this instance registers.
            if (UpdaterRegistry.IsUpdaterRegistered(UpdaterId))
            {
                UpdaterRegistry.RemoveAllTriggers(UpdaterId);
                UpdaterRegistry.UnregisterUpdater(UpdaterId);
            }

            // The true argument registers the updater as optional.
            UpdaterRegistry.RegisterUpdater(this, true);
        }
        
        private void AddTriggerNewPlant()
        {
            if (UpdaterId != null && UpdaterRegistry.IsUpdaterRegistered(UpdaterId))
            {
                UpdaterRegistry.RemoveAllTriggers(UpdaterId);
                // An element fires the trigger only if both filters match: it is in the Planting
                // category and it holds an entity of the NewPlant schema.
                var filterTreeNewPlant = new LogicalAndFilter(new List<ElementFilter>
                {
                    new ElementCategoryFilter(BuiltInCategory.OST_Planting),
                    new ExtensibleStorageFilter(new Guid(StorageUtils.GetStorageGuid(StorageMode.NewPlant)))
                });

                UpdaterRegistry.AddTrigger(UpdaterId, filterTreeNewPlant, Element.GetChangeTypeElementDeletion());
            }
        }

        #endregion

        #region Execution
        void IUpdater.Execute(UpdaterData data)
        {
            // When this check returns true, the updater leaves the model untouched.
            if (Main.CheckAllowModelModification())
            {
                return;
            }

            try
            {
                var doc = data.GetDocument();
                var listTreeToDelete = GetTreesToDelete(doc);

                // Stays null until the first DeleteSplineData call; each result is passed into the
                // next call, so it persists across all deleted plants in this pass.
                bool? isDelete = null;
                var listTree = new List<string>();
                foreach (var tree in listTreeToDelete)
                {
                    isDelete = GetParentSpline(doc, tree, isDelete, out List<string> splines);
                    if (splines.Any())
                    {
                        listTree.AddRange(splines);
                    }
                }

                if (listTree != null && listTree.Any())
                {
                    // Distinct matters because several deleted plants can report the same
                    // assembly.
                    var elements = listTree.Distinct().Select(o => doc.GetElement(o)).ToList();
                    // The FieldOne flag and the dialog both depend on this schema; without it, the
                    // collected assemblies are neither flagged nor reported.
                    var storMain = GetStorageIfExist(doc, isSchemaDefault: false, StorageMode.LineScatterAsmbl);
                    if (storMain != null)
                    {
                        foreach (var el in elements)
                        {
                            StorageShapes(doc, storMain, el, FieldOne, true);
                        }

                        var title = Notification(Title.CantDelete);
                        var message = $"{Notification(Message.CantDelete)}{Environment.NewLine}" +
                                      $"{Environment.NewLine}" +
                                      $"{string.Join(Environment.NewLine, elements.Select(o => o.UniqueId).ToList())}";
                        TaskDialog.Show(title, message);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads each line's plant dictionary under the NewSpline schema and keeps only the
        /// distinct keys that no longer resolve to an element. For example, keys {A, B} with B just
        /// deleted yield [B]. Without that schema the result is empty.
        /// </summary>
        private List<string> GetTreesToDelete(Document doc)
        {
            var entityPlant = GetStorageIfExist(doc, false, StorageMode.NewSpline);
            var listResult = new List<string>();

            if (entityPlant != null)
            {
                var sdPlant = entityPlant.GetField(DataStorage);

                var filterPlant = new FilteredElementCollector(doc)
                    .OfCategory(BuiltInCategory.OST_Lines)
                    .Where(o => o.IsElementHasConnectionLine(entityPlant))
                    .Where(o => o.IsParameterExisted(PlantCount, out Parameter _))
                    .Select(o => o.GetEntity(entityPlant).Get<IDictionary<string, int>>(sdPlant))
                    .SelectMany(o => o.Keys)
                    .Distinct()
                    .Where(o =>
                    {
                        // A deleted element's UniqueId returns null here, which is what marks the
                        // key as a removed plant.
                        Element element = doc.GetElement(o);
                        return element == null;
                    })
                    .ToList();
                listResult = filterPlant;
            }

            return listResult;
        }

        /// <summary>
        /// Finds every line whose NewSpline dictionary contains the deleted plant. A line that
        /// still has two or more surviving plants is rebuilt around them; otherwise it is deleted.
        /// Assemblies holding the line are refreshed, and any marked LineScatterValue are returned
        /// through splines.
        /// </summary>
        private bool? GetParentSpline(Document doc, string plant, bool? isDelete, out List<string> splines)
        {
            var entitySpline = GetStorageIfExist(doc, false, StorageMode.NewSpline);

            splines = new List<string>();
            if (entitySpline != null)
            {
                var sdPlant = entitySpline.GetField(DataStorage);
                entitySpline.GetField(FieldThree);

                var listElementWithSpline = new FilteredElementCollector(doc)
                    .OfCategory(BuiltInCategory.OST_Lines)
                    .Where(o => o.IsElementHasConnectionLine(entitySpline))
                    .Where(o => o.GetEntity(entitySpline).Get<IDictionary<string, int>>(sdPlant).ContainsKey(plant))
                    .ToList();

                foreach (var el in listElementWithSpline)
                {
                    var treePlantCount = el.GetEntity(entitySpline).Get<IDictionary<string, int>>(sdPlant);
                    // Keys are ordered by their stored int. For {A:0, B:1, C:2} with B deleted,
                    // this gives [A, C].
                    var allSpline = treePlantCount.OrderBy(x => x.Value).Select(x => x.Key).ToList();
                    allSpline.Remove(plant);

                    // Keys of plants that are also gone are dropped, so if C is missing too, only
                    // [A] remains.
                    var otherElements = allSpline.Select(p => doc.GetElement(p))
                        .Where(p => p != null).Select(p => p.UniqueId).ToList();

                    var treeGroup = new TreeGroup();
                    treeGroup.Trees = otherElements;

                    // With [A, C] surviving, the group is rebuilt at the highest Z among their
                    // point locations, and both storages are rewritten for the line.
                    if (otherElements.Count > 1)
                    {
                        var maxValue = otherElements
                            .Select(p => doc.GetElement(p)?.Location)
                            .Cast<LocationPoint>()
                            .Select(p => p.Point)
                            .Max(p => p.Z);

                        Main.BuildPlantingGroup(doc, otherElements, el.UniqueId, maxValue, false);

                        StorageSpline(doc, el.UniqueId, otherElements, false);
                        StoragePlants(doc, el.UniqueId, otherElements, false);

                        treeGroup.SplineId = (el.UniqueId, ConnectionLineType.Line, string.Empty);
                    }

                    AssemblyInstance assembly = null;
                    // An assembly is reported only if its FieldTwo holds LineScatterValue. Its
                    // storage and parameter are updated whether or not it is reported.
                    if (AssemblyBL.CheckIfSplineInOneAssembly(doc, el.UniqueId, out assembly) && assembly != null)
                    {
                        var storAssembly = GetStorageIfExist(doc, false, StorageMode.LineScatterAsmbl);
                        if (storAssembly != null)
                        {
                            var sdAssembly = storAssembly.GetField(FieldTwo);
                            if (assembly.GetEntity(storAssembly).Schema != null
                                && assembly.GetEntity(storAssembly).Get<string>(sdAssembly) == LineScatterValue)
                            {
                                splines.Add(assembly.UniqueId);
                            }
                        }

                        AssemblyBL.SetAssemblyStorageAndParameter(doc, assembly, true, false);
                    }

                    // A line left with zero or one plant no longer forms a group, so it is
                    // deleted.
                    if (otherElements.Count < 2)
                    {
                        var spline = el.UniqueId;
                        doc.Delete(el.Id);
                        // Regenerating after the delete lets DeleteSplineData work on the updated
                        // model.
                        doc.Regenerate();
                        isDelete = DeleteSplineProcessor.DeleteSplineData(doc, spline, isDelete);
                    }
                }
            }

            return isDelete;
        }

        #endregion

        string IUpdater.GetAdditionalInformation() => $"Delete {nameof(StorageMode.NewPlant)} Storage (Updater)";

        /// <summary>
        /// Views priority places this updater among the view-level changes in Revit's update
        /// ordering.
        /// </summary>
        ChangePriority IUpdater.GetChangePriority() => ChangePriority.Views;

        UpdaterId IUpdater.GetUpdaterId() => UpdaterId;

        string IUpdater.GetUpdaterName() => $"Delete {nameof(StorageMode.NewPlant)} Storage Updater";
    }
}
