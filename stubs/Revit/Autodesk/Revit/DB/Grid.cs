// Stand-in for the host (Revit API): a grid line, named by its label.
namespace Autodesk.Revit.DB
{
    public class Grid : Element
    {
    }
}
