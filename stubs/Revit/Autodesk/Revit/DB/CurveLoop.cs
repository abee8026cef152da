// Stand-in for the host (Revit API): a chain of curves, open or closed.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class CurveLoop : IEnumerable<Curve>
    {
        private readonly List<Curve> _curves = new List<Curve>();

        public CurveLoop() { }

        public void Append(Curve curve)
        {
            if (_curves.Count > 0 && _curves.Last().GetEndPoint(1).DistanceTo(curve.GetEndPoint(0)) > 1e-6)
                throw new Autodesk.Revit.Exceptions.ArgumentException("The curve does not start where the loop ends.");
            _curves.Add(curve);
        }

        public static CurveLoop Create(IList<Curve> curves)
        {
            var loop = new CurveLoop();
            foreach (var curve in curves)
                loop.Append(curve);
            return loop;
        }

        public static CurveLoop CreateViaCopy(CurveLoop original) => Create(original.ToList());

        public static CurveLoop CreateViaOffset(CurveLoop original, double offsetDist, XYZ normal) =>
            throw new Autodesk.Revit.Exceptions.InvalidOperationException("The stand-in does not offset loops.");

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
            var points = _curves.Select(c => c.GetEndPoint(0)).ToList();
            XYZ normal = XYZ.Zero;
            for (int i = 0; i < points.Count; i++)
                normal += points[i].CrossProduct(points[(i + 1) % points.Count]);
            if (normal.IsZeroLength())
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The loop is not planar.");
            if (_curves.SelectMany(c => c.Tessellate()).Any(p => System.Math.Abs((p - points[0]).DotProduct(normal.Normalize())) > 1e-9))
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The loop is not planar.");
            return Plane.CreateByNormalAndOrigin(normal, points[0]);
        }

        public bool HasPlane()
        {
            try
            {
                GetPlane();
                return true;
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException)
            {
                return false;
            }
        }

        public bool IsCounterclockwise(XYZ normal)
        {
            var points = _curves.SelectMany(c => c.Tessellate().Take(c.Tessellate().Count - 1)).ToList();
            XYZ area = XYZ.Zero;
            for (int i = 0; i < points.Count; i++)
                area += points[i].CrossProduct(points[(i + 1) % points.Count]);
            return area.DotProduct(normal) > 0;
        }

        public bool IsOpen() => _curves.Count == 0 || _curves.Last().GetEndPoint(1).DistanceTo(_curves.First().GetEndPoint(0)) > 1e-6;

        public int NumberOfCurves() => _curves.Count;
    }
}
