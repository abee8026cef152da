// Stand-in for the host (Revit API): a closed chain of curves.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class CurveLoop : IEnumerable<Curve>
    {
        private readonly List<Curve> _curves = new List<Curve>();

        public CurveLoop() { }

        public void Append(Curve curve) => _curves.Add(curve);

        public static CurveLoop Create(IList<Curve> curves)
        {
            var loop = new CurveLoop();
            foreach (var curve in curves)
                loop.Append(curve);
            return loop;
        }

        public static CurveLoop CreateViaTransform(CurveLoop loop, Transform transform) => Create(loop.Select(c => c.CreateTransformed(transform)).ToList());

        public IEnumerator<Curve> GetEnumerator() => _curves.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>The plane of the loop's corners, or null when they are all on one line or off one plane.</summary>
        public Plane GetPlane()
        {
            var points = _curves.SelectMany(c => c.Tessellate()).ToList();
            if (points.Count < 3)
                return null;
            var normal = new PlanarFace(new List<IList<XYZ>> { points }).ComputeNormal(UV.Zero);
            if (normal.IsZeroLength() || points.Any(p => System.Math.Abs((p - points[0]).DotProduct(normal)) > 1e-9))
                return null;
            return Plane.CreateByNormalAndOrigin(normal, points[0]);
        }

        public bool HasPlane() => GetPlane() != null;

        public int NumberOfCurves() => _curves.Count;
    }
}
