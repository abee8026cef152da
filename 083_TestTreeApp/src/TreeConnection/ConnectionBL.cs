/*
 * Finds, recolours and deletes annotation lines in a Revit document by reading extensible-storage
 * entities that tie them to generic model family instances. GetAllSplinesFindExisting works from
 * the instance side: each instance stores a dictionary keyed by line UniqueIds, and line groups
 * with no member drawn in the given view are reported. GetAllSplines and
 * DeleteUnnecessarySplinesInAllViews work from the line side, reading a dictionary stored on each
 * generic annotation. Every method that changes elements or view overrides needs an open
 * transaction, and only DeleteWithDialog opens one, around DeleteUnnecessarySplinesInAllViews,
 * which in turn calls DeleteUnnecessarySplines.
 */
using System;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using TestTreeApp.Common;
using TestTreeApp.Handlers;

namespace TestTreeApp.TreeConnection
{
    public static class ConnectionBL
    {
        /// <summary>
        /// Ищем все сплайны и со списками деревьев в выделенном виде
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="viewId"></param>
        /// <returns></returns>
        public static List<string> GetAllSplinesFindExisting(Document doc, ElementId viewId)
        {
            List<string> result = new List<string>();
            // Holds one entry per distinct line id; the Any check below keeps an id met on several
            // instances from being added twice.
            AllSplines compareAllSplines = new AllSplines();

            //schema
            Schema schema = StorageUtils.GetStorageIfExist(doc, false, StorageMode.NewPlant);

            // With no schema in the document nothing is searched and an empty list is returned.
            if (schema != null)
            {
                //FAMILY
                var storageFamilyIdFieldInstAll = schema.GetField(ConfigParameters.StoredFamilyId);
                // The collector only yields elements visible in viewId, and the entity filters
                // keep instances without stored data out of the Get calls below.
                List<FamilyInstance> allFamilyInstances = new FilteredElementCollector(doc, viewId)
                                                 .OfClass(typeof(FamilyInstance))
                                                 .OfCategory(BuiltInCategory.OST_GenericModel)
                                                 .Cast<FamilyInstance>()
                                                 .Where(w => w.GetEntity(schema) != null)
                                                 .Where(w => w.GetEntity(schema).IsValidObject)
                                                 .Where(w => w.GetEntity(schema).Schema != null)
                                                 .ToList();
                foreach (FamilyInstance famInst in allFamilyInstances)
                {
                    // Keys are line UniqueIds, as the GetElement call on them shows; the int
                    // values are not read here.
                    IDictionary<string, int> storingFamilyIdDatasFromFamInstAll = famInst.GetEntity(schema).Get<IDictionary<string, int>>(storageFamilyIdFieldInstAll);
                    foreach (KeyValuePair<string, int> preresult in storingFamilyIdDatasFromFamInstAll)
                    {
                        SplineWithTrees treeSpline = new SplineWithTrees();
                        if (!compareAllSplines.Splines.Where(x => x.Id == preresult.Key).Any())
                        {

                            treeSpline.Id = preresult.Key;
                            // The tree list of a line is every collected instance whose dictionary
                            // holds its id, e.g. instance A with keys {s1, s2} and B with {s1}
                            // give s1 the trees [A, B] and s2 the trees [A].
                            treeSpline.Trees = allFamilyInstances.Where(x => x.GetEntity(schema).Get<IDictionary<string, int>>(storageFamilyIdFieldInstAll).ContainsKey(preresult.Key)).Select(x => x.UniqueId).ToList();
                            treeSpline.StrTrees = treeSpline.ToString();

                            // An id whose line no longer exists in the document is dropped and
                            // takes no part in the grouping.
                            if (doc.GetElement(treeSpline.Id) != null) //check
                                compareAllSplines.Splines.Add(treeSpline);
                        }

                    }
                }

                if (compareAllSplines.Splines.Count > 0)
                {
                    // Lines whose StrTrees text is equal fall into one group, so each group stands
                    // for one distinct set of linked trees.
                    var groupedSplines = compareAllSplines.Splines.GroupBy(
                      x => x.StrTrees,
                      (key, group) => new { StrTrees = key, SplinesById = group.Select(x => x.Id).ToList(), Count = group.Count() }
                    );
                    foreach (var spline in groupedSplines)
                    {
                        // A line counts for this view only if it still exists and is owned by
                        // viewId; lines drawn in other views leave the list empty.
                        List<Element> validSplines = spline.SplinesById.Select(doc.GetElement).Where(x => x != null && x.OwnerViewId.Equals(viewId)).ToList();
                        // A group none of whose lines is drawn in this view is reported by its
                        // first line.
                        if (validSplines.Count == 0) //if don't have such spline in this view
                        {
                            result.Add(spline.SplinesById.First());
                        }
                    }
                }
            }

            return result;

        }

