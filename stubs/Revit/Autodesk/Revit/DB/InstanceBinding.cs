// Stand-in for the host (Revit API): a binding of a parameter definition to the instances of categories.
namespace Autodesk.Revit.DB
{
    public class InstanceBinding : ElementBinding
    {
        public InstanceBinding(CategorySet categories) : base(categories) { }
    }
}
