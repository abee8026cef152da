/*
 * Holds small geometry records for a mesh: Triangle pairs an index with its 2D points, and
 * TriangleEdge stores an edge's two Revit points, the descriptor numbers of its two ends and the
 * owning MeshTriangleCustom. Edge equality and hashing use only the descriptors and ignore
 * direction, so the same edge reached from two neighbouring triangles compares equal in hash-based
 * sets.
 */
using System;
using System.Collections.Generic;
using g3;

namespace DisperseElementsNew.Common.Geometry
{
    /// <summary>
    /// Represents a triangle as part of mesh.
    /// </summary>
    public struct Triangle : ITriangle
    {
        public Triangle(int t, IEnumerable<Vector2d> points)
        {
            Points = points;
            Index = t;
        }

        public int Index { get; set; }
        public IEnumerable<Vector2d> Points { get; set; }
    }

    public class TriangleEdge
    {
        public uint DescriptorA;
        public uint DescriptorB;

        public Autodesk.Revit.DB.XYZ PointA;
        public Autodesk.Revit.DB.XYZ PointB;
        public MeshTriangleCustom MeshTriangle;

        public TriangleEdge(Autodesk.Revit.DB.XYZ PointA, Autodesk.Revit.DB.XYZ PointB, uint DescriptorA, uint DescriptorB, MeshTriangleCustom MeshTriangle)
        {
            this.PointA = PointA;
            this.PointB = PointB;
            this.DescriptorA = DescriptorA;
            this.DescriptorB = DescriptorB;
            this.MeshTriangle = MeshTriangle;
        }

        /// <summary>
        /// Multiplying the descriptors gives the same value for (3, 5) and (5, 3), which keeps the
        /// hash consistent with Equals, since Equals ignores order.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = (int)(DescriptorA * DescriptorB);
            return hashCode;
        }

        public bool Equals(TriangleEdge boundaryEdge)
        {
            // Edges match when their descriptor pairs are equal in either order; the points and
            // the owning triangle are not compared.
            bool isEqual = (DescriptorA.Equals(boundaryEdge.DescriptorA) && DescriptorB.Equals(boundaryEdge.DescriptorB)) || (DescriptorA.Equals(boundaryEdge.DescriptorB) && DescriptorB.Equals(boundaryEdge.DescriptorA));
            return isEqual;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }
            return (obj.GetType().Equals(this.GetType()) && this.Equals((TriangleEdge)obj));
        }
    }
}
