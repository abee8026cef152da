/*
 * Builds an EnvTransform from a Revit Transform by copying its bases and origin onto a fresh
 * identity. The setters normalize each basis, so any scale in the Revit transform is dropped.
 */
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC.Utils
{
    public static class TransformExtension
    {
        public static EnvTransform ToEnvTransform(this Autodesk.Revit.DB.Transform transform)
        {
            var envTransform = EnvTransform.Identity;
            envTransform.BasisX = transform.BasisX.ToEnvPoint();
            envTransform.BasisY = transform.BasisY.ToEnvPoint();
            envTransform.BasisZ = transform.BasisZ.ToEnvPoint();
            envTransform.Origin = transform.Origin.ToEnvPoint();
            return envTransform;
        }
    };
}
