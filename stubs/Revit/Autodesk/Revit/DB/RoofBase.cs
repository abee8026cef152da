// Stand-in for the host (Revit API): a roof, held as an element.
namespace Autodesk.Revit.DB
{
    public class RoofBase : HostObject
    {
    }
}