        /// <summary>
        /// Удаляем сплайны с одинаковыми списками деревьев (неиспользуемые)
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="splinesToDelete"></param>
        public static void DeleteUnnecessarySplines(Document doc, IEnumerable<ElementId> splinesToDelete)
        {
            // All ids go to one Delete call, which needs an open transaction; DeleteWithDialog
            // supplies it on the path shown here.
            doc.Delete(splinesToDelete.ToArray());
        }

        /// <summary>
        /// Сбрасываем переопределение графики сплайнов в текущем виде
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="splinesToShow"></param>
        public static void ResetDefaultGraphicOverride(Document doc, List<string> splinesToShow)
        {
            // An empty OverrideGraphicSettings clears every override of the element in the active
            // view; each string must be a UniqueId that resolves to an element.
            splinesToShow.ForEach(x => doc.ActiveView.SetElementOverrides(doc.GetElement(x).Id, new OverrideGraphicSettings()));
        }

        /// <summary>
        /// Ищем все сплайны в текущем виде
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static List<string> GetAllSplines(Document doc, ElementId viewId)
        {
            List<string> result = new List<string>();

            //storage
            Schema schema = StorageUtils.GetStorageIfExist(doc, false, StorageMode.NewSpline);

            if (schema != null)
            {
                //Family
                var storageFamilyIdFieldInstAll = schema.GetField(ConfigParameters.StringTreesId);

                // A null view widens the search to the whole document; otherwise only annotations
                // visible in that view are taken.
                if (viewId == null)
                {
                    result = new FilteredElementCollector(doc)
                .OfCategory(BuiltInCategory.OST_GenericAnnotation)
                 .Where(x => StorageUtils.HasAllowedFieldInSchema(x, schema))
                .Where(y => y.GetEntity(schema).Schema != null)
                .Select(x => x.UniqueId)
                .ToList();
                }
                else
                {
                    result = new FilteredElementCollector(doc, viewId)
                    .OfCategory(BuiltInCategory.OST_GenericAnnotation)
                    .Where(x => StorageUtils.HasAllowedFieldInSchema(x, schema))
                    .Where(y => y.GetEntity(schema).Schema != null)
                    .Select(x => x.UniqueId)
                    .ToList();
                }
            }

            return result;
        }

