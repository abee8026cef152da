// Stand-in for the host (Revit API): the type of a railing.

namespace Autodesk.Revit.DB.Architecture
{
    public class RailingType : ElementType
    {
    }
}
