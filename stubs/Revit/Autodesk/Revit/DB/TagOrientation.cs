// Stand-in for the host (Revit API): the direction a tag (or a family label's dimension) reads along.
namespace Autodesk.Revit.DB
{
    public enum TagOrientation
    {
        Horizontal,
        Vertical
    }
}
