/*
 * Lists display styles, including the markers Various, ByType and ByFamily for values that are not
 * one single style.
 */
namespace FamilyThumbnail.UI.ImageCreation.ViewModel.Enums
{
    public enum DisplayStyleX
    {
        Undefined,
        Wireframe,
        HLR,
        Shading,
        ShadingWithEdges,
        Rendering,
        Realistic,
        FlatColors,
        RealisticWithEdges,
        Textures,
        Various,
        ByType,
        ByFamily
    }
}
