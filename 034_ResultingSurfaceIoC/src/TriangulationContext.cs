/// <summary>
/// Holds the triangle set builder and geometry tool used during triangulation.
/// </summary>
internal sealed class TriangulationContext
{
	private readonly ITriangleSetBuilder _triangleSetBuilder;
	private readonly GeometryTool _geometryTool;
}
