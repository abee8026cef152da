/*
 * Groups curb curves by their profile type id and arranges each group into curve loops with
 * GeomUtils.SortByLoops2, then turns each loop into a CurveLoop through SortCurveLoopIntoCurves.
 * The helpers below break a curve into points, with lines split into start, middle and end. They
 * replace an unbound circle with two half circles and pass point sequences to the injected
 * ICurveSimplifier. Sort must run first, because it stores the document that SimplifiedPoints
 * hands to the simplifier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using PasteCurb.Common.DTOClasses;
using PasteCurb.Common.Enumerations;
using PasteCurb.Entities.CurbCreatorNS.CurveSimplifierNS;
using PasteCurb.Utils.GeomUtilsNS;

namespace PasteCurb.Entities.CurbCreatorNS.CurbCurvesSorterNS
{
    public partial class CurbCurvesSorter : ICurbCurvesSorter
    {
        private readonly ICurveSimplifier _curveSimplifier;

        private Document _doc;

        public CurbCurvesSorter(ICurveSimplifier curveSimplifier)
        {
            _curveSimplifier = curveSimplifier;
        }

        public Dictionary<ElementId, List<CurveLoop>> Sort(IList<CurbCurve> curbCurves, SimplifyType simplifyType, Document doc)
        {
            // Stored in a field because SimplifiedPoints passes it to the simplifier without
            // taking it as a parameter.
            _doc = doc;

            // Each distinct profile type id becomes one key, so ToDictionary meets no duplicate
            // keys, and empty input gives an empty dictionary.
            return curbCurves
                .Where(curbCurve => true)
                .GroupBy(curbCurve => curbCurve.CurbProfileType.Id)
                .ToDictionary(grouping => grouping.Key, grouping => SortedCurbCurvesForProfileType(grouping.ToList(), simplifyType));
        }

        /// <summary>
        /// Сортирует контура по <i>CurveLoop</i> и упрощает контура.
        /// </summary>
        /// <param name="curbCurves">Множество бордюрных кривых для одного профиля</param>
        /// <param name="simplifyType">Тип упрощения кривых</param>
        /// <returns>Список отсортированных по <i>CurveLoop</i> и упрощённых кривых</returns>
        private List<CurveLoop> SortedCurbCurvesForProfileType(List<CurbCurve> curbCurves, SimplifyType simplifyType)
        {
            IEnumerable<List<Curve>> curveLoops = GeomUtils.SortByLoops2(curbCurves.Select(curbCurve => curbCurve.Curve).ToList());

            return curveLoops.Select(curves => SortCurveLoopIntoCurves(curves, simplifyType)).ToList();
        }

        /// <summary>
        /// Возвращает точки кривой.
        /// </summary>
        /// <param name="curve">Кривая</param>
        /// <returns>Точки кривой</returns>
        private IList<XYZ> SortCurvesIntoPoints(Curve curve)
        {
            // Lines get an explicit midpoint. For example, (0,0,0)-(2,0,0) yields (0,0,0), (1,0,0)
            // and (2,0,0).
            if (!(curve is Line line)) return curve.Tessellate();

            return TesselateLine(line);
        }

        private IList<XYZ> TesselateLine(Line line)
        {
            XYZ start = line.GetEndPoint(0);
            XYZ end = line.GetEndPoint(1);

            XYZ mid = 0.5 * (start + end);

            return new List<XYZ>() { start, mid, end };
        }

        private IList<Curve> ApproximateCurveByList(Curve curve)
        {
            Arc arc = curve as Arc;
            if (arc == null) return new List<Curve>() { curve };
            // Non-arcs and bound arcs pass through unchanged; only a full, unbound circle is
            // split.
            if (arc.IsBound) return new List<Curve>() { curve };

            return ApproximateClosedArc(arc);
        }

        private IList<Curve> ApproximateClosedArc(Arc arc)
        {
            XYZ c = arc.Center;
            double r = arc.Radius;

            // The two halves run from 0 to π and from π to 2π around the same center in the XY
            // plane, so together they trace the whole circle with bound curves.
            Curve semiCircle1 = Arc.Create(c, r, 0, Math.PI, XYZ.BasisX, XYZ.BasisY);
            Curve semiCircle2 = Arc.Create(c, r, Math.PI, 2 * Math.PI, XYZ.BasisX, XYZ.BasisY);

            return new List<Curve> { semiCircle1, semiCircle2 };
        }

        /// <summary>
        /// Упрощает последовательность точек в последовательность кривых.
        /// </summary>
        /// <param name="points">Последовательность точек.</param>
        /// <param name="simplifyType">Тип упрощения последовательности.</param>
        /// <returns>Упрощённая последовательность кривых.</returns>
        private IList<Curve> SimplifiedPoints(IList<XYZ> points, SimplifyType simplifyType)
        {
            return _curveSimplifier.Simplify(points, simplifyType, _doc);
        }
    }
}
