/*
 * Matches curves by geometry to decide which existing curve elements to delete and which new
 * curves to create, and to test whether two curve sets coincide. One side is indexed in an R-tree
 * built by the rectangle creator. Each curve of the other side queries that tree with its own
 * rectangle, and only the returned candidates are compared in full. Two curves match when their
 * tessellations have the same point count and every pair of points lies within 0.01, with the
 * reversed curve also tried.
 */
using Autodesk.Revit.DB;
using RTree;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.CurvesComparer
{
    internal class CurvesComparer : ICurvesComparer
    {
        private readonly IRectangleCreator _rectangleCreator;

        public CurvesComparer(IRectangleCreator rectangleCreator)
        {
            _rectangleCreator = rectangleCreator;
        }

        public (IList<ElementId> idsToDelete, IList<Curve> curvesToCreate) Compare(
            IList<CurveElement> initialCurveElements, 
            IList<Curve> newCurves)
        {
            IList<ElementId> idsToDelete = GetIdsToDelete(initialCurveElements, newCurves);
            IList<Curve> curvesToCreate = GetCurvesToCreate(initialCurveElements, newCurves);

            return (idsToDelete, curvesToCreate);
        }

        public bool AreSetsEqual(IList<Curve> firstSet, IList<Curve> secondSet)
        {
            if (firstSet.Count != secondSet.Count)
                return false;

            var tree = _rectangleCreator.GetTree(firstSet);
            var set = new HashSet<Curve>();

            // Each curve of the second set must claim a distinct match in the first set, and the
            // claimed set stops one first-set curve from matching two duplicates. For example,
            // with first {A, B} and second {A, A}, the second A finds only the already claimed A,
            // so the method returns false.
            foreach (var curve in secondSet)
            {
                Rectangle rectangle = _rectangleCreator.GetRectangle(curve);
                List<Curve> curves = tree.Intersects(rectangle);
                var curveToAdd = curves
                    .Where(x => !set.Contains(x))
                    .FirstOrDefault(x => AreEqual(x, curve) || AreEqual(x, curve.CreateReversed()));

                if (curveToAdd == null)
                    return false;

                set.Add(curveToAdd);
            }

            return true;
        }

        private IList<Curve> GetCurvesToCreate(IList<CurveElement> initialCurveElements, IList<Curve> newCurves)
        {
            List<Curve> initialCurves = initialCurveElements.Select(s => s.GeometryCurve).ToList();
            var tree = _rectangleCreator.GetTree(initialCurves);
            var result = new List<Curve>();

            foreach(var newCurve in newCurves)
            {
                Rectangle rectangle = _rectangleCreator.GetRectangle(newCurve);
                var points = tree.Intersects(rectangle);
                // A new curve is queued for creation only when no existing curve near it matches
                // in either direction. A matching one is left to the element that already holds
                // it.
                if (points.Any(x => AreEqual(x, newCurve) || AreEqual(x, newCurve.CreateReversed())) == false)
                    result.Add(newCurve);
            }

            return result;
        }

        private bool AreEqual(Curve curve1, Curve curve2)
        {
            const double error = 0.01;
            var tessellatedCurve1 = curve1.Tessellate();
            var tessellatedCurve2 = curve2.Tessellate();

            // Tessellation follows the curve's direction, and point i is compared with point i.
            // This is why every caller also tries the reversed curve.
            if (tessellatedCurve1.Count != tessellatedCurve2.Count)
                return false;

            for (int i = 0; i < tessellatedCurve1.Count; i++)
            {
                double distance = tessellatedCurve1[i].DistanceTo(tessellatedCurve2[i]);
                if (distance > error)
                {
                    return false;
                }
            }

            return true;
        }

        private IList<ElementId> GetIdsToDelete(IList<CurveElement> initialCurveElements, IList<Curve> newCurves)
        {
            List<ElementId> result = new List<ElementId>();
            var tree = _rectangleCreator.GetTree(newCurves);

            foreach(var curveElement in initialCurveElements)
            {
                Rectangle rectangle = _rectangleCreator.GetRectangle(curveElement.GeometryCurve);
                var points = tree.Intersects(rectangle);
                // Existing elements with no matching new curve are marked for deletion. Matched
                // elements stay in place, so lines that did not change are not recreated.
                if (points.Any(x => AreEqual(x, curveElement.GeometryCurve) || AreEqual(x, curveElement.GeometryCurve.CreateReversed())) == false)
                    result.Add(curveElement.Id);
            }

            return result;
        }
    }
}
