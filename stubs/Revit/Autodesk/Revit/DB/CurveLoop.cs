// Stand-in for the host (Revit API): a loop of curves, kept in order.
using System;
using System.Collections;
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

        public void Flip()
        {
            var reversed = _curves.Select(c => c.CreateReversed()).Reverse().ToList();
            _curves.Clear();
            _curves.AddRange(reversed);
        }

        public IEnumerator<Curve> GetEnumerator() => _curves.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public double GetExactLength() => _curves.Sum(c => c.Length);

        public Plane GetPlane()
        {
            var points = _curves.SelectMany(c => c.Tessellate()).ToList();
            var normal = XYZ.Zero;
            for (int i = 0; i < points.Count; i++)
                normal = normal + points[i].CrossProduct(points[(i + 1) % points.Count]);
            if (normal.IsZeroLength() && _curves.Count > 0)
            {
                var direction = _curves[0].GetEndPoint(1) - _curves[0].GetEndPoint(0);
                normal = direction.CrossProduct(Math.Abs(direction.Normalize().Z) > 0.99 ? XYZ.BasisX : XYZ.BasisZ).CrossProduct(direction);
            }
            return Plane.CreateByNormalAndOrigin(normal.Normalize(), points.FirstOrDefault() ?? XYZ.Zero);
        }

        public bool IsCounterclockwise(XYZ normal)
        {
            var points = _curves.SelectMany(c => c.Tessellate()).ToList();
            var sum = XYZ.Zero;
            for (int i = 0; i < points.Count; i++)
                sum = sum + points[i].CrossProduct(points[(i + 1) % points.Count]);
            return sum.DotProduct(normal) > 0;
        }

        public bool IsOpen() => _curves.Count == 0 || !_curves.Last().GetEndPoint(1).IsAlmostEqualTo(_curves.First().GetEndPoint(0), 1e-6);
    }
}
