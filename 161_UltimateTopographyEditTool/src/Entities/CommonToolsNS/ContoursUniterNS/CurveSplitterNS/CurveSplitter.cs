/*
 * Splits a Revit curve at the projection of one or two points and returns the pieces in parameter
 * order. A one-point split bounds two separate copies, one from the curve start to the split
 * parameter and one from there to the curve end, so the input curve itself is not trimmed. If a
 * side cannot be bounded, that slot holds null and the other slot holds the whole curve. A
 * two-point split runs the one-point split twice.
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
            // MakeBound changes the curve it is called on, so each part needs its own copy.
            Curve firstClone = curve.Clone();
            Curve secondClone = curve.Clone();
            var splitParam = curve.Project(point).Parameter;
            var firstPart = GetFirstPart(firstClone, splitParam);
            // The result always has two slots, even on failure. Callers test a slot for null
            // rather than checking the list length.
            if (firstPart == null)
            {
                return new List<Curve>
                {
                    null,
                    curve
                };
            }
            var secondPart = GetSecondPart(secondClone, splitParam);
            if (secondPart == null)
            {
                return new List<Curve>
                {
                    curve, 
                    null
                };
            }
            return new List<Curve>{firstPart, secondPart};
        }

        public IList<Curve> Split(
            Curve curve, XYZ firstPoint, XYZ secondPoint)
        {
            // Sorting by projected parameter means the order of the arguments does not matter. The
            // lower-parameter point is cut first, so the other point falls on the remaining tail,
            // which is then split again into middle and end.
            var orderedPoints = new List<XYZ> { firstPoint, secondPoint }
                .OrderBy(x => curve.Project(x).Parameter)
                .ToList();
            var splittingPoint = orderedPoints[0];

            List<Curve> curves = Split(curve, splittingPoint).ToList();

            if (curves[1] == null)
            {
               return curves;
            }
            var splitted = Split(curves[1], orderedPoints[1]);
            return new List<Curve>{curves[0]}.Concat(splitted).ToList();
        }

        private Curve GetSecondPart(Curve secondClone, double splitParam)
        {
            try
            {
                // If MakeBound throws for these parameters, the failure is reported as a null part
                // instead of an exception.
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
