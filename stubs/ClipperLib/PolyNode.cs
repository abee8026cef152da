// Stand-in for ClipperLib (the old Clipper library, not served): one contour of a clipping result tree, with the contours nested in it.
using System.Collections.Generic;

namespace ClipperLib
{
    public class PolyNode
    {
        public List<PolyNode> Childs { get; } = new List<PolyNode>();

        public List<IntPoint> Contour { get; } = new List<IntPoint>();

        public bool IsHole { get; }
    }
}
