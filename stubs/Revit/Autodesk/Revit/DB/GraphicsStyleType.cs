// Stand-in for the host (Revit API): the kinds of graphics style of a category.
namespace Autodesk.Revit.DB
{
    public enum GraphicsStyleType
    {
        Projection = 1,
        Cut = 2
    }
}
