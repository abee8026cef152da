// Stand-in for the host (Revit API): the categories of a document; new subcategories get their graphics styles as elements.
namespace Autodesk.Revit.DB
{
    public class Categories
    {
        private readonly Document _document;

        internal Categories(Document document)
        {
            _document = document;
        }

        public Category get_Item(BuiltInCategory category) => new Category(category);

        public Category NewSubcategory(Category parentCategory, string name)
        {
            var projection = _document.AddElement(new GraphicsStyle { GraphicsStyleType = GraphicsStyleType.Projection, Name = name });
            var cut = _document.AddElement(new GraphicsStyle { GraphicsStyleType = GraphicsStyleType.Cut, Name = name });
            var subcategory = new Category(parentCategory, name, projection, cut);
            projection.GraphicsStyleCategory = subcategory;
            cut.GraphicsStyleCategory = subcategory;
            return subcategory;
        }
    }
}
