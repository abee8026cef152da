// Stand-in for the host (Revit API): the type of a wall.

namespace Autodesk.Revit.DB
{
    public class WallType : HostObjAttributes
    {
        public double Width { get; set; }
    }
}
