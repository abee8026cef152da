/*
 * Turns a Revit XYZ into an EnvPoint by copying its three coordinates.
 */
namespace ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

public static class XYZExt
{
    public static EnvPoint ToEnvPoint(this Autodesk.Revit.DB.XYZ xyz)
    {
        return new EnvPoint(xyz);
    }
}
