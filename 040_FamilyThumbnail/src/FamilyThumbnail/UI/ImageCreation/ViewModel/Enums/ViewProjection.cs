namespace FamilyThumbnail.UI.ImageCreation.ViewModel.Enums
{
    /// <summary>
    /// This enum merges together two usage parameters:
    /// The Viewcategory and Viewtype.
    /// Stacking ViewCategory inside the ViewType as an enum.
    /// </summary>
    public enum ViewProjection
    {
        Top,
        Front,
        Back,
        Right,
        Left,
        View3D,
        Section,
        Section3D,
        /// <summary>
        /// Negative values mark aggregate states so they stay apart from real projections numbered
        /// from zero.
        /// </summary>
        Various = -1,
        ByType = -2,
        ByFamily = -3
    }
}
