using Autodesk.Revit.DB;

namespace PlantingFamilyManager.Entities.EnvGeometry
{
    /// <summary>
    /// A direct shape's piece that is a mesh, as the form gave it; handed back to the direct shape as it is.
    /// </summary>
    public class EnvMesh : EnvGeometryPrimitive
    {
        public Mesh Mesh { get; set; }

        public override GeometryObject GetRevitGeometryObject()
        {
            return Mesh;
        }
    }
}
