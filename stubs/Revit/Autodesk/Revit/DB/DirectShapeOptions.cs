// Stand-in for the host (Revit API): the options of a direct shape.
namespace Autodesk.Revit.DB
{
    public class DirectShapeOptions
    {
        public DirectShapeReferencingOption ReferencingOption { get; set; } = DirectShapeReferencingOption.NotReferenceable;
    }
}
