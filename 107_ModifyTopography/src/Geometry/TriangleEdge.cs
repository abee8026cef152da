using Autodesk.Revit.DB;

namespace ModifyTopography.Geometry
{
    /// <summary>
    /// An edge of a mesh triangle: its end points and their vertex indices (descriptors). Two edges
    /// are equal when they join the same two vertices, in either direction, so an edge shared by
    /// two triangles groups with its twin.
    /// </summary>
    public class TriangleEdge
    {
        public XYZ PointA, PointB;
        public uint DescriptorA, DescriptorB;

        public TriangleEdge(XYZ pointA, XYZ pointB, uint descriptorA, uint descriptorB)
        {
            PointA = pointA;
            PointB = pointB;
            DescriptorA = descriptorA;
            DescriptorB = descriptorB;
        }

        public override bool Equals(object obj) =>
            obj is TriangleEdge edge &&
            ((DescriptorA == edge.DescriptorA && DescriptorB == edge.DescriptorB) ||
             (DescriptorA == edge.DescriptorB && DescriptorB == edge.DescriptorA));

        public override int GetHashCode() => (int)(DescriptorA * DescriptorB);
    }
}
