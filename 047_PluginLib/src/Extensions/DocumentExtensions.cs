/*
 * Wraps Revit's FilteredElementCollector in document extensions. Overloads build collectors from a
 * view, categories, classes, geometric filters or explicit id sets, and a params variant mixes
 * these into one AND or OR filter. The generic overloads reuse that variant and then narrow by
 * class, widening CurveElement and SpatialElement subclasses to their base class. Other helpers
 * list model elements, resolve category names, test ids and open transactions through
 * TransactionResolver.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using PluginLib.Transact;
using PluginLib.Utils;

namespace PluginLib.Extensions
{
    public static class DocumentExtensions
    {
        public static List<Element> GetAllElements(this Document doc, List<BuiltInCategory> excludeList = null)
        {
            var filterList = new List<ElementFilter>();

            // A null list falls back to excluding cameras and one further category given as a raw
            // value. An empty list disables exclusion, because no filter is applied then.
            if (excludeList == null)
            {
                excludeList = new List<BuiltInCategory>()
                {
                    BuiltInCategory.OST_Cameras,
                    (BuiltInCategory)(-2000501),
                };
            }

            foreach (BuiltInCategory builtInCategory in excludeList)
            {
                // Each inverted category filter rejects one category, and AND-ing them keeps only
                // elements outside all of them.
                filterList.Add(new ElementCategoryFilter(builtInCategory, true));
            }

            var collector = doc.GetCollector()
                .WhereElementIsNotElementType();
            if (filterList.Count > 0)
                collector = collector.WherePasses(new LogicalAndFilter(filterList));
            var elements = collector.ToList();

            return elements;
        }

        public static string GetCategoryName(this Document doc, BuiltInCategory btCat)
        {
            var category = Category.GetCategory(doc, btCat);
            var result = string.Empty;

            // Categories the document can't resolve fall back to the enum name without its prefix,
            // e.g. OST_Walls gives Walls.
            if (category == null) result = btCat.ToString().Replace("OST_", string.Empty);
            else result = category.Name;

            return result;
        }

        public static TransactionResolver StartTransaction(this Document doc, String name, 
            TrAction action = TrAction.Commit) =>
            TransactionResolver.StartTransaction(doc, name, action);

        public static List<Element> GetAllExistingElements(this Document doc)
        {
            var categoryFilter = new ElementCategoryFilter(BuiltInCategory.OST_ProjectBasePoint, true);
            // Keeps non-type elements other than the project base point that have a model bounding
            // box; the bounding-box test runs in memory after the collector.
            var elements = new FilteredElementCollector(doc)
                .WhereElementIsNotElementType()
                .WherePasses(categoryFilter)
                .Where(x => x.get_BoundingBox(null) != null).ToList();
            return elements;
        }

        public static FilteredElementCollector GetCollector(this Document doc) =>
            new FilteredElementCollector(doc);

        public static FilteredElementCollector GetCollector(this Document doc, View view,
            ICollection<ElementId> elems = null)
        {
            // Without an id set, returns the plain view collector.
            if (elems == null)
                return new FilteredElementCollector(doc, view.Id);

            // Otherwise intersects the view's non-type elements with the given ids. An empty
            // intersection returns null instead of a collector, so callers must check for it.
            var res = new FilteredElementCollector(doc, view.Id)
                .WhereElementIsNotElementType()
                .ToElementIds()
                .Where(elems.Contains)
                .ToList();

            if (res.Count == 0)
                return null;

            return new FilteredElementCollector(doc, res)
                .WhereElementIsNotElementType();
        }

        public static FilteredElementCollector GetCollector(this Document doc, bool or, params object[] filterParameters)
        {
            var filters = new List<ElementFilter>();
            var output = new List<ElementId>();

            // Categories, classes, solids, outlines and bounding boxes become filters. Element or
            // id sequences instead seed the collector's id set, and any other argument is ignored.
            foreach (var filterParameter in filterParameters)
            {
                if (filterParameter is BuiltInCategory ct)
                    filters.Add(new ElementCategoryFilter(ct));
                else if (filterParameter is Type t)
                    filters.Add(new ElementClassFilter(t));
                else if (filterParameter is Solid sol)
                    filters.Add(new ElementIntersectsSolidFilter(sol));
                else if (filterParameter is Outline ol)
                    filters.Add(new BoundingBoxIntersectsFilter(ol));
                else if (filterParameter is BoundingBoxXYZ b)
                    filters.Add(new BoundingBoxIntersectsFilter(new Outline(b.Min, b.Max)));
                else if (filterParameter is IEnumerable<Element> elements)
                    output.AddRange(elements.Select(e => e.Id));
                else if (filterParameter is IEnumerable<ElementId> ids)
                    output.AddRange(ids);
            }

            // Without seeded ids the whole document is searched, so an empty id list widens the
            // result rather than narrowing it.
            var collector = output is { Count: > 0 }
                ? new FilteredElementCollector(doc, output)
                : new FilteredElementCollector(doc);

            if (filters.Count == 0)
                return collector;

            // The flag chooses OR over AND for all filters at once, e.g. (true, OST_Walls,
            // OST_Floors) gives walls or floors, while false would require both.
            var filter = !or
                ? new LogicalAndFilter(filters)
                : (ElementFilter)new LogicalOrFilter(filters);

            return collector.WherePasses(filter);
        }

        public static FilteredElementCollector GetCollector(this Document doc, BuiltInCategory category) =>
            new FilteredElementCollector(doc)
                .OfCategory(category);

        public static FilteredElementCollector GetCollector(this Document doc, ElementFilter filter) =>
            new FilteredElementCollector(doc)
                .WherePasses(filter);

        public static FilteredElementCollector GetCollector(this Document doc, Type type)
        {
            // Widening to the base class means the result also holds sibling subclasses, e.g. any
            // curve element when a subclass of CurveElement is requested.
            if (type.IsSubclassOf(typeof(CurveElement)))
                type = typeof(CurveElement);
            if (type.IsSubclassOf(typeof(SpatialElement)))
                type = typeof(SpatialElement);

            return new FilteredElementCollector(doc)
                .OfClass(type);
        }

        public static List<T> GetCollector<T>(this Document doc)
        {
            var type = typeof(T);
            if (type.IsSubclassOf(typeof(CurveElement)))
                type = typeof(CurveElement);
            if (type.IsSubclassOf(typeof(SpatialElement)))
                type = typeof(SpatialElement);

            return new FilteredElementCollector(doc)
                .OfClass(type)
                .CastToList<T>();
        }

        public static List<T> GetCollector<T>(this Document doc, bool or, params object[] filters)
        {
            // When T derives from Element, the list of all T elements seeds the id set ahead of
            // the caller's filters. The class restriction is applied afterwards through OfClass,
            // so it holds whatever the OR flag is.
            var startFilter = GetCollector<T>(doc);
            var list = new List<object>{ startFilter };
            list.AddRange(filters);
            var collector = GetCollector(doc, or, list.ToArray());
            var type = typeof(T);
            if (type.IsSubclassOf(typeof(CurveElement)))
                type = typeof(CurveElement);
            if (type.IsSubclassOf(typeof(SpatialElement)))
                type = typeof(SpatialElement);
            return collector.OfClass(type)
                .CastToList<T>();
        }

        public static bool ContainsElement(this Document doc, ElementId id)
        {
            // A null element and any exception from the lookup are both reported as false.
            try
            {
                var element = doc.GetElement(id);
                if (element != null)
                    return true;
            }
            catch (Exception)
            {
                return false;
            }

            return false;
        }

        public static FilteredElementCollector GetCollector(this Document doc, IEnumerable<Element> elems) =>
            new FilteredElementCollector(doc, elems.Select(e => e.Id).ToList());

        public static FilteredElementCollector GetCollector(this Document doc, IEnumerable<ElementId> elems) =>
            new FilteredElementCollector(doc, elems.ToList());

        public static FilteredElementCollector GetCollector(this Document doc, View view) =>
            new FilteredElementCollector(doc, view.Id);

        public static Element GetElement(this ElementId id, Document doc = null)
        {
            // Without a document argument, falls back to Glob.Doc.
            if (doc == null)
                doc = Glob.Doc;
            var element = doc.GetElement(id);
            return element;
        }
    }
}
