// Stand-in for the host (Revit API): one segment of a line pattern, of a kind and a length.
namespace Autodesk.Revit.DB
{
    public class LinePatternSegment
    {
        public LinePatternSegment(LinePatternSegmentType type, double length)
        {
            Type = type;
            Length = length;
        }

        public double Length { get; }

        public LinePatternSegmentType Type { get; }
    }
}
