/*
 * Repairs tree connection lines after planting elements carrying plant storage are deleted.
 * Execute does not read the deleted ids from UpdaterData. The first DataFind instead collects
 * plant keys, stored in the dictionaries of lines with a fixed type id, that no longer resolve to
 * an element. For each such key, the second DataFind rewrites every line that references it. A
 * line left with two or more plants has its group rebuilt and its storage rewritten; a line with
 * fewer is deleted through DeleteSplineProcessor. Line-scatter assemblies gathered along the way
 * have their shape storage updated, and a dialog lists their unique ids. The nullable saveReturn
 * result is threaded through every call.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using System.Collections.Generic;
using System.Linq;
using AssemblyContentParameterSettings.Common;
using TestTreeApp.Common;
using StorageUtils = TestTreeApp.Common.StorageUtils;
using TestTreeApp.Handlers;

namespace TestTreeApp.Updater
{
    public class DeletePlantsProcessor : IUpdater
    {
        public DeletePlantsProcessor(AddInId addInId)
        {
            UpdaterId = new UpdaterId(addInId, new Guid(Labels.DeleteElementUpdaterGUID));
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

            UpdaterRegistry.RegisterUpdater(this, true);
        }

        private void SetUpdaterTriggers()
        {
            if (UpdaterId != null && UpdaterRegistry.IsUpdaterRegistered(UpdaterId))
            {
                UpdaterRegistry.RemoveAllTriggers(UpdaterId);

                //filters
                ElementCategoryFilter plantingFilter = new ElementCategoryFilter(BuiltInCategory.OST_Planting);
                // Both filters must match, so deleting a planting element without the NewPlant
                // storage entity does not fire the updater.
                ExtensibleStorageFilter esFilter = new ExtensibleStorageFilter(new Guid(StorageUtils.GetStorageGuid(StorageMode.NewPlant)));

                LogicalAndFilter logicOrFilter = new LogicalAndFilter(new List<ElementFilter> { plantingFilter, esFilter });

                UpdaterRegistry.AddTrigger(UpdaterId, logicOrFilter, Element.GetChangeTypeElementDeletion());
            }
        }

        void IUpdater.Execute(UpdaterData data)
        {
            if (SyncStateTracker.IsSynchronizing()) return;
            try
            {
                Document doc = data.GetDocument();
                // Collects every plant id still stored on a connection line that no longer
                // resolves to a live element; each line is then processed once per such id.
                List<string> planStrings = DataFind(doc);
                // saveReturn starts as null and each call receives the previous result, so
                // DeleteSplineData always gets the latest value.
                bool? saveReturn = null;
                List<string> elementIdList;
                List<string> elementIdOutList = new List<string>();
                foreach (string splineId in planStrings)
                {
                    elementIdList = new List<string>();
                    // The out parameter replaces the list created just above; only its contents
                    // are gathered.
                    saveReturn = DataFind(doc, splineId, saveReturn, out elementIdList);
                    if (elementIdList.Any())
                    {
                        elementIdOutList.AddRange(elementIdList);
                    }
                }

                if (elementIdOutList != null)
                {
                    if (elementIdOutList.Any())
                    {
                        // Distinct drops repeats, for example when two deleted plants on one line
                        // both report the same assembly.
                        List<Element> deleteList = elementIdOutList.Distinct().Select(x => doc.GetElement(x)).ToList();
                        // Without the LineScatterAsmbl schema, no storage is updated and no dialog
                        // is shown, even though lines were already rewritten.
                        var schemaScatter = StorageUtils.GetStorageIfExist(doc, false, StorageMode.LineScatterAsmbl);
                        if (schemaScatter != null)
                        {
                            foreach (Element assemblyInstance in deleteList)
                            {
                                StorageUtils.StorageShapes(doc, schemaScatter, assemblyInstance, Labels.LineScatterField, true);
                            }
                            // The message is the translated text and separator, then a blank line,
                            // then one unique id per line.
                            Autodesk.Revit.UI.TaskDialog.Show(Localizer.Translate(Resource.ElementRelevant), Localizer.Translate(Resource.DeleteShape) + Labels.DeleteShapeSeparator + System.Environment.NewLine + System.Environment.NewLine + string.Join(System.Environment.NewLine, deleteList.Select(x => x.UniqueId).ToList()));
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Rethrowing unchanged keeps the original stack, so any failure reaches Revit as
                // if it had not been caught.
                throw;
            }
        }

        private List<string> DataFind(Document doc)
        {
            List<string> elementIdOutList = new List<string>();
            Schema schema = StorageUtils.GetStorageIfExist(doc, false, StorageMode.NewSpline);
            if (schema != null)
            {
                Field field = schema.GetField(Labels.GuidTrees);
                // Only lines whose type id equals the fixed id are scanned here and in the other
                // overload; both overloads must use the same id.
                IEnumerable<Element> elementsType = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_Lines).Where(x => x.GetTypeId() == new ElementId(2798536));
                // Gathers dictionary keys from every line carrying the spline entity, without
                // duplicates, keeping only keys that no longer resolve to elements.
                elementIdOutList = elementsType.Where(x => doc.GetElement(x.GetTypeId()) != null).Where(x => x.GetTypeId() == new ElementId(2798536)).Select(x => x.GetEntity(schema)).Where(x => x.IsValid()).SelectMany(x => x.Get<IDictionary<string, int>>(field).Keys).Distinct().Where(k => doc.GetElement(k) == null).ToList();
            }
            // Returns an empty list when the spline schema is absent, so Execute then does
            // nothing.
            return elementIdOutList;
        }

        /// <summary>
        /// Handles one missing plant key across every line that stores it. Assemblies needing shape
        /// cleanup go out through elArrDel, and the possibly updated saveReturn is returned.
        /// </summary>
        private bool? DataFind(Document doc, string thisLineSplineId, bool? saveReturn, out List<string> elArrDel)
        {
            elArrDel = new List<string>();
            Schema schema = StorageUtils.GetStorageIfExist(doc, false, StorageMode.NewSpline);
            if (schema != null)
            {
                Field field = schema.GetField(Labels.GuidTrees);
                Field guidSplineField = schema.GetField(Labels.GuidSpline);
                IEnumerable<Element> elementsType = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_Lines).Where(x => x.GetTypeId() == new ElementId(2798536));
                // Keeps lines that carry a valid entity whose dictionary contains the missing key.
                List<Element> elementIdOutList = elementsType.Where(x => doc.GetElement(x.GetTypeId()) != null).Where(x => x.GetEntity(schema).IsValid()).Where(x => x.GetEntity(schema).Get<IDictionary<string, int>>(field).ContainsKey(thisLineSplineId)).ToList();
                List<string> elIdes;
                foreach (Element el in elementIdOutList)
                {
                    Entity treeStructureLine = el.GetEntity(schema);
                    // Keys are ordered by their stored int values; for example, {a:2, b:0, c:1}
                    // with c missing becomes [b, a] after the removal below.
                    elIdes = treeStructureLine.Get<IDictionary<string, int>>(field).OrderBy(x => x.Value).Select(x => x.Key).ToList();
                    elIdes.Remove(thisLineSplineId);
                    // Any other keys that no longer resolve are dropped here too, and the
                    // surviving elements are turned into UniqueIds.
                    elIdes = elIdes.Select(k => doc.GetElement(k)).Where(k => k != null).Select(l => l.UniqueId).ToList();
                    TreeConnection.TreeGroup modelFamily = new TreeConnection.TreeGroup();
                    modelFamily.Trees = elIdes;
                    // A connection needs at least two plants; with more than one, the group is
                    // rebuilt at the highest Z among the remaining points and storage is
                    // rewritten.
                    if (elIdes.Count > 1)
                    {
                        // Each remaining plant must have a point location; the group height is the
                        // largest Z among those points.
                        double height = elIdes.Select(x => doc.GetElement(x)).Select(x => x.Location).Cast<LocationPoint>().Select(x => x.Point).Select(x => x.Z).Max();
                        TreeConnection.Main.BuildPlantingGroup(doc, elIdes, el.UniqueId, height, false);
                        StorageUtils.StorageSpline(doc, el.UniqueId, elIdes, false);
                        StorageUtils.StoragePlants(doc, el.UniqueId, elIdes, false);
                        modelFamily.SplineId = (el.UniqueId, ConnectionLineType.Line, string.Empty);
                    }
                    AssemblyInstance assemblyInstance = null;
                    // Assembly handling runs only when the check returns true and also yields an
                    // assembly.
                    bool boolCheckParameter = TreeConnection.AssemblyBL.CheckIfSplineInOneAssembly(doc, el.UniqueId, out assemblyInstance);
                    if (boolCheckParameter)
                    {
                        if (assemblyInstance != null)
                        {
                            Schema schemaScatter = StorageUtils.GetStorageIfExist(doc, false, StorageMode.LineScatterAsmbl);
                            if (schemaScatter != null)
                            {
                                Field fieldlineType = schemaScatter.GetField(Labels.LineTypeValueField);
                                if (assemblyInstance.GetEntity(schemaScatter).Schema != null)
                                {
                                    // Only assemblies whose stored line type is line scatter are
                                    // reported to Execute, but every assembly found gets
                                    // SetAssemblyStorageAndParameter.
                                    if (assemblyInstance.GetEntity(schemaScatter).Get<string>(fieldlineType) == Resource.LineType_LineScatter)
                                    {
                                        elArrDel.Add(assemblyInstance.UniqueId);
                                    }
                                }
                            }
                            TreeConnection.AssemblyBL.SetAssemblyStorageAndParameter(doc, assemblyInstance, true, false);
                        }
                    }
                    if (elIdes.Count < 2)
                    {
                        // The UniqueId is captured before deletion because the element cannot be
                        // read once it has been deleted.
                        string splineIde = el.UniqueId;
                        doc.Delete(el.Id);
                        // Regenerating makes later lookups in this loop and in DeleteSplineData
                        // see the line as gone.
                        doc.Regenerate();
                        saveReturn = DeleteSplineProcessor.DeleteSplineData(doc, splineIde, saveReturn);
                    }
                }
            }
            // If no line was deleted, this is the saveReturn value that was passed in.
            return saveReturn;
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

        string IUpdater.GetUpdaterName() => Resource.Messages_Updater_Delete;
    }
}
