// Stand-in for the host (Revit API): an element placed with its own transform.
namespace Autodesk.Revit.DB
{
    public class Instance : Element
    {
    }
}
