using Autodesk.Revit.DB;

namespace PlantingFamilyManager.Entities.EnvGeometry
{
    /// <summary>
    /// One stored piece of a direct shape's geometry; a direct shape appends what each piece gives
    /// back as host geometry.
    /// </summary>
    public abstract class EnvGeometryPrimitive
    {
        public abstract GeometryObject GetRevitGeometryObject();
    }
}
