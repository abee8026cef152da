// Stand-in for the host (Revit API): passes the elements of one category.
namespace Autodesk.Revit.DB
{
    public class ElementCategoryFilter : ElementFilter
    {
        private readonly ElementId _categoryId;

        public ElementCategoryFilter(BuiltInCategory category) : this(new ElementId(category), false) { }

        public ElementCategoryFilter(BuiltInCategory category, bool inverted) : this(new ElementId(category), inverted) { }

        public ElementCategoryFilter(ElementId categoryId) : this(categoryId, false) { }

        public ElementCategoryFilter(ElementId categoryId, bool inverted)
        {
            _categoryId = categoryId;
            Inverted = inverted;
        }

        protected override bool Passes(Element element) => element.Category != null && element.Category.Id == _categoryId;
    }
}
