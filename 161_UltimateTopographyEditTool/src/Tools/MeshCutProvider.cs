using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Clipper2Lib;

namespace UltimateTopographyEditTool.Tools
{
    /// <summary>
    /// Cuts a terrain mesh by closed borders in plan: the parts of its triangles that lie inside the
    /// borders (a border inside another makes a hole), each at the height of the triangle it comes from.
    /// </summary>
    internal class MeshCutProvider
    {
        private const int DecimalPlaces = 6;

        private static readonly MeshCutProvider Instance = new MeshCutProvider();

        public static MeshCutProvider GetInstance() => Instance;

        /// <summary>
        /// Null when no part of the mesh lies inside the borders. Each border is a chain of curves,
        /// end to start; the host version does not change the cut.
        /// </summary>
        public Mesh GetMeshInsideBorders(Document doc, Mesh mesh, IList<IList<Curve>> borders, int version)
        {
            if (mesh == null) return null;
            var clip = new PathsD(borders.Select(ToPlanPath));
            var builder = new TessellatedShapeBuilder();
            builder.OpenConnectedFaceSet(false);
            for (var i = 0; i < mesh.NumTriangles; i++)
            {
                var triangle = mesh.get_Triangle(i);
                var corners = Enumerable.Range(0, 3).Select(triangle.get_Vertex).ToList();
                var subject = new PathsD { new PathD(corners.Select(p => new PointD(p.X, p.Y))) };
                var pieces = Clipper.Intersect(subject, clip, FillRule.EvenOdd, DecimalPlaces);
                if (pieces.Count == 0 || Clipper.Triangulate(pieces, DecimalPlaces, out var parts, true) != TriangulateResult.success)
                    continue;
                foreach (var part in parts)
                    builder.AddFace(new TessellatedFace(part.Select(p => Lift(p, corners)).ToList(), ElementId.InvalidElementId));
            }
            builder.CloseConnectedFaceSet();
            builder.Target = TessellatedShapeBuilderTarget.Mesh;
            builder.Fallback = TessellatedShapeBuilderFallback.Salvage;
            builder.Build();
            return builder.GetBuildResult().GetGeometricalObjects().OfType<Mesh>().FirstOrDefault();
        }

        private static PathD ToPlanPath(IList<Curve> border)
        {
            // The last point of each curve is the first of the next, so it is left out.
            return new PathD(border.SelectMany(c => c.Tessellate().Take(c.Tessellate().Count - 1)).Select(p => new PointD(p.X, p.Y)));
        }

        /// <summary>
        /// The point of the triangle's plane above (or below) the plan point.
        /// </summary>
        private static XYZ Lift(PointD point, IList<XYZ> corners)
        {
            XYZ a = corners[0], b = corners[1], c = corners[2];
            var det = (b.X - a.X) * (c.Y - a.Y) - (c.X - a.X) * (b.Y - a.Y);
            var u = ((point.x - a.X) * (c.Y - a.Y) - (c.X - a.X) * (point.y - a.Y)) / det;
            var v = ((b.X - a.X) * (point.y - a.Y) - (point.x - a.X) * (b.Y - a.Y)) / det;
            return new XYZ(point.x, point.y, a.Z + u * (b.Z - a.Z) + v * (c.Z - a.Z));
        }
    }
}
