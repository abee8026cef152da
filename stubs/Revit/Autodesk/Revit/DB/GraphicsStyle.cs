// Stand-in for the host (Revit API): a line or fill style.
namespace Autodesk.Revit.DB
{
    public class GraphicsStyle : Element
    {
    }
}