        /// <summary>
        /// Меняем цвет линии (только свой вид)
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="newCurve"></param>
        /// <param name="colorMode"></param>
        public static void ChangeLineColor(Document doc, string newCurve, ChangeLineColor colorMode)
        {
            try
            {
                // Any exception in this block, such as an id that does not resolve or a call
                // without an open transaction, is swallowed, so the view keeps its old overrides.
                ElementId idElement = doc.GetElement(newCurve).Id;
                // Starting from the current overrides keeps whatever else is set on the element;
                // only the colour and weight are replaced below.
                OverrideGraphicSettings ogs = doc.ActiveView.GetElementOverrides(idElement);
                switch (colorMode)
                {
                    // Default throws away all overrides rather than just the colour, returning the
                    // line to its normal look.
                    case TestTreeApp.TreeConnection.ChangeLineColor.Default:
                        ogs = new OverrideGraphicSettings();
                        break;
                    case TestTreeApp.TreeConnection.ChangeLineColor.Orange:
                        ogs.SetProjectionLineColor(new Color(245, 178, 45));
                        ogs.SetProjectionLineWeight(8);
                        break;
                    case TestTreeApp.TreeConnection.ChangeLineColor.Blue:
                        ogs.SetProjectionLineColor(new Color(140, 67, 236));
                        ogs.SetProjectionLineWeight(8);
                        break;
                }

                // A colorMode outside the three cases writes the current overrides back unchanged.
                doc.ActiveView.SetElementOverrides(idElement, ogs);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Удаляем сплайн в режиме SingleUse (на всех видах)
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="list"></param>
        public static void DeleteUnnecessarySplinesInAllViews(Document doc, List<string> list)
        {
            //storage
            Schema schema = StorageUtils.GetStorageIfExist(doc, false, StorageMode.NewSpline);

            if (schema != null)
            {
                var storageFamilyIdFieldInstAll = schema.GetField(ConfigParameters.StringTreesId);

                foreach (string id in list)
                {
                    Element element = doc.GetElement(id);
                    List<string> treesElement = new List<string>();

                    // Only lines carrying an entity of the schema are processed; others are
                    // skipped and not deleted.
                    if (element.GetEntity(schema).Schema != null)
                    {
                        Entity entity = element.GetEntity(schema);

                        // Keys are sorted by their int value so the comparison depends on that
                        // order, e.g. {t1:1, t2:0} gives [t2, t1], which matches another line
                        // storing {t2:0, t1:1} but not one storing {t1:0, t2:1}.
                        List<string> listSplinesInSched = entity.Get<IDictionary<string, int>>(storageFamilyIdFieldInstAll)
                                                    .OrderBy(x => x.Value)
                                                    .Select(x => x.Key).ToList();

                        // The collector is rebuilt on every pass, so lines deleted in earlier
                        // passes are no longer scanned.
                        IEnumerable<Element> spline = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_GenericAnnotation)
                                                                                            .Where(x => x.IsValidObject)
                                                                                            .Where(x => x.GetEntity(schema).Schema != null);

                        foreach (Element s in spline)
                        {
                            List<string> subListSplines = s.GetEntity(schema).Get<IDictionary<string, int>>(storageFamilyIdFieldInstAll)
                                                            .OrderBy(x => x.Value)
                                                            .Select(x => x.Key).ToList();
                            if (subListSplines.SequenceEqual(listSplinesInSched) && element.UniqueId != s.UniqueId)
                            {
                                // Lines that are themselves in the list are left for their own
                                // pass, so they are still found by GetElement when their turn
                                // comes.
                                if (!list.Contains(s.UniqueId))
                                {
                                    treesElement.Add(s.UniqueId);
                                }
                            }
                        }
                        // The line itself is deleted together with every other line holding the
                        // same ordered keys, across all views.
                        treesElement.Add(id);
                        DeleteUnnecessarySplines(doc, treesElement.Select(doc.GetElement).Select(x => x.Id).ToList());
                    }
                }
            }
        }

        /// <summary>
        /// Удаляем сплайны после подтверждения пользователя
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="splines"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public static bool DeleteWithDialog(Document doc, List<string> splines, TaskDialogMessages message)
        {
            // Title and content are looked up through FunctionsSplit.GetKeyByValue; the content
            // embeds the number of lines to be deleted.
            TaskDialog dialog = new TaskDialog(FunctionsSplit.GetKeyByValue(ConfigParameters.RU_api, ConfigParameters.Sorting_Deleting));

            dialog.MainContent = $"{FunctionsSplit.GetKeyByValue(ConfigParameters.RU_api, ConfigParameters.sched)} " +
                $"{splines.Count} " +
                $"{FunctionsSplit.GetKeyByValue(ConfigParameters.RU_api, ConfigParameters.trawa_deleting)}";

            dialog.AllowCancellation = true;
            dialog.CommonButtons = TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No;

            // AllowCancellation lets the user close the dialog; that result, like No, leads to
            // false with no change to the document.
            TaskDialogResult result = dialog.Show();
            if (result == TaskDialogResult.Yes)
            {
                // The transaction is committed only after all deletions; if deletion throws,
                // disposing the uncommitted transaction rolls it back.
                using (var t = new Transaction(doc))
                {
                    t.Start(ConfigParameters.delete_dialog);
                    DeleteUnnecessarySplinesInAllViews(doc, splines);
                    t.Commit();
                }
                return true;
            }
            return false;
        }
    }
}
