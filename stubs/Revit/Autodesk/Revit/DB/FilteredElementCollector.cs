// Stand-in for the host (Revit API): collects the elements that a document holds, through the filters applied.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class FilteredElementCollector : IEnumerable<Element>, IDisposable
    {
        private IEnumerable<Element> _elements;

        public FilteredElementCollector(Document document)
        {
            _elements = document.Elements.ToList();
        }

        public FilteredElementCollector(Document document, ElementId viewId) : this(document)
        {
            _elements = _elements.Where(e => !(e is View) && !(e is ElementType) && (e.OwnerViewId == ElementId.InvalidElementId || e.OwnerViewId == viewId));
        }

        public FilteredElementCollector(Document document, ICollection<ElementId> elementIds)
        {
            _elements = elementIds.Select(document.GetElement).Where(e => e != null).ToList();
        }

        public void Dispose() { }

        public FilteredElementCollector Excluding(ICollection<ElementId> idsToExclude) => Where(e => !idsToExclude.Contains(e.Id));

        public Element FirstElement() => _elements.FirstOrDefault();

        public ElementId FirstElementId() => FirstElement()?.Id ?? ElementId.InvalidElementId;

        public int GetElementCount() => _elements.Count();

        public IEnumerator<Element> GetEnumerator() => _elements.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public FilteredElementCollector OfCategory(BuiltInCategory category) => WherePasses(new ElementCategoryFilter(category));

        public FilteredElementCollector OfCategoryId(ElementId categoryId) => WherePasses(new ElementCategoryFilter(categoryId));

        public FilteredElementCollector OfClass(Type type) => WherePasses(new ElementClassFilter(type));

        public IList<Element> ToElements() => _elements.ToList();

        public ICollection<ElementId> ToElementIds() => _elements.Select(e => e.Id).ToList();

        private FilteredElementCollector Where(Func<Element, bool> predicate)
        {
            _elements = _elements.Where(predicate).ToList();
            return this;
        }

        public FilteredElementCollector WhereElementIsElementType() => Where(e => e is ElementType);

        public FilteredElementCollector WhereElementIsNotElementType() => Where(e => !(e is ElementType));

        public FilteredElementCollector WhereElementIsViewIndependent() => Where(e => !e.ViewSpecific);

        public FilteredElementCollector WherePasses(ElementFilter filter) => Where(filter.PassesFilter);
    }
}
