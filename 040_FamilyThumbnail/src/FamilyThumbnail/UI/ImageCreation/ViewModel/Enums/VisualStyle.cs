/*
 * Lists five visual styles, from wireframe through realistic.
 */
namespace FamilyThumbnail.UI.ImageCreation.ViewModel.Enums
{
    public enum VisualStyle
    {
        WireFrame,
        HiddenLine,
        Shaded,
        ConsistentColors,
        Realistic,
    }
}
