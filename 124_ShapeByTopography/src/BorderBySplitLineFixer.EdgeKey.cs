using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace ShapeByTopography
{
    public partial class BorderBySplitLineFixer
    {
        private sealed partial class EdgeKey
        {
            /// <summary>
            /// The edge as a line between its two mesh vertices; null when they are too close for a line.
            /// </summary>
            public Line ix(IList<XYZ> vertices)
            {
                XYZ start = vertices[firstIndex];
                XYZ end = vertices[secondIndex];
                return start.DistanceTo(end) < 1e-6 ? null : Line.CreateBound(start, end);
            }
        }
    }
}
