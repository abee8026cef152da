// Stand-in for the host (Revit API): an element whose shape is given directly as geometry.
namespace Autodesk.Revit.DB
{
    public class DirectShape : Element
    {
    }
}
