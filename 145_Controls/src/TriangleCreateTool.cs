internal sealed class TriangleCreateTool : ITopographyConverter
{
}
