using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

internal interface ITriangleComparer
{
  bool IsSameTriangle(ITriangle first, ITriangle second);
}
