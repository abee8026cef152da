namespace FamilyThumbnail.UI.ImageCreation.ViewModel.Enums
{
    /// <summary>
    /// Assumes the nature of a view to only be
    /// oriented in one of seven ways.
    /// </summary>
    public enum ViewDirection
    {
        /// <summary>
        /// Section is its own direction beside the six named orientations.
        /// </summary>
        Top,
        Front,
        Back,
        Right,
        Left,
        View3D,
        Section,
        /// <summary>
        /// The 3D view, which looks at the model from the front left.
        /// </summary>
        FrontLeft = View3D
    }
}
