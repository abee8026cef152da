namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
/// <summary>
/// Holds the triangle set builder and geometry tool used during triangulation.
/// </summary>
internal sealed class TriangulationContext
{
	private readonly ITriangleSetBuilder _triangleSetBuilder;
	private readonly GeometryTool _geometryTool;
}
