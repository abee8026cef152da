using Autodesk.Revit.DB;

namespace PlantingFamilyManager.Entities.EnvGeometry
{
    /// <summary>
    /// A direct shape's piece that is a curve, cloned from the form it was read from; handed back to the direct shape as it is.
    /// </summary>
    public class EnvCurve : EnvGeometryPrimitive
    {
        public Curve Curve { get; set; }

        public override GeometryObject GetRevitGeometryObject()
        {
            return Curve;
        }
    }
}
