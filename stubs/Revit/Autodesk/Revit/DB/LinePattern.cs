// Stand-in for the host (Revit API): a line pattern, its name and its dash and space segments.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class LinePattern
    {
        private List<LinePatternSegment> _segments = new List<LinePatternSegment>();

        public LinePattern(string name)
        {
            Name = name;
        }

        public IList<LinePatternSegment> GetSegments() => _segments.ToList();

        public string Name { get; set; }

        public void SetSegments(IList<LinePatternSegment> segments) => _segments = segments.ToList();
    }
}
