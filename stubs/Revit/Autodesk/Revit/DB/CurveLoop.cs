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

        /// <summary>Loops of lines only: each line moves by the distance along its tangent crossed with the normal,
        /// and neighbouring lines meet where their moved lines cross (an open loop keeps its two free ends moved).</summary>
        public static CurveLoop CreateViaOffset(CurveLoop original, double offsetDist, XYZ normal) =>
            CreateViaOffset(original, original._curves.Select(c => offsetDist).ToList(), normal);

        /// <summary>The same, each line by its own distance (one per curve, in order).</summary>
        public static CurveLoop CreateViaOffset(CurveLoop original, IList<double> offsetDists, XYZ normal)
        {
            var lines = original._curves.Select(c => c as Line).ToList();
            if (lines.Count == 0 || lines.Any(l => l == null))
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The stand-in offsets loops of lines only.");
            var moved = lines.Select((l, i) => (Line)l.CreateOffset(offsetDists[i], normal)).ToList();
            bool closed = !original.IsOpen();
            var corners = new XYZ[moved.Count + 1];
            for (int i = 0; i <= moved.Count; i++)
            {
                var before = i == 0 ? (closed ? moved[moved.Count - 1] : null) : moved[i - 1];
                var after = i == moved.Count ? (closed ? moved[0] : null) : moved[i];
                corners[i] = before == null ? after.GetEndPoint(0) : after == null ? before.GetEndPoint(1) : Meet(before, after, normal);
            }
            return Create(Enumerable.Range(0, moved.Count).Select(i => (Curve)Line.CreateBound(corners[i], corners[i + 1])).ToList());
        }

        /// <summary>Where the lines through two segments cross in the plane of the normal (the end of the first when they run parallel).</summary>
        private static XYZ Meet(Line first, Line second, XYZ normal)
        {
            XYZ d1 = first.Direction, d2 = second.Direction, p1 = first.GetEndPoint(0), p2 = second.GetEndPoint(0);
            double denominator = d1.CrossProduct(d2).DotProduct(normal);
            if (System.Math.Abs(denominator) < 1e-12)
                return first.GetEndPoint(1);
            return p1 + d1 * ((p2 - p1).CrossProduct(d2).DotProduct(normal) / denominator);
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

        public bool IsValidObject => true; // a loop held in memory stays valid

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

        /// <summary>Moves the loop's curves by the transform, in place.</summary>
        public void Transform(Transform transform)
        {
            for (int i = 0; i < _curves.Count; i++)
                _curves[i] = _curves[i].CreateTransformed(transform);
        }
    }
}
