/*
 * Clears view-owned elements from a section view and lists the ids of elements in given categories
 * within a view. CleanView first unpins the matching elements in one transaction and then deletes
 * them in a second one, swallowing per-element failures so that one element cannot stop the rest.
 * The two getters only read the document and return ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

namespace FenriTro.Refactoring.SmallFunction
{
    public static class CommonUtils { 
        public static void CleanView(Document doc, ViewSection elevationView)
        {
            // Keeps elements owned by this view, minus four families matched by their family-name
            // text and the OST_CurveArray category. An element without a family-name parameter
            // yields null, which passes every name filter.
            var elements =
            new FilteredElementCollector(doc, elevationView.Id)
            .WhereElementIsNotElementType()
            .Where(e => e.OwnerViewId == elevationView.Id)
            .Where(e => e.get_Parameter(BuiltInParameter.ELEM_FAMILY_NAME_PARAM)?.AsValueString() != "Список проектных документов")
            .Where(e => e.get_Parameter(BuiltInParameter.ELEM_FAMILY_NAME_PARAM)?.AsValueString() != "Номер изменения")
            .Where(e => e.get_Parameter(BuiltInParameter.ELEM_FAMILY_NAME_PARAM)?.AsValueString() != "Table")
            .Where(e => e.get_Parameter(BuiltInParameter.ELEM_FAMILY_NAME_PARAM)?.AsValueString() != "Линия-выноска_ОбщУзл")
            .Where(e => e.Category.Id.IntegerValue != (int)BuiltInCategory.OST_CurveArray)
            .ToList();

            using (Transaction t = new Transaction(doc))
            {
                t.Start("pin down elem");
                // Failures while unpinning are ignored and the transaction still commits, so some
                // elements may stay pinned.
                foreach (Element elem in elements)
                {
                    try
                    {
                        if (elem.Pinned)
                        {
                            elem.Pinned = false;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                t.Commit();
            }

            {
                // The id list is taken before any deletion, from the same filtered set that was
                // unpinned.
                var curCategTypeList = elements.Select(e => e.Id).ToList();

                if (curCategTypeList.NotNullOrEmpty())
                {
                    using (Transaction t = new Transaction(doc))
                    {
                        t.Start("Clean annotation elem");
                        foreach (var elem in curCategTypeList)
                        {
                            try
                            {
                                // An element whose deletion throws is skipped, and the remaining
                                // ones are still deleted in the same transaction.
                                doc.Delete(elem);
                            }
                            catch (Exception)
                            {
                            }
                        }

                        t.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Collects ids of elements in the view's collector that belong to the fabric
        /// reinforcement, filled region or curve-array sketch categories.
        /// </summary>
        public static List<ElementId> GetAllFilledRegionsFromView(Document doc, ViewSection elevationView)
        {
            var fillregionElems =
            new FilteredElementCollector(doc, elevationView.Id)
            .WhereElementIsNotElementType()
            .Where(e => 
            e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_FabricReinforcement ||
            e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_FilledRegion ||
            e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_CurveArraySketch)
            .Select(e => e.Id)
            .ToList();

            return fillregionElems.ToList();
        }

        /// <summary>
        /// curveType picks the category by its exact enum name, "OST_Lines" or
        /// "OST_IOSAreaSchemeLines"; any other string returns an empty list.
        /// </summary>
        public static List<ElementId> GetAllCurvesFromView(Document doc, ViewSection elevationView, string curveType)
        {
            var fillregionElems =
            new FilteredElementCollector(doc, elevationView.Id)
            .WhereElementIsNotElementType()
            .Where(e =>
            (e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Lines &&
            curveType == "OST_Lines")
            ||
            (e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_IOSAreaSchemeLines &&
            curveType == "OST_IOSAreaSchemeLines")
            )
            .Select(e => e.Id)
            .ToList();

            return fillregionElems.ToList();
        }
    }
}
