namespace PlantingFamilyManager.Entities.EnvFamilyElements
{
    /// <summary>
    /// Base of the stored family elements (extrusion, blend, direct shape, filled region ...)
    /// that a planting geometry keeps and rebuilds in a new family.
    /// </summary>
    public abstract class EnvGeometryObject
    {
    }
}
