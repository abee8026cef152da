using PlantingFamilyManager.Entities.EnvParameters;

namespace PlantingFamilyManager.Entities.EnvFamilyElements
{
    /// <summary>
    /// Base of the stored family elements (extrusion, blend, direct shape, filled region ...)
    /// that a planting geometry keeps and rebuilds in a new family.
    /// </summary>
    public abstract class EnvGeometryObject
    {
        /// <summary>The material the form was painted with in the source family (null: none).</summary>
        public EnvMaterial EnvMaterial { get; set; }

        /// <summary>The family's material parameter the form's material was associated with (null: none).</summary>
        public EnvFamilyAssociatedMaterialParameter EnvGlobalAssotiatedParameter { get; set; }
    }
}
