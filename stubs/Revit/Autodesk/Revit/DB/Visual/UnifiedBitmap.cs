// Stand-in for the host (Revit API): the property names of a bitmap texture asset.
namespace Autodesk.Revit.DB.Visual
{
    public static class UnifiedBitmap
    {
        public static string UnifiedbitmapBitmap => "unifiedbitmap_Bitmap";
    }
}
