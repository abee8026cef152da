// Stand-in for the host (Revit API): one segment of a line pattern, its kind and its length.
namespace Autodesk.Revit.DB
{
    public class LinePatternSegment
    {
        public LinePatternSegment(LinePatternSegmentType type, double length)
        {
            Type = type;
            Length = length;
        }

        public double Length { get; set; }

        public LinePatternSegmentType Type { get; set; }
    }
}
