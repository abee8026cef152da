// Stand-in for the host (Revit API): a stairs element, held as an element.
namespace Autodesk.Revit.DB.Architecture
{
    public class Stairs : Element
    {
    }
}
