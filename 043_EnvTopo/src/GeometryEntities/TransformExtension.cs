/*
 * Converts a Revit Transform into an EnvTransform by copying its three basis vectors and its
 * origin, as EnvPoints, onto an identity transform.
 */
namespace EnvTopo.GeometryEntities;

using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Utils;

public static class TransformExtension
{
    public static EnvTransform ToEnvTransform(this Transform transform)
    {
        var envTransform = EnvTransform.Identity;
        envTransform.BasisX = transform.BasisX.ToEnvPoint();
        envTransform.BasisY = transform.BasisY.ToEnvPoint();
        envTransform.BasisZ = transform.BasisZ.ToEnvPoint();
        envTransform.Origin = transform.Origin.ToEnvPoint();
        return envTransform;
    }
}
