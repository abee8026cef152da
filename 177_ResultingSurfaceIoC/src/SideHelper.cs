namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Turning a side of a split line round.
/// </summary>
internal static class SideHelper
{
    /// <summary>Left for right and right for left; an undefined side stays undefined.</summary>
    public static Side Opposite(Side side) => side switch
    {
        Side.Left => Side.Right,
        Side.Right => Side.Left,
        _ => Side.Undefined
    };
}
