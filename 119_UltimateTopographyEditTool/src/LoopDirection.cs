namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// How a boundary's curves are sampled into points (Boundary.GetTessellatedPoints): the curves' own tessellation, or, for
/// lines, height control points about one unit apart.
/// </summary>
internal enum LoopDirection
{
    CounterClockwise = 0,
    HeightControlPoints = 1,
}
