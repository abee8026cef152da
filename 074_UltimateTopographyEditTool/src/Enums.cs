namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Distinguishes points inside a surface from those on its boundary.
/// </summary>
internal enum PointSetKind
{
    InternalPoints = 0,
    BorderPoints = 1,
}

internal enum Direction
{
    Left = 0,
    Right = 1,
    Up = 2,
    Down = 3,
}

internal enum Extremum
{
    Min = 0,
    Max = 1,
}

/// <summary>
/// Which end or ends of a curve an operation applies to.
/// </summary>
internal enum EndSelection
{
    FirstEnd = 0,
    SecondEnd = 1,
    BothEnds = 2,
}

/// <summary>
/// How a new selection combines with what is already highlighted.
/// </summary>
internal enum HighlightMode
{
    Unhighlight = 0,
    HighlightNew = 1,
    Invert = 2,
    AddToHighlighted = 3,
}

internal enum RecreateMode
{
    CreateNew = 0,
    Recreate = 1,
    /// <summary>
    /// Split variant of recreation.
    /// </summary>
    RecreateWithSplit = 2,
}
