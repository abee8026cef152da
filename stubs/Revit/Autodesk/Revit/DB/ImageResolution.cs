// Stand-in for the host (Revit API): the resolution of an exported picture.
namespace Autodesk.Revit.DB
{
    public enum ImageResolution
    {
        DPI_72,
        DPI_150,
        DPI_300,
        DPI_600
    }
}
