// Stand-in for the host (Revit API): a building pad cut into a toposurface.
namespace Autodesk.Revit.DB.Architecture
{
    public class BuildingPad : Element
    {
    }
}
