// Stand-in for the host (Revit API): the type of a wall.

namespace Autodesk.Revit.DB
{
    public class WallType : HostObjAttributes
    {
        public WallKind Kind { get; set; } = WallKind.Basic;

        public double Width { get; set; }
    }
}
