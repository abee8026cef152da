// Stand-in for the host (Revit API): a surface divided into a grid, on the face of its host.
namespace Autodesk.Revit.DB
{
    public class DividedSurface : Element
    {
        public Element Host { get; set; }
    }
}
