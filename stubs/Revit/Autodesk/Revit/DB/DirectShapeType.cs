// Stand-in for the host (Revit API): the type of a direct shape.

namespace Autodesk.Revit.DB
{
    public class DirectShapeType : ElementType
    {
    }
}
