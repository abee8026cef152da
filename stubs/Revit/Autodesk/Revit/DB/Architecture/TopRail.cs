// Stand-in for the host (Revit API): the top rail that runs along a railing, held as an element.
namespace Autodesk.Revit.DB.Architecture
{
    public class TopRail : Element
    {
    }
}
