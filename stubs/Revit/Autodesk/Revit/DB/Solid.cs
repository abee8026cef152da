// Stand-in for the host (Revit API): a solid held as its faces.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Solid : GeometryObject
    {
        /// <summary>Stand-in only: a solid bounded by the given faces.</summary>
        public Solid(IEnumerable<Face> faces)
        {
            Faces = new FaceArray();
            foreach (var face in faces)
                Faces.Append(face);
        }

        public FaceArray Faces { get; }

        public BoundingBoxXYZ GetBoundingBox()
        {
            var points = Faces.Cast<Face>().SelectMany(f => f.Loops.SelectMany(l => l)).ToList();
            return new BoundingBoxXYZ
            {
                Min = new XYZ(points.Min(p => p.X), points.Min(p => p.Y), points.Min(p => p.Z)),
                Max = new XYZ(points.Max(p => p.X), points.Max(p => p.Y), points.Max(p => p.Z))
            };
        }

        public double SurfaceArea => Faces.Cast<Face>().Sum(f => f.Area);

        internal Solid Transformed(Transform transform) => new Solid(Faces.Cast<Face>().Select(f => f.Transformed(transform)));

        /// <summary>Volume by the divergence theorem over the face loops (zero for an open shell that is not closed).</summary>
        public double Volume => Faces.Cast<Face>().Sum(f =>
        {
            var loop = f.Loops[0];
            double sum = 0;
            for (var i = 1; i + 1 < loop.Count; i++)
                sum += loop[0].TripleProduct(loop[i], loop[i + 1]);
            return sum / 6;
        });
    }
}
