// Stand-in for the host (Revit API): a topography surface (the older terrain element).
namespace Autodesk.Revit.DB.Architecture
{
    public class TopographySurface : Element
    {
    }
}
