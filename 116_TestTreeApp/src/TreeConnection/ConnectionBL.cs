using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using TestTreeApp.Common;
using TestTreeApp.Handlers;

namespace TestTreeApp.TreeConnection
{
    /// <summary>
    /// Класс реализует бизнес-логику для работы со сплайнами связей
    /// </summary>
    public static class ConnectionBL
    {
        #region Public methods

        /// <summary>
        /// Метод производит поиск сплайнов, связанных с деревьями, и находит их существующие аналоги.
        /// </summary>
        /// <param name="doc">Файл Revit.</param>
        /// <param name="viewId">Id вида, на котором выполняется поиск деревьев.</param>
        /// <returns> Возвращает список идентификаторов существующих сплайнов.</returns>
        public static List<string> GetAllSplinesFindExisting(Document doc, ElementId viewId)
        {
            // Holds one id per group of splines that share the same tree list and have no spline
            // drawn in the given view. Empty when the schema is missing.
            var existingSpline = new List<string>();
            var allSplines = new AllSplines();
            // Without the plant schema there is no stored data to read, so the method returns an
            // empty list.
            Schema schema = StorageUtils.GetStorageIfExist(doc, false, StorageMode.NewPlant);
            if (schema != null)
            {
                Field treeId = schema.GetField(Resources.FieldName_TreesList);
                // Only planting instances in the given view that carry the plant storage pass.
                List<FamilyInstance> allFamilyInstances = new FilteredElementCollector(doc, viewId)
                    .OfClass(typeof(FamilyInstance)).OfCategory(BuiltInCategory.OST_Planting)
                    .Cast<FamilyInstance>().Where(x => x.GetEntity(schema).Schema != null).ToList();
                foreach (var family in allFamilyInstances)
                {
                    // Each tree stores a map keyed by spline id. A spline shared by several trees
                    // appears in several maps and is added only once.
                    var allSplineWithTree = family.GetEntity(schema)
                        .Get<IDictionary<string, int>>(treeId);
                    using (IEnumerator<KeyValuePair<string, int>> enumerator = allSplineWithTree.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            var keyValuePair = enumerator.Current;
                            var spline = new SplineWithTrees();
                            // True when the spline id is not yet collected, in spite of the name.
                            var exist = !allSplines.Splines.Where(el => el.Id == keyValuePair.Key).Any();
                            if (exist)
                            {
                                spline.Id = keyValuePair.Key;
                                // Trees are picked by checking whether the instance's stored map
                                // holds the spline key, so the list holds the marks of instances
                                // linked to that spline.
                                spline.Trees = allFamilyInstances.Where(el => el.GetEntity(schema).Get<IDictionary<string, int>>(treeId).ContainsKey(keyValuePair.Key))
                                    .Select(el => el.get_Parameter(BuiltInParameter.ALL_MODEL_MARK).AsString()).ToList();
                                // The tree string is the grouping key below, so splines with equal
                                // strings fall into one group.
                                spline.StrTrees = spline.ToString();
                                var curveElement = doc.GetElement(spline.Id);
                                // Keys whose element no longer resolves in the document are
                                // dropped.
                                if (curveElement != null)
                                {
                                    allSplines.Splines.Add(spline);
                                }
                            }
                        }
                    }
                }

                if (allSplines.Splines.Count > 0)
                {
                    var groupSplinesWithSameTrees = allSplines.Splines
                        .GroupBy(splines => splines.StrTrees, (strTrees, sameTreeSplines) => new
                        {
                            StrTrees = strTrees,
                            Ids = sameTreeSplines.Select(el => el.Id).ToList(),
                            Count = sameTreeSplines.Count()
                        });
                    foreach (var groupSplines in groupSplinesWithSameTrees)
                    {
                        // A group none of whose splines is drawn in this view counts.
                        var notConsistOnActiveView = groupSplines.Ids.Select(el => doc.GetElement(el)).Where(el => el != null && el.OwnerViewId.Equals(viewId)).Count() == 0;

                        if (notConsistOnActiveView)
                        {
                            // Only the first id of each group is reported.
                            existingSpline.Add(groupSplines.Ids.First());
                        }
                    }
                }
            }
            return existingSpline;
        }      
        
