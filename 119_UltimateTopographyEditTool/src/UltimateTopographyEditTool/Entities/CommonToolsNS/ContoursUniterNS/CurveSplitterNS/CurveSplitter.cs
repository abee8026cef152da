/*
 * Cuts a curve at the projection of one or two points. For one point, the curve is cloned twice
 * and one clone is bounded from its start to the projected parameter and the other from that
 * parameter to its end. If bounding either piece throws, that slot becomes null and the unsplit
 * curve fills the other slot, so the result always has two entries. The two-point overload orders
 * the points along the curve, splits at the earlier one and then splits the remaining tail at the
 * later one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;


namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS.CurveSplitterNS
{
    public class CurveSplitter : ICurveSplitter
    {
        public CurveSplitter()
        {
        }


        public IList<Curve> Split(Curve curve, XYZ point)
        {
            // MakeBound changes the curve it is called on, so each piece is bounded on its own
            // clone.
            Curve firstCurve = curve.Clone();
            Curve secondCurve = curve.Clone();
            double parameter = curve.Project(point).Parameter;
            Curve first = TrySplitFirst(firstCurve, parameter);
            if (first is null)
            {
                // The first piece could not be bounded, so null comes first and the whole curve
                // takes the second slot.
                return new List<Curve> { null, curve };
            }

            Curve second = TrySplitSecond(secondCurve, parameter);
            if (second is null)
            {
                return new List<Curve> { curve, null };
            }

            return new List<Curve> { first, second };
        }


        public IList<Curve> Split(Curve curve, XYZ firstPoint, XYZ secondPoint)
        {
            // Sorting by projected parameter makes the result independent of argument order; for
            // example, with parameters 0.8 and 0.3 the first cut is at 0.3, and then the tail from
            // 0.3 to the end is cut at 0.8.
            XYZ minPoint =
                new List<XYZ> { firstPoint, secondPoint }.
                    OrderBy(x => curve.Project(x).Parameter)
                    .ToList().First();
            XYZ maxPoint = ReferenceEquals(minPoint, firstPoint) ? secondPoint : firstPoint;
            IList<Curve> splitter = Split(curve, minPoint);
            // No tail to split further, so only two entries are returned instead of three.
            if (splitter[1] is null)
            {
                return splitter;
            }

            IList<Curve> tail = Split(splitter[1], maxPoint);
            // The first piece is followed by the tail's two pieces, three entries in all, any of
            // which may be null.
            return new List<Curve> { splitter[0] }.Concat(tail).ToList();
        }


        private Curve TrySplitSecond(Curve a, double doubleParameter)
        {
            try
            {
                a.MakeBound(doubleParameter, a.GetEndParameter(1));
                return a;
            }
            catch (Exception)
            {
                return null;
            }
        }


        private Curve TrySplitFirst(Curve a, double doubleParameter)
        {
            try
            {
                a.MakeBound(a.GetEndParameter(0), doubleParameter);
                return a;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
