// Stand-in for the host (Revit API): a bounded face of a solid, held as its polygon loops (flat faces only).
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public abstract class Face : GeometryObject
    {
        protected Face(IList<IList<XYZ>> loops)
        {
            Loops = loops.Select(l => (IList<XYZ>)l.ToList()).ToList();
        }

        public double Area => System.Math.Abs(Loops.Sum(SignedArea));

        public XYZ ComputeNormal(UV point) => Normal;

        /// <summary>Stand-in only: the face's boundary loops, outer loop first.</summary>
        public IList<IList<XYZ>> Loops { get; }

        /// <summary>Newell's normal of the outer loop.</summary>
        internal XYZ Normal
        {
            get
            {
                var loop = Loops[0];
                double x = 0, y = 0, z = 0;
                for (var i = 0; i < loop.Count; i++)
                {
                    var a = loop[i];
                    var b = loop[(i + 1) % loop.Count];
                    x += (a.Y - b.Y) * (a.Z + b.Z);
                    y += (a.Z - b.Z) * (a.X + b.X);
                    z += (a.X - b.X) * (a.Y + b.Y);
                }
                var n = new XYZ(x, y, z);
                return n.IsZeroLength() ? XYZ.Zero : n.Normalize();
            }
        }

        private double SignedArea(IList<XYZ> loop)
        {
            var sum = XYZ.Zero;
            for (var i = 0; i < loop.Count; i++)
                sum += loop[i].CrossProduct(loop[(i + 1) % loop.Count]);
            return sum.DotProduct(Normal) / 2;
        }

        public Mesh Triangulate() => Triangulate(0.5);

        /// <summary>Fans the outer loop into triangles; the level of detail does not change a flat face.</summary>
        public Mesh Triangulate(double levelOfDetail)
        {
            var loop = Loops[0];
            var triangles = Enumerable.Range(1, System.Math.Max(0, loop.Count - 2)).Select(i => new[] { 0, i, i + 1 }).ToList();
            return new Mesh(loop, triangles);
        }

        internal abstract Face Transformed(Transform transform);
    }
}
