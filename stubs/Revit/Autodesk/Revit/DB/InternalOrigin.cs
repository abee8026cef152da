// Stand-in for the host (Revit API): the internal origin of the model.
namespace Autodesk.Revit.DB
{
    public class InternalOrigin : Element
    {
    }
}
