/*
 * Cuts one 3D triangle with horizontal planes and turns each cut into a colored contour segment.
 * The constructor takes the triangle's three edges and its range of vertex elevations. For each
 * IsogypsData it picks, by type, a single elevation, a Start/Step/Finish series, or a Step series
 * spread around zero, and flattens the results into Isogypes. Each elevation goes through
 * GetLineAtElevation, which intersects the plane with every edge using GetPointAtElevation and
 * keeps a segment only when it finds two distinct points. Colors are looked up by category in the
 * supplied dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using CGALDotNetGeometry.Numerics;
using CGALDotNetGeometry.Shapes;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.VisualisationManagerNS
{
    internal class IsogypsSet
    {
        /// <summary>
        /// Stays an empty list when the triangle is flat, because the constructor returns before
        /// assigning it.
        /// </summary>
        public IList<IsogypsInstance> Isogypes { get; } = new List<IsogypsInstance>();

        public IsogypsSet(Triangle3d triangle3d, IList<IsogypsData> isogypsData, Dictionary<BuiltInCategory, ColorWithTransparency> categoryToColorDictionary)
        {
            var bounds = new[]
            {
                new Segment3d(triangle3d.A, triangle3d.B),
                new Segment3d(triangle3d.A, triangle3d.C),
                new Segment3d(triangle3d.B, triangle3d.C)
            };
            var bottomPoints = new[]
            {
                triangle3d.A.z,
                triangle3d.B.z,
                triangle3d.C.z,
            };

            var minElevation = bottomPoints.Min(s => s);
            var maxElevation = bottomPoints.Max(s => s);

            // A triangle with all vertices at one elevation yields no contours, and
            // GetPointAtElevation would reject each of its edges as horizontal anyway.
            if (maxElevation <= minElevation) return;

            Isogypes = isogypsData
                .SelectMany(s => CreateIsogypsInstances(bounds, minElevation, maxElevation, s, categoryToColorDictionary)).ToList();
        }

        private IList<IsogypsInstance> CreateIsogypsInstances(Segment3d[] triangle3d, double minElevation, double maxElevation, IsogypsData isogypsData, Dictionary<BuiltInCategory, ColorWithTransparency> categoryToColorDictionary)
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
                    // Any IsogypsType other than the three handled here throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private IList<IsogypsInstance> CreateUnboundedInstances(Segment3d[] bounds, IsogypsData isogypsData, double minElevation, double maxElevation, Dictionary<BuiltInCategory, ColorWithTransparency> categoryToColorDictionary)
        {
            // Builds a series of multiples of Step within about ±1000. For example, Step 0.3 gives
            // 1000/0.3 = 3333.3, truncated to 3333, so the range runs from -999.9 to 999.9.
            int isogypsStepCoefficient = (int)(1000 / isogypsData.Step);
            var isogypsStart = -isogypsStepCoefficient * isogypsData.Step;
            var isogypsFinish = isogypsStepCoefficient * isogypsData.Step;
            return CreateBoundedInstancesForRange(bounds, isogypsStart, isogypsData.Step, isogypsFinish,
                isogypsData.Category, minElevation, maxElevation, categoryToColorDictionary);
        }

        private IList<IsogypsInstance> CreateBoundedInstances(Segment3d[] bounds, IsogypsData isogypsData, double minElevation, double maxElevation, Dictionary<BuiltInCategory, ColorWithTransparency> categoryToColorDictionary)
        {
            return CreateBoundedInstancesForRange(bounds, isogypsData.Start, isogypsData.Step, isogypsData.Finish, isogypsData.Category, minElevation, maxElevation, categoryToColorDictionary);
        }

        private IList<IsogypsInstance> CreateBoundedInstancesForRange(Segment3d[] bounds, double start, double step, double finish, BuiltInCategory category, double minElevation, double maxElevation, Dictionary<BuiltInCategory, ColorWithTransparency> categoryToColorDictionary)
        {
            // When the whole triangle lies above the last level, there is nothing to draw.
            if(minElevation > finish) return new List<IsogypsInstance>();
            // Index of the first level at or just below minElevation. The cast truncates toward
            // zero, so when minElevation is below start it gives zero or a negative index, and
            // those levels are skipped in the loop. The +3 in count lets the loop reach past
            // maxElevation. Example: start 0, step 1, min 2.5, max 4.2 gives start2Min 2 and count
            // 5, so levels 2 to 6 are tried, and only 3 and 4 cut the triangle.
            int start2Min = (int)((minElevation - start) / step);
            int count = (int)((maxElevation - start) / step) - start2Min + 3;
            // Sized for every level tried; only the first isogypsNumber slots get filled.
            Segment3d[] segmentCollectionOnLowElevation = new Segment3d[count];

            int isogypsNumber = 0;
            for (int elevationNumber = 0; elevationNumber < count; elevationNumber++)
            {
                double currentElevation = start + (start2Min + elevationNumber) * step;
                if(currentElevation < start) continue;
                if(currentElevation > finish) break;
                Segment3d? segmentOnLowElevation = GetLineAtElevation(bounds, currentElevation);

                if(!segmentOnLowElevation.HasValue) continue;

                segmentCollectionOnLowElevation[isogypsNumber] = segmentOnLowElevation.Value;
                isogypsNumber++;
            }

            if(isogypsNumber==0) return new List<IsogypsInstance>();

            {
                // Copies just the filled slots into an exactly sized array. Each segment is paired
                // with its category color, or with a ColorWithTransparency of four zeros when the
                // dictionary has no entry for the category.
                IsogypsInstance[] isogypsInstances = new IsogypsInstance[isogypsNumber];
                for (int i = 0; i < isogypsNumber; i++)
                {
                    var color = categoryToColorDictionary.TryGetValue(category, out var colorWithTransparency)
                        ? colorWithTransparency
                        : new ColorWithTransparency(0, 0, 0, 0);
                    isogypsInstances[i] = new IsogypsInstance(segmentCollectionOnLowElevation[i], category, color);
                }

                return isogypsInstances;
            }
        }

        private IList<IsogypsInstance> CreateSingleIsogypsInstances(Segment3d[] bounds, IsogypsData isogypsData, double minElevation, double maxElevation, Dictionary<BuiltInCategory, ColorWithTransparency> categoryToColorDictionary)
        {
            var currentElevation = isogypsData.Start;

            // Only Start is used here; a level outside the triangle's elevation range cannot cut
            // it.
            if (currentElevation > maxElevation || currentElevation < minElevation) return new List<IsogypsInstance>();

            Segment3d? segmentOnLowElevation = GetLineAtElevation(bounds, currentElevation);

            if (!segmentOnLowElevation.HasValue) return new List<IsogypsInstance>();
            var color = categoryToColorDictionary.TryGetValue(isogypsData.Category, out var colorWithTransparency)
                ? colorWithTransparency
                : new ColorWithTransparency(0, 0, 0, 0);

            return new List<IsogypsInstance>() { new IsogypsInstance(segmentOnLowElevation.Value, isogypsData.Category, color) };
        }

        private Segment3d? GetLineAtElevation(Segment3d[] bounds, double elevation)
        {
            Point3d firstPoint = default;
            Point3d secondPoint = default;
            int pointCounter = 0;

            for (var i = 0; i < bounds.Length; i++)
            {
                Point3d? pointOnBound = GetPointAtElevation(bounds[i], elevation);
                if (!pointOnBound.HasValue) continue;

                if (pointCounter == 0)
                {
                    firstPoint = pointOnBound.Value;
                    pointCounter++;
                    continue;
                }

                // A level that passes exactly through a vertex is found on both edges meeting
                // there. The tolerance check drops the repeat, so the search goes on to the third
                // edge.
                if (Point3d.Distance(firstPoint, pointOnBound.Value) < GeometryConstants.Tolerance) continue;

                secondPoint = pointOnBound.Value;
                pointCounter++;
                break;
            }

            // Fewer than two distinct points, for example when the plane only touches one vertex,
            // gives no segment.
            if (pointCounter != 2) return null;

            // Both ends are shifted up by 10 along z, so the returned segment lies 10 units above
            // the triangle.
            return new Segment3d(firstPoint + new Point3d(0, 0, 10),
                secondPoint + new Point3d(0, 0, 10));
        }

        private Point3d? GetPointAtElevation(Segment3d bound, double elevation)
        {
            double firstPoint = bound.A.z;
            double secondPoint = bound.B.z;
            // Edges that are flat within tolerance are skipped, even when they lie at the
            // elevation, because the ratio below would divide by nearly zero. In that case the
            // other two edges supply that flat edge's endpoints.
            if (Math.Abs(secondPoint - firstPoint) < GeometryConstants.Tolerance) return null;

            // Linear interpolation along the edge. For example, A.z 0, B.z 4 and elevation 1 give
            // ratio 0.25, the point a quarter of the way from A to B. A ratio outside 0..1 means
            // the level misses this edge.
            double ratio = (elevation - firstPoint) / (secondPoint - firstPoint);
            if (ratio < 0 || ratio > 1) return null;

            return bound.A + (bound.B - bound.A) * ratio;
        }
    }
}
