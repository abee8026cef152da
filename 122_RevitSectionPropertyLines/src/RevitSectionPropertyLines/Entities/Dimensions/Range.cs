/*
 * An immutable one-dimensional interval whose overlap test uses strict inequalities, so shared
 * endpoints alone don't count.
 */
namespace RevitSectionPropertyLines.Entities.Dimensions
{
  public class Range
  {
    private readonly double _start;
    private readonly double _end;

    public Range(double start, double end)
    {
      _start = start;
      _end = end;
    }

    public double Start => _start;

    public double End => _end;

    public bool Intersects(Range other)
    {
      // Checks each end of either range against the inside of the other, so [0,5] and [3,8]
      // intersect, while [0,5] and [5,8] do not.
      return PointInsideRange(other.Start, Start, End)
             || PointInsideRange(other.End, Start, End)
             || PointInsideRange(Start, other.Start, other.End)
             || PointInsideRange(End, other.Start, other.End);
    }

    private static bool PointInsideRange(
      double point,
      double start,
      double end)
    {
      return start < point && point < end;
    }
  }
}
