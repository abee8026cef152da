// Stand-in for the host (Revit API): the categories of a document.
namespace Autodesk.Revit.DB
{
    public class Categories
    {
        public Category get_Item(BuiltInCategory category) => new Category(category);
    }
}
