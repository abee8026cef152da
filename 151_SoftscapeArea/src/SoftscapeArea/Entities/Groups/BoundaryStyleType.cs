namespace SoftscapeArea.Entities.Groups
{
    /// <summary>
    /// Shape of a softscape area's boundary (BoundaryBuilder, CurveLoopOffsetter); stored by name in JSON.
    /// </summary>
    public enum BoundaryStyleType
    {
        None,
        Cloud,
        ReverseCloud,
        Bubble,
        Wave,
        Zigzag,
        Opening
    }
}
