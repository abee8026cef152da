// Stand-in for the host (Revit API): the file format of an exported picture.
namespace Autodesk.Revit.DB
{
    public enum ImageFileType
    {
        BMP,
        JPEGLossless,
        JPEGMedium,
        JPEGSmallest,
        PNG,
        TARGA,
        TIFF
    }
}
