namespace VALRARO.MVVM.Entities
{
    /// <summary>
    /// The fixed bases of the vertical scale; an elevation base row carries the name of one of them,
    /// or a level's id, as its Id.
    /// </summary>
    public enum SelectedElevationBase
    {
        TOP_OF_DESIGNED_WALL,
        BOTTOM_OF_DESIGNED_WALL,
        LEVEL_SPECIFIED
    }
}
