/*
 * Builds contour segments across one 3D triangle for a list of tolerance settings. The constructor
 * makes the triangle's three edges and its height range, and flat triangles produce nothing. Each
 * ToleranceSet chooses its levels in one of three ways: a single level, a stepped range from the
 * first to the second tolerance, or a stepped range spread around zero. At each level, points
 * where the edges cross that height are found by linear interpolation. Two distinct crossings form
 * a segment, which is raised slightly in z and tagged with the set's category.
 */
using UltimateTopographyEditTool.GlobalNS;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using CGALDotNetGeometry.Numerics;
using CGALDotNetGeometry.Shapes;
using Environment.Utilities.Geometry;
using Environment.Utilities.RevitSynchro;
using Environment.Utilities.Units;

namespace Environment.Plugins.DataCopier
{
    internal sealed class TriangleSliceBuilder
    {
        /// <summary>
        /// Stays empty unless the triangle has some height difference.
        /// </summary>
        private readonly IList<DirectSegmentGraphic> slices;

        public TriangleSliceBuilder(Triangle3d triangle, IList<ToleranceSet> tolerances)
        {
            slices = new List<DirectSegmentGraphic>();
            Segment3d[] segments = new Segment3d[3]
            {
                new Segment3d(triangle.A, triangle.B),
                new Segment3d(triangle.A, triangle.C),
                new Segment3d(triangle.B, triangle.C)
            };
            double[] heights = new double[3]
            {
                triangle.A.z,
                triangle.B.z,
                triangle.C.z
            };
            double minZ = heights.Min();
            double maxZ = heights.Max();
            if (maxZ > minZ)
            {
                // The lower bound is widened downward by a fixed margin before slicing. The
                // results of all tolerance sets are joined in list order.
                slices = tolerances.SelectMany((ToleranceSet e) => SliceByKind(segments, minZ - 0.0032808398950131233, maxZ, e)).ToList();
            }
        }

        public IList<DirectSegmentGraphic> GetSlices()
        {
            return slices;
        }

