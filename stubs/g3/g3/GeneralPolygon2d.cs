// Stand-in for geometry3Sharp (g3): an outer polygon with holes; a point in a hole is outside.
using System;
using System.Collections.Generic;
using System.Linq;

namespace g3
{
    public class GeneralPolygon2d
    {
        private readonly List<Polygon2d> holes = new List<Polygon2d>();

        public GeneralPolygon2d(Polygon2d outer)
        {
            Outer = outer;
        }

        /// <summary>Throws when asked to check and the hole is not inside the outer polygon, or runs the same way round.</summary>
        public void AddHole(Polygon2d hole, bool bCheckContainment = true, bool bCheckOrientation = true)
        {
            if (bCheckContainment && !Outer.Contains(hole))
                throw new Exception("GeneralPolygon2d.AddHole: outer does not contain hole");
            if (bCheckOrientation && Math.Sign(Outer.SignedArea) == Math.Sign(hole.SignedArea))
                throw new Exception("GeneralPolygon2d.AddHole: hole has the orientation of the outer polygon");
            holes.Add(hole);
        }

        public AxisAlignedBox2d Bounds => Outer.GetBounds();

        public bool Contains(Vector2d p) => Outer.Contains(p) && !holes.Any(h => h.Contains(p));

        public IReadOnlyList<Polygon2d> Holes => holes;

        public Polygon2d Outer { get; }

        public void Transform(Func<Vector2d, Vector2d> transformF)
        {
            Outer.Transform(transformF);
            foreach (Polygon2d hole in holes)
                hole.Transform(transformF);
        }

        public int VertexCount => Outer.VertexCount + holes.Sum(h => h.VertexCount);
    }
}
