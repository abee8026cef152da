namespace PasteCurb.Common.Enumerations
{
    /// <summary>
    /// How a pick selects curb curves: one edge part, the stretch between two points, or a whole loop.
    /// Stored as its number in the view settings.
    /// </summary>
    public enum Option
    {
        Edge,
        TwoPoints,
        Loop
    }
}
