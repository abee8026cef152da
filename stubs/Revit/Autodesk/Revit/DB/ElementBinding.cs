// Stand-in for the host (Revit API): a binding of a parameter definition to categories.
namespace Autodesk.Revit.DB
{
    public abstract class ElementBinding : Binding
    {
        protected ElementBinding(CategorySet categories)
        {
            Categories = categories;
        }
        public CategorySet Categories { get; set; }
    }
}
