// Stand-in for the host (Revit API): whether a direct shape's geometry can be referenced.
namespace Autodesk.Revit.DB
{
    public enum DirectShapeReferencingOption
    {
        None = 0,
        NotReferenceable = 1,
        Referenceable = 2
    }
}
