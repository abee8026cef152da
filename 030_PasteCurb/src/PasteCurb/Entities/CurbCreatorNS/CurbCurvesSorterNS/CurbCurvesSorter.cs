/*
 * Turns curb curves into curve loops grouped by host element. The curves are grouped by HostId and
 * each group is split into chains. Each chain is reduced to an ordered point list, the
 * CurveSimplifier fits lines and arcs to those points, and the result becomes one CurveLoop. Sort
 * stores the document in a field that Simplify reads later, so the private steps depend on Sort
 * having run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

using PasteCurb.Common.Comparers.RTreeXYZComparerNS;
using PasteCurb.Common.DTOClasses;
using PasteCurb.Common.Enumerations;
using PasteCurb.Entities.CurbCreatorNS.CurveSimplifierNS;
using PasteCurb.Utils.GeomUtilsNS;

namespace PasteCurb.Entities.CurbCreatorNS.CurbCurvesSorterNS
{
    public class CurbCurvesSorter : ICurbCurvesSorter
    {
        private readonly ICurveSimplifier _curveSimplifier;
        private Document _doc;

        public CurbCurvesSorter(ICurveSimplifier curveSimplifier)
        {
            _curveSimplifier = curveSimplifier;
        }

        /// <summary>
        /// Null entries are dropped, and every curve with the same HostId goes into one list, so
        /// the dictionary has one entry per host.
        /// </summary>
        public Dictionary<ElementId, List<CurveLoop>> Sort(IList<CurbCurve> curbCurves, SimplifyType simplifyType, Document doc)
        {
            _doc = doc;

            return curbCurves
                .Where(f => f != null)
                .GroupBy(f => f.HostId)
                .ToDictionary(f => f.Key, f => SortByLoops(f.ToList(), simplifyType));
        }

        private List<CurveLoop> SortByLoops(List<CurbCurve> curbCurves, SimplifyType simplifyType)
        {
            List<List<Curve>> curbCurveLoops = GeomUtils.SortByLoops2(curbCurves.Select(f => f.Curve).ToList());

            return curbCurveLoops.Select(f => SortByLoops(f, simplifyType)).ToList();
        }

        private CurveLoop SortByLoops(List<Curve> curves, SimplifyType simplifyType)
        {
            // Each curve becomes points: a line gives its start, midpoint and end, and any other
            // curve gives its tessellation. The points are copied into new XYZ objects and joined
            // in chain order.
            List<XYZ> points = curves.Select(GetPoints).SelectMany(CopyPoints).ToList();
            XYZ lastEndPoint = points.LastOrDefault();
            XYZ firstStartPoint = points.FirstOrDefault();

            IList<XYZ> distinctPoints = RTreeXYZComparer.Distinct(points);

            // Points within 0.01 of the chain's last end point are dropped and that end point is
            // appended once, so the list ends on it. The first start point is put back at the
            // front if the list no longer contains it.
            List<XYZ> acrossFside = distinctPoints.Where(f => f.DistanceTo(lastEndPoint) < 0.01).ToList();
            distinctPoints = distinctPoints.Except(acrossFside).Append(lastEndPoint).ToList();

            if (!distinctPoints.Contains(firstStartPoint))
            {
                distinctPoints.Insert(0, firstStartPoint);
            }

            // Any unbound arc returned by the simplifier is replaced by two half arcs before the
            // loop is built.
            return CurveLoop.Create(Simplify(distinctPoints, simplifyType).SelectMany(SplitUnboundArc).ToList());
        }

        private IList<XYZ> GetPoints(Curve f)
        {
            if (f is not Line line)
            {
                return f.Tessellate();
            }

            return GetPoints(line);
        }

        private IList<XYZ> GetPoints(Line f)
        {
            XYZ endpoint0 = f.GetEndPoint(0);
            XYZ endpoint1 = f.GetEndPoint(1);
            XYZ midpoint = 0.5 * (endpoint0 + endpoint1);
            return new List<XYZ>
            {
                endpoint0,
                midpoint,
                endpoint1,
            };
        }

        private IList<Curve> SplitUnboundArc(Curve f)
        {
            if (f is Arc arc && !arc.IsBound)
            {
                return SplitArc(arc);
            }

            return new List<Curve> { f };
        }

        /// <summary>
        /// Both halves lie in the plane of the global X and Y axes around the arc's center,
        /// whatever the arc's own orientation.
        /// </summary>
        private IList<Curve> SplitArc(Arc f)
        {
            XYZ center = f.Center;
            double radius = f.Radius;
            return new List<Curve>
            {
                Arc.Create(center, radius, 0, Math.PI, XYZ.BasisX, XYZ.BasisY),
                Arc.Create(center, radius, Math.PI, 2 * Math.PI, XYZ.BasisX, XYZ.BasisY)
            };
        }

        private IList<XYZ> CopyPoints(IList<XYZ> f)
        {
            return f.Select(p => new XYZ(p.X, p.Y, p.Z)).ToList();
        }

        private IList<Curve> Simplify(IList<XYZ> f, SimplifyType t)
        {
            return _curveSimplifier.Simplify(f, t, _doc);
        }
    }
}
