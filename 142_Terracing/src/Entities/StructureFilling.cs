namespace Terracing.Entities
{
    /// <summary>
    /// What an element's structure holds to be sliced: nothing yet, the top-face meshes, a solid
    /// built from tessellated faces, or the meshes that building gave instead.
    /// </summary>
    enum StructureFilling
    {
        NULL,
        MeshesByTopFaces,
        SolidByTessellatedFaces,
        MeshByTessellatedFaces,
    }
}