        /// <summary>
        /// Метод удаляет выбранные сплайны связей и слаги.
        /// </summary>
        /// <param name="doc">Файл Revit.</param>
        /// <param name="splinesToDelete">Список Id сплайнов для удаления.</param>
        public static void DeleteUnnecessarySplines(Document doc, IEnumerable<ElementId> splinesToDelete)
        {          
            // Deletes the given ids in one call, so it must run inside an open transaction. The
            // caller opens it.
            doc.Delete(splinesToDelete.ToArray());           
        }

        /// <summary>
        /// Метод сбрасывает переопределения для выбранных сплайнов.
        /// </summary>
        /// <param name="doc">Файл Revit.</param>
        /// <param name="splinesToShow">Список сплайнов которые нужно отобразить.</param>
        public static void ResetDefaultGraphicOverride(Document doc, List<string> splinesToShow)
        {
            // Each id must resolve to an element, otherwise element.Id throws and the loop stops.
            splinesToShow.ForEach(delegate (string curveId)
            {
                var element = doc.GetElement(curveId);
                ElementId elementId = element.Id;
                OverrideGraphicSettings ogs = new OverrideGraphicSettings();
                // An empty OverrideGraphicSettings clears every override for this element in the
                // active view only.
                doc.ActiveView.SetElementOverrides(elementId, ogs);
            });            
        }

