/*
 * Represents a mesh triangle edge by its two end points, two descriptors and the triangle it came
 * from. Equality and hashing use only the descriptors and ignore their order, so an edge and its
 * reverse compare equal. clTriangle just holds a list of lines.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace FilledRegionMy.Entities
{
    public class TriangleEdge
    {
        public uint DescriptorA,
                     DescriptorB;
        public XYZ PointA,
                     PointB;
        public MeshTriangleCustom MeshTriangle;
        public TriangleEdge(XYZ PointA, XYZ PointB, uint DescriptorA, uint DescriptorB, MeshTriangleCustom MeshTriangle)
        {
            this.PointA = PointA;
            this.PointB = PointB;
            this.DescriptorA = DescriptorA;
            this.DescriptorB = DescriptorB;
            this.MeshTriangle = MeshTriangle;
        }

        public override int GetHashCode()
        {
            // The product is symmetric, matching Equals: descriptors 3 and 5 hash to 15 in either
            // order. In an unchecked context a uint overflow wraps before the int cast.
            var hash = (int) (DescriptorA * DescriptorB);
            return hash;
        }

        public bool Equals(TriangleEdge boundaryEdge)
        {
            var equals = (DescriptorA.Equals(boundaryEdge.DescriptorA) && DescriptorB.Equals(boundaryEdge.DescriptorB)) || 
                (DescriptorA.Equals(boundaryEdge.DescriptorB) && DescriptorB.Equals(boundaryEdge.DescriptorA));   
            return equals;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            // This is a reference comparison, since TriangleEdge has no == overload.
            if (this == obj)
                return true;
        
            return obj.GetType().Equals(GetType()) && Equals((TriangleEdge) obj);
        }
    }

    public class clTriangle
    {
        public List<Line> listCurve = new List<Line>();
    }


}
