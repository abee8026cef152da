// Stand-in for the host (Revit API): a planar polygonal face, computed from its vertices.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class PlanarFace : Face
    {
        public PlanarFace(IList<XYZ> vertices)
        {
            Vertices = vertices.ToList();
            var n = XYZ.Zero;
            for (int i = 0; i < Vertices.Count; i++)
                n = n + Vertices[i].CrossProduct(Vertices[(i + 1) % Vertices.Count]);
            Area = n.GetLength() / 2;
            FaceNormal = n.IsZeroLength() ? XYZ.BasisZ : n.Normalize();
            Origin = Vertices[0];
            XVector = (Vertices[1] - Vertices[0]).Normalize();
            YVector = FaceNormal.CrossProduct(XVector);
        }

        public override double Area { get; }

        public override XYZ ComputeNormal(UV point) => FaceNormal;

        public override EdgeArrayArray EdgeLoops
        {
            get
            {
                var loop = new EdgeArray();
                for (int i = 0; i < Vertices.Count; i++)
                    loop.Append(new Edge(Line.CreateBound(Vertices[i], Vertices[(i + 1) % Vertices.Count]), this));
                var loops = new EdgeArrayArray();
                loops.Append(loop);
                return loops;
            }
        }

        public override XYZ Evaluate(UV point) => Origin + XVector * point.U + YVector * point.V;

        public XYZ FaceNormal { get; }

        public XYZ Origin { get; }

        public override IntersectionResult Project(XYZ point)
        {
            var v = point - Origin;
            var uv = new UV(v.DotProduct(XVector), v.DotProduct(YVector));
            var onPlane = Evaluate(uv);
            return new IntersectionResult { UVPoint = uv, XYZPoint = onPlane, Distance = onPlane.DistanceTo(point) };
        }

        /// <summary>Stand-in only: the corners of the face, in order.</summary>
        public IList<XYZ> Vertices { get; }

        public XYZ XVector { get; }

        public XYZ YVector { get; }
    }
}
