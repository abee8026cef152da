using Autodesk.Revit.DB;

namespace PlantingFamilyManager.Entities.EnvGeometry
{
    /// <summary>
    /// A direct shape's piece that is a solid, cloned from the form it was read from; handed back to the direct shape as it is.
    /// </summary>
    public class EnvSolid : EnvGeometryPrimitive
    {
        public Solid Solid { get; set; }

        public override GeometryObject GetRevitGeometryObject()
        {
            return Solid;
        }
    }
}
