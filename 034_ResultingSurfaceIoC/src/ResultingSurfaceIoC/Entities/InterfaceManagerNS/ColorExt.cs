/*
 * Converts a System.Drawing color to a Revit color, copying only red, green and blue.
 */
namespace ResultingSurfaceIoC.Entities.InterfaceManagerNS
{
    public static class ColorExt
    {
        public static Autodesk.Revit.DB.Color ToRevitColor(this System.Drawing.Color color)
            => new(color.R, color.G, color.B);
    }
}