        private IList<DirectSegmentGraphic> SliceByKind(Segment3d[] segments, double minZ, double maxZ, ToleranceSet tolerance)
        {
            // An unknown type throws instead of being skipped.
            switch (tolerance.Type)
            {
                case UltimateTopographyEditTool.Common.EnumsNS.IsogypsType.Single:
                    return SliceSingle(segments, tolerance, minZ, maxZ);
                case UltimateTopographyEditTool.Common.EnumsNS.IsogypsType.Bounded:
                    return SliceBounded(segments, tolerance, minZ, maxZ);
                case UltimateTopographyEditTool.Common.EnumsNS.IsogypsType.Unbounded:
                    return SliceUnbounded(segments, tolerance, minZ, maxZ);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private IList<DirectSegmentGraphic> SliceUnbounded(Segment3d[] segments, ToleranceSet tolerance, double minZ, double maxZ)
        {
            // Builds a range centred on zero from a whole number of steps. For example, with step
            // 3, num is (int)(-3333.33), which is -3333, so levels run from -9999 to 9999 in steps
            // of 3.
            int num = (int)(-10000.0 / tolerance.GetThirdTolerance());
            double start = (double)num * tolerance.GetThirdTolerance();
            double end = (double)(-num) * tolerance.GetThirdTolerance();
            return SliceRange(segments, start, tolerance.GetThirdTolerance(), end, tolerance.GetCategory(), minZ, maxZ);
        }

        private IList<DirectSegmentGraphic> SliceBounded(Segment3d[] segments, ToleranceSet tolerance, double minZ, double maxZ)
        {
            return SliceRange(segments, tolerance.GetFirstTolerance(), tolerance.GetThirdTolerance(), tolerance.GetSecondTolerance(), tolerance.GetCategory(), minZ, maxZ);
        }

        private IList<DirectSegmentGraphic> SliceRange(Segment3d[] segments, double start, double step, double end, BuiltInCategory category, double minZ, double maxZ)
        {
            // Only the lower bound is checked here; levels above maxZ are limited by the slot
            // count below.
            if (minZ > end)
            {
                return new List<DirectSegmentGraphic>();
            }
            // num is the truncated step index of minZ, and num2 adds three spare slots past maxZ.
            // For example, with start 0, step 1, minZ 2.5 and maxZ 4.2, num is 2 and num2 is 5, so
            // levels 2 through 6 are tried. Only levels that cross the triangle give segments.
            int num = (int)((minZ - start) / step);
            int num2 = 3 + (int)((maxZ - start) / step) - num;
            Segment3d[] array = new Segment3d[num2];
            int num3 = 0;
            for (int j = 0; j < num2; j++)
            {
                double level = start + (double)(num + j) * step;
                // Levels above end stop the loop. Levels below start are skipped, which happens
                // when minZ is below start and num is negative.
                if (!(level > end))
                {
                    if (!(level < start))
                    {
                        Segment3d? segment3d = IntersectTriangle(segments, level);
                        if (segment3d.HasValue)
                        {
                            // num3 never exceeds num2, so the array is always large enough.
                            array[num3] = segment3d.Value;
                            num3++;
                        }
                    }
                    continue;
                }
                break;
            }
            // The found segments are copied into an exactly sized result, or an empty list is
            // returned if none were found.
            if (num3 == 0)
            {
                return new List<DirectSegmentGraphic>();
            }
            DirectSegmentGraphic[] array2 = new DirectSegmentGraphic[num3];
            for (int k = 0; k < num3; k++)
            {
                array2[k] = new DirectSegmentGraphic(array[k], category);
            }
            return array2;
        }

        private IList<DirectSegmentGraphic> SliceSingle(Segment3d[] segments, ToleranceSet tolerance, double minZ, double maxZ)
        {
            double num = tolerance.GetFirstTolerance();
            // A level outside the widened height range yields nothing before any edge is tested.
            if (num < minZ || num > maxZ)
            {
                return new List<DirectSegmentGraphic>();
            }
            Segment3d? segment3d = IntersectTriangle(segments, num);
            if (!segment3d.HasValue)
            {
                return new List<DirectSegmentGraphic>();
            }
            return new List<DirectSegmentGraphic>
            {
                new DirectSegmentGraphic(segment3d.Value, tolerance.GetCategory())
            };
        }

        /// <summary>
        /// Keeps the first two crossing points, and the second must lie at least the margin away
        /// from the first. When the level passes exactly through a vertex, the two edges meeting
        /// there return the same point, so only one is counted and the third edge supplies the
        /// other end.
        /// </summary>
        private Segment3d? IntersectTriangle(Segment3d[] segments, double level)
        {
            Point3d first = default(Point3d);
            Point3d second = default(Point3d);
            int num = 0;
            for (int j = 0; j < segments.Length; j++)
            {
                Segment3d segment = segments[j];
                Point3d? point3d = IntersectSegment(segment, level);
                if (!point3d.HasValue)
                {
                    continue;
                }
                switch (num)
                {
                    case 0:
                        first = point3d.Value;
                        num = 1;
                        break;
                    default:
                        if (!(Point3d.Distance(first, point3d.Value) < 0.0032808398950131233))
                        {
                            second = point3d.Value;
                            num++;
                        }
                        break;
                }
                if (num == 2)
                {
                    break;
                }
            }
            if (num != 2)
            {
                return null;
            }
            // Both ends are raised by 0.01 in z, so the segment sits just above the triangle.
            Point3d point3d2 = new Point3d(0.0, 0.0, 0.01);
            return new Segment3d(first + point3d2, second + point3d2);
        }

        private Point3d? IntersectSegment(Segment3d segment, double level)
        {
            double z = segment.A.z;
            double z2 = segment.B.z;
            // Edges with almost no height change return null; the other edges supply the crossing
            // points.
            if (Math.Abs(z2 - z) < 1E-05)
            {
                return null;
            }
            // t is the fraction along the edge from A to B, with both ends included. For example,
            // A.z 0, B.z 4 and level 1 give t 0.25, a quarter of the way along the edge.
            double num = (level - z) / (z2 - z);
            if (num > 1.0 || num < 0.0)
            {
                return null;
            }
            return segment.A + (segment.B - segment.A) * num;
        }
    }
}
