/*
 * Describes one mesh triangle edge by its two end points and two descriptors, together with the
 * triangle it came from. Equality ignores direction: two edges match when their descriptor pairs
 * match in either order.
 */
using Autodesk.Revit.DB;
using System;

namespace Terracing.Entities
{
    class TriangleEdge
    {
        public uint DescriptorA;
        public uint DescriptorB;
        public XYZ PointA;
        public XYZ PointB;
        public MeshTriangle MeshTriangle;
        public int MeshTriangleId = 0;

        public TriangleEdge(XYZ PointA, XYZ PointB, uint DescriptorA, uint DescriptorB, MeshTriangle MeshTriangle, int id)
        {
            this.PointA = PointA;
            this.PointB = PointB;
            this.DescriptorA = DescriptorA;
            this.DescriptorB = DescriptorB;
            this.MeshTriangle = MeshTriangle;
            this.MeshTriangleId = id;
        }

        /// <summary>
        /// The product is symmetric, so (3,5) and (5,3) both give 15, which keeps the hash
        /// consistent with the order-free Equals. The uint product wraps in an unchecked context
        /// before the cast.
        /// </summary>
        public override int GetHashCode()
        {
            return (int)(this.DescriptorA * this.DescriptorB);
        }

        /// <summary>
        /// Points, triangle and id are ignored; only the descriptors decide equality.
        /// </summary>
        public bool Equals(TriangleEdge boundaryEdge)
        {
            if ((this.DescriptorA.Equals(boundaryEdge.DescriptorA) && this.DescriptorB.Equals(boundaryEdge.DescriptorB)) ||
                (this.DescriptorA.Equals(boundaryEdge.DescriptorB) && this.DescriptorB.Equals(boundaryEdge.DescriptorA))) return true;
            return false;
        }
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (object.ReferenceEquals(this, obj)) return true;
            // Both objects must have exactly the same runtime type before the descriptor
            // comparison is made.
            return obj.GetType().Equals(this.GetType()) && this.Equals((TriangleEdge)obj);
        }
    }
}
