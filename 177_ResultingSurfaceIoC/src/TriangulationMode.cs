namespace ResultingSurfaceIoC;

/// <summary>
/// How a triangle is triangulated again with its intersection lines: accurately, as a group of triangles, or merging.
/// </summary>
internal enum TriangulationMode
{
    Accurate,
    GroupOfTriangles,
    Merging
}
