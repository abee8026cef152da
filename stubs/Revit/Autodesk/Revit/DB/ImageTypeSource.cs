// Stand-in for the host (Revit API): where an image type takes its image from.
namespace Autodesk.Revit.DB
{
    public enum ImageTypeSource
    {
        Import = 0,
        Link = 1
    }
}
