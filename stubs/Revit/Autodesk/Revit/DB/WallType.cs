// Stand-in for the host (Revit API): a wall type with its width.
namespace Autodesk.Revit.DB
{
    public class WallType : ElementType
    {
        public double Width { get; set; }
    }
}
