// Stand-in for the host (Revit API): a stairs element.
namespace Autodesk.Revit.DB.Architecture
{
    public class Stairs : Element
    {
    }
}