        /// <summary>
        /// Метод производит поиск всех сплайнов связей.
        /// </summary>
        /// <param name="doc">Файл Revit.</param>
        /// <param name="viewId">Элемент Id. Если задано null, то выбираются все сплайны документа.</param>
        /// <returns>Возвращает список идентификаторов сплайнов.</returns>
        public static List<string> GetAllSplines(Document doc, ElementId viewId)
        {
            // Without the spline schema the method returns an empty list.
            var storage = StorageUtils.GetStorageIfExist(doc, false, StorageMode.NewSpline);
            List<string> lineIds = new List<string>();

            if (storage != null)
            {
                Field uncalculatedLine = storage.GetField(Resources.FieldName_LineStyleList);
                // The two branches return different id forms. With a null view it returns numeric
                // ElementId strings, and with a view it returns UniqueIds. Callers must pass the
                // matching form to GetElement.
                lineIds = (viewId == null) ?
                    new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_Lines)
                    .Where(x => (LocationCurve)x.Location != null)
                    .Where(x => x.GetEntity(storage).Schema != null)
                    .Where(x => x.GetEntity(storage).Get<IDictionary<string, int>>(uncalculatedLine).Count > 0)
                    .Select(el => el.Id.ToString()).ToList() :
                    new FilteredElementCollector(doc, viewId).OfCategory(BuiltInCategory.OST_Lines)
                    .Where(x => (LocationCurve)x.Location != null)
                    .Where(x => x.GetEntity(storage).Schema != null)
                    .Where(x => x.GetEntity(storage).Get<IDictionary<string, int>>(uncalculatedLine).Count > 0)
                    .Select(el => el.UniqueId).ToList();
            };
            return lineIds;
        }

        /// <summary>
        /// Метод изменяет цвет сплайна на указанный.
        /// </summary>
        /// <param name="doc">Файл Revit.</param>
        /// <param name="newCurve">Выделенный сплайн.</param>
        /// <param name="colorMode">Цвет(enum).</param>
        public static void ChangeLineColor(Document doc, string newCurve, ChangeLineColor colorMode)
        {
            try
            {
                // A missing element throws here, and the empty catch below swallows it, so the
                // call then does nothing.
                ElementId elementId = doc.GetElement(newCurve).Id;
                // Existing overrides are read first so the color and weight are added on top of
                // the current settings.
                OverrideGraphicSettings ogs = doc.ActiveView.GetElementOverrides(elementId);
                switch (colorMode)
                {
                    // Default replaces all overrides instead of only the color.
                    case Handlers.ChangeLineColor.Default: ogs = new OverrideGraphicSettings(); break;
                    case Handlers.ChangeLineColor.Orange:
                        ogs.SetProjectionLineColor(new Autodesk.Revit.DB.Color(245, 178, 45));
                        // Weight 8 makes the highlighted line stand out. Revit accepts projection
                        // line weights from 1 to 16.
                        ogs.SetProjectionLineWeight(8); break;
                    case Handlers.ChangeLineColor.Blue:
                        ogs.SetProjectionLineColor(new Autodesk.Revit.DB.Color(140, 67, 236));
                        ogs.SetProjectionLineWeight(8); break;
                }
                doc.ActiveView.SetElementOverrides(elementId, ogs);
            }
            catch(Exception)
            {
            }
        }

        /// <summary>
        /// Метод удаляет выбранные сплайны связей и слаги с всех видов.
        /// </summary>
        /// <param name="doc">Файл Revit.</param>
        /// <param name="list">Список Id сплайнов для удаления.</param>
        public static void DeleteUnnecessarySplinesInAllViews(Document doc, List<string> list)
        {
           
            // Must run inside an open transaction because it deletes elements. DeleteWithDialog
            // provides one.
            var storage = StorageUtils.GetStorageIfExist(doc, false, StorageMode.NewSpline);

            if(storage != null)
            {
                Field uncalculatedLine = storage.GetField(Resources.FieldName_LineStyleList);
                foreach (var spline in list)
                {
                    // Each entry is resolved by GetElement, so an entry deleted earlier in this
                    // loop as another spline's duplicate returns null and throws.
                    var el = doc.GetElement(spline);
                    var listForDelete = new List<string>();
                    if (el.GetEntity(storage).Schema != null)
                    {
                        // Tree keys are ordered by their stored value. Two splines are duplicates
                        // only when the order and the keys both match.
                        var treeListFromSpline = el.GetEntity(storage)
                                             .Get<IDictionary<string, int>>(uncalculatedLine)
                                             .OrderBy(x => x.Value)
                                             .Select(x => x.Key).ToList();

                        // Rescans all connection lines in the model for every entry in the list.
                        IEnumerable<Element> allSplineWithTheSameTree = from allCuves in new FilteredElementCollector(doc)
                                                   .OfCategory(BuiltInCategory.OST_Lines).Where(x => (LocationCurve)x.Location != null)
                                                   where allCuves.GetEntity(storage).Schema != null
                                                   where allCuves.GetEntity(storage).Get<IDictionary<string, int>>(uncalculatedLine).Count > 0
                                                   select allCuves;

                        foreach (Element switchElement in allSplineWithTheSameTree)
                        {
                            var treeListFromCurrentSpline = switchElement.GetEntity(storage)
                                                                  .Get<IDictionary<string, int>>(uncalculatedLine)
                                                                  .OrderBy(x => x.Value)
                                                                  .Select(x => x.Key).ToList();

                            // The element itself is excluded by UniqueId so it is not counted as
                            // its own duplicate.
                            var equalUnicId = (treeListFromCurrentSpline.SequenceEqual(treeListFromSpline)) && el.UniqueId != switchElement.UniqueId;
                            if (equalUnicId)
                            {
                                // Duplicates already in the list are left for their own pass.
                                var exist = !list.Contains(switchElement.UniqueId);
                                if (exist)
                                {
                                    listForDelete.Add(switchElement.UniqueId);
                                }
                            }
                        }
                        // The chosen spline is deleted together with its duplicates.
                        listForDelete.Add(spline);
                        ConnectionBL.DeleteUnnecessarySplines(doc, listForDelete.Select(x => doc.GetElement(x).Id).ToList());
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Метод выводит окно диалога с запросом на подтверждение удаления.
        /// </summary>
        /// <param name="doc">Файл Revit.</param>
        /// <param name="splines">Список ID сплайнов которые надо удалить.</param>
        /// <param name="message">Сообщение, задающее заголовок и текст диалогового окна.</param>
        /// <returns>Возвращает true, если пользователь подтвердил удаление, иначе false.</returns>
        public static bool DeleteWithDialog(Document doc, List<string> splines, TaskDialogMessages message)
        {
            // The message value serves three roles: the localization key for the title and for
            // both placeholders in the body.
            var td = new TaskDialog(Localizer.Translate(message.ToString()))
            {
                // The body names the spline count together with the translated message. For 3
                // splines the count argument is 3.
                MainContent = string.Format(Resources.DeleteMessage, Localizer.Translate(message.ToString()),
                                    splines.Count, Localizer.Translate(message.ToString())),
                AllowCancellation = true,
                CommonButtons = TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No,
            };
            var dialogResult = td.Show();

            if(dialogResult == TaskDialogResult.Yes)
            {
                // The transaction is opened only after the user agrees, so No or Cancel leaves the
                // document unchanged.
                using (var transaction = new Transaction(doc))
                {
                    transaction.Start(Resources.DeleteSpline);
                    ConnectionBL.DeleteUnnecessarySplinesInAllViews(doc, splines);
                    transaction.Commit();
                }
                // Returns true once the transaction has committed. An exception during deletion
                // propagates before this line.
                return  true;
            }
            return false;
        }        
    }
}
