/*
 * Cuts one 3D triangle into short contour segments at chosen elevations and tags each with a
 * category and a color. The constructor builds the three edges and the vertex elevation range,
 * then sends each IsogypsData entry by its Type. A Single entry gives one level. A Bounded entry
 * gives Start to Finish in Step increments. An Unbounded entry gives a range symmetric about zero.
 * Each level goes to GetLineAtElevation, which asks GetPointAtElevation for a crossing on every
 * edge and forms a segment from two distinct crossings.
 */
using Autodesk.Revit.DB;
using CGALDotNetGeometry.Numerics;
using CGALDotNetGeometry.Shapes;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.VisualisationManagerNS
{
    internal partial class IsogypsSet
    {
        /// <summary>
        /// Stays an empty list when the constructor returns early for a flat triangle.
        /// </summary>
        public IList<IsogypsInstance> Isogypes { get; } = new List<IsogypsInstance>();

        public IsogypsSet(Triangle3d triangle3d,
	    IList<IsogypsData> isogypsData,
            Dictionary<BuiltInCategory, ColorWithTransparency> categoryToColorDictionary)
        {
            var bounds = new[]
            {
                new Segment3d(triangle3d.A, triangle3d.B),
                new Segment3d(triangle3d.A, triangle3d.C),
                new Segment3d(triangle3d.B, triangle3d.C)
            };

            var borderElevations = new[]
                {triangle3d.A.z, triangle3d.B.z, triangle3d.C.z};

            var minElevation = borderElevations.Min(s => s);

            var maxElevation = borderElevations.Max(s => s);

            // A triangle whose three vertices share one elevation has no crossing level, so no
            // contours are built.
            if (maxElevation <= minElevation)
                return;

            Isogypes = isogypsData
                .SelectMany(s => CreateIsogypsInstances(bounds, minElevation, maxElevation, s, categoryToColorDictionary))
                .ToList();
        }

        private IList<IsogypsInstance> CreateIsogypsInstances(
            Segment3d[] triangle3d,
            double minElevation,
            double maxElevation,
            IsogypsData isogypsData,
            Dictionary<BuiltInCategory, ColorWithTransparency> categoryToColorDictionary)
        {
            switch (isogypsData.Type)
            {
                case IsogypsType.Single:
                    return CreateSingleIsogypsInstances(triangle3d, isogypsData, minElevation, maxElevation, categoryToColorDictionary);

                case IsogypsType.Bounded:
                    return CreateBoundedInstances(triangle3d, isogypsData, minElevation, maxElevation, categoryToColorDictionary);

                case IsogypsType.Unbounded:
                    return CreateUnboundedInstances(triangle3d, isogypsData, minElevation, maxElevation, categoryToColorDictionary);

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private IList<IsogypsInstance> CreateUnboundedInstances(
            Segment3d[] bounds,
            IsogypsData isogypsData,
            double minElevation,
            double maxElevation,
            Dictionary<BuiltInCategory, ColorWithTransparency> categoryToColorDictionary)
        {
            // The cast truncates toward zero, so the range is the widest whole multiple of Step
            // within ±maximalPossibleElevation; e.g. a limit of 1000 and Step 3 give startD 333
            // and a range of -999 to 999.
            var startD = (int)(maximalPossibleElevation / isogypsData.Step);
            var start = -startD * isogypsData.Step;
            var finish = startD * isogypsData.Step;

            return CreateBoundedInstancesForRange(bounds,
                start,
                isogypsData.Step,
                finish,
                isogypsData.Category,
                minElevation,
                maxElevation,
                categoryToColorDictionary);
        }

        private IList<IsogypsInstance> CreateBoundedInstances(
            Segment3d[] bounds,
            IsogypsData isogypsData,
            double minElevation,
            double maxElevation,
            Dictionary<BuiltInCategory, ColorWithTransparency> categoryToColorDictionary)
        {
            return CreateBoundedInstancesForRange(bounds,
                isogypsData.Start, isogypsData.Step, isogypsData.Finish, isogypsData.Category,
                minElevation,
                maxElevation,
                categoryToColorDictionary);
        }

        private IList<IsogypsInstance> CreateBoundedInstancesForRange(
            Segment3d[] bounds,
            double start,
            double step,
            double finish,
            BuiltInCategory category,
            double minElevation,
            double maxElevation,
            Dictionary<BuiltInCategory, ColorWithTransparency> categoryToColorDictionary)
        {
            // Only the top of the range is tested here; a triangle lying wholly below start is
            // handled by the loop skipping every level under start.
            if (minElevation > finish)
                return new List<IsogypsInstance>();

            // Index of the first candidate level relative to start; the truncation can land one
            // level low, which later yields no segment.
            var minI = (int)((minElevation - start) / step);

            // Loop count, with slack so the top level survives truncation; e.g. start 0, step 1, z
            // range 2.4 to 5.7 gives minI 2 and maxI 6, testing levels 2 to 7, of which only 3, 4
            // and 5 produce segments.
            var maxI = (int)((maxElevation - start) / step) - minI + 3;

            // Sized to the candidate count; k tracks how many slots are actually filled, and only
            // those are copied out.
            var isogypsSegments = new Segment3d[maxI];
            var k = 0;

            for (var j = 0; j < maxI; j++)
            {
                var value = start + (minI + j) * step;

                // Happens when the triangle reaches below start, giving negative level indices.
                if (value < start)
                {
                    continue;
                }

                // For a positive step the values grow with j, so once past finish no later level
                // can qualify.
                if (value > finish)
                    break;

                // Levels outside the triangle's z range return null here and are skipped, so the
                // loop's slack levels cost nothing.
                var newLine = GetLineAtElevation(bounds, value);

                if (!newLine.HasValue)
                    continue;

                isogypsSegments[k] = newLine.Value;
                k += 1;
            }

            if (k == 0)
                return new List<IsogypsInstance>();

            var instances = new IsogypsInstance[k];
            for (var j = 0; j < k; j++)
            {
                // Each instance from one range shares the same category. A missing color falls
                // back to one built from zero components.
                var color = categoryToColorDictionary.TryGetValue(category, out var foundColor)
                    ? foundColor
                    : new ColorWithTransparency(0, 0, 0, 0);

                instances[j] = new IsogypsInstance(isogypsSegments[j], category, color);
            }

            return instances;
        }

        private IList<IsogypsInstance> CreateSingleIsogypsInstances(
            Segment3d[] bounds,
            IsogypsData isogypsData,
            double minElevation,
            double maxElevation,
            Dictionary<BuiltInCategory, ColorWithTransparency> categoryToColorDictionary)
        {
            var elevation = isogypsData.Start;

            // A level outside the vertex elevations cannot cross any edge, so it is rejected
            // before the edge tests.
            if (elevation < minElevation || elevation > maxElevation)
                return new List<IsogypsInstance>();

            var newLine = GetLineAtElevation(bounds, elevation);

            if (!newLine.HasValue)
                return new List<IsogypsInstance>();

            var color = categoryToColorDictionary.TryGetValue(isogypsData.Category, out var foundColor)
                    ? foundColor
                    : new ColorWithTransparency(0, 0, 0, 0);

            return new List<IsogypsInstance>()
            {
                new IsogypsInstance(newLine.Value, isogypsData.Category, color)
            };
        }

        /// <summary>
        /// Needs two crossings at least precision apart. When a level passes through a vertex, both
        /// edges sharing it report the same point and the repeat is skipped. E.g. for A(0,0,0),
        /// B(1,0,10), C(0,1,5): level 0 touches only A and yields null, while level 5 gives
        /// (0.5,0,5) on AB and C on AC.
        /// </summary>
        private Segment3d? GetLineAtElevation(Segment3d[] bounds, double elevation)
        {
            var firstPoint = new Point3d();
            var secondPoint = new Point3d();
            var anyIntersection = 0;
            for (var j = 0; j < bounds.Length; j++)
            {
                var point = GetPointAtElevation(bounds[j], elevation);

                if (point == null)
                    continue;

                if (anyIntersection == 0)
                {
                    firstPoint = point.Value;

                    anyIntersection++;
                }
                else
                {
                    if (Point3d.Distance(firstPoint, point.Value) < precision)
                        continue;

                    secondPoint = point.Value;
                    anyIntersection++;
                    break;
                }
            }

            if (anyIntersection != 2)
                return null;

            // Both endpoints get the same shift, pointDeviation in x and y and
            // pointElevationDeviation in z, so the segment's shape and length are unchanged.
            return new Segment3d(
                firstPoint + new Point3d(pointDeviation, pointDeviation, pointElevationDeviation),
                secondPoint + new Point3d(pointDeviation, pointDeviation, pointElevationDeviation));
        }

        private Point3d? GetPointAtElevation(Segment3d bound, double elevation)
        {
            var firstElevation = bound.A.z;
            var secondElevation = bound.B.z;

            // A horizontal edge has no single crossing parameter. A contour lying along it is
            // still found, because the two other edges report its endpoints.
            if (Math.Abs(secondElevation - firstElevation) < precision)
                return null;

            // Fraction along the edge from A (0) to B (1); e.g. A.z 2, B.z 6 and elevation 3 give
            // 0.25.
            var potentialIntersectionPosition = (elevation - firstElevation) / (secondElevation - firstElevation);

            // The precision margin keeps vertex hits that rounding would push just outside 0..1,
            // so a returned point may lie marginally beyond the edge ends.
            if (potentialIntersectionPosition > 1.0 + precision || potentialIntersectionPosition < 0.0 - precision)
                return null;

            return bound.A + (bound.B - bound.A) * potentialIntersectionPosition;
        }
    }
}
