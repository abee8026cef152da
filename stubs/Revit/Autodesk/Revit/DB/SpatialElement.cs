// Stand-in for the host (Revit API): an element that bounds a space (a room, an area); it holds
// its boundary loops (none while it is not placed).
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class SpatialElement : Element
    {
        public IList<IList<BoundarySegment>> Boundary { get; } = new List<IList<BoundarySegment>>();

        public IList<IList<BoundarySegment>> GetBoundarySegments(SpatialElementBoundaryOptions options) => Boundary;
    }
}
