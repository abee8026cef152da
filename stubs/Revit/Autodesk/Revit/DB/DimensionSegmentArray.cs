// Stand-in for the host (Revit API): the segments of a dimension with more than two references.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class DimensionSegmentArray : List<DimensionSegment>
    {
        public int Size => Count;
    }
}
