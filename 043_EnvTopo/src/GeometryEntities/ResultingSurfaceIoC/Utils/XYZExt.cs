/*
 * Adds ToEnvPoint to Revit XYZ, copying its three coordinates into an EnvPoint.
 */
using Autodesk.Revit.DB;

namespace EnvTopo.GeometryEntities.ResultingSurfaceIoC.Utils
{
    public static class XYZExt
    {
        public static EnvPoint ToEnvPoint(this XYZ xyz)
        {
            return new EnvPoint(xyz);
        }
    }
}
