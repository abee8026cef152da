namespace RevitLegendGenerator.Entities.Options
{
    /// <summary>
    /// The side of a thumbnail on which its material tag stands.
    /// </summary>
    public enum TagPosition
    {
        Left,
        Right,
        Top,
        Bottom
    }
}
