/*
 * Cuts a Revit curve into pieces at points projected onto it. Each piece comes from its own clone
 * bounded with MakeBound, so the input curve is never bounded in place. The one-point split
 * returns two slots: the part before the point and the part after it. If bounding one part throws,
 * that slot holds null and the other holds the whole input curve. The two-point split calls the
 * one-point split twice, so its result can also contain null entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS.CurveSplitterNS
{
    public class CurveSplitter : ICurveSplitter
    {
        public IList<Curve> Split(Curve curve, XYZ point)
        {
            var clone = curve.Clone();
            // The cut is made at the parameter of the point's projection. For example, a curve
            // with parameters 0 to 10 and a point projecting to 4 gives the pieces [0,4] and
            // [4,10].
            var param = curve.Project(point).Parameter;
            Curve firstPart = GetFirstPart(clone, param);
            // A second clone is needed because MakeBound on the first clone shortens that clone in
            // place, and the second part must start from the full curve.
            var secondPart = curve.Clone();
            if (firstPart is null)
            {
                return new List<Curve>() { null, curve };
            }

            Curve secondPartOfCurve = GetSecondPart(secondPart, param);
            if (secondPartOfCurve is null)
            {
                return new List<Curve>() { curve, null };
            }

            return new List<Curve>() { firstPart, secondPartOfCurve };
        }

        /// <summary>
        /// Splits first at whichever point lies earlier by parameter, then splits the remaining
        /// part at the other point.
        /// </summary>
        public IList<Curve> Split(Curve curve, XYZ firstPoint, XYZ secondPoint)
        {
            // OrderBy is stable, so when both points project to the same parameter, firstPoint is
            // chosen. For example, points at parameters 7 and 3 on a 0 to 10 curve give a first
            // cut at 3.
            XYZ majorPoint = new List<XYZ>() { firstPoint, secondPoint }.OrderBy(x => curve.Project(x).Parameter)
                .ToList()[0];
            var splittedCurves = Split(curve, majorPoint);
            if (splittedCurves[1] is null)
            {
                return splittedCurves;
            }

            // The remainder is split at the other point. In the example above, [3,10] is cut at 7,
            // so the result is [0,3], [3,7] and [7,10]. The first slot can still be null.
            var appendingCurves = Split(splittedCurves[1], ReferenceEquals(majorPoint, firstPoint) ? secondPoint : firstPoint);
            return new List<Curve>() { splittedCurves[0] }.Concat(appendingCurves).ToList();
        }

        private Curve GetSecondPart(Curve secondClone, double splitParam)
        {
            try
            {
                secondClone.MakeBound(splitParam, secondClone.GetEndParameter(1));
                return secondClone;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private Curve GetFirstPart(Curve firstClone, double splitParam)
        {
            try
            {
                firstClone.MakeBound(firstClone.GetEndParameter(0), splitParam);
                return firstClone;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
