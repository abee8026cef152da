/*
 * Turns a floor's top faces into contour lines grouped by elevation. Each top face is
 * triangulated, and every triangle is cut by the horizontal planes whose elevations the injected
 * elevations factory returns for that floor, step and base id. Each cut gives one segment. The
 * segments are grouped by exact elevation value, chained by the injected loop factory, and
 * converted to bound lines in one collection per elevation. The class keeps no state of its own
 * apart from the two injected factories.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace AI.RevitFloorIsogypsumGenerator.Entities.Isogypsums
{
    public class RevitIsogypsumCurvesFactory : IIsogypsumCurvesFactory
    {
        private readonly IIsogypsumElevationsFactory _elevationsFactory;
        private readonly IIsogypsumTriangleSectionLoopFactory _isogypsumTriangleSectionLoopFactory;
        private readonly double _loopTolerance = UnitUtils.ConvertToInternalUnits(50, UnitTypeId.Millimeters);

        public RevitIsogypsumCurvesFactory(IIsogypsumElevationsFactory elevationsFactory, IIsogypsumTriangleSectionLoopFactory isogypsumTriangleSectionLoopFactory)
        {
            _elevationsFactory = elevationsFactory;
            _isogypsumTriangleSectionLoopFactory = isogypsumTriangleSectionLoopFactory;
        }

        public IEnumerable<IsogypsumsCollection> CreateIsogypsums(HostObject floor, double step, string elevationBaseId)
        {
            // The whole chain runs eagerly because of ToList. Grouping is by exact double
            // equality, so segments from different triangles only join when the elevations factory
            // yields identical values.
            var collections = HostObjectUtils.GetTopFaces(floor)
                .Select(floor.GetGeometryObjectFromReference)
                .Cast<Face>()
                .Select(face => face.Triangulate())
                .SelectMany(mesh => Enumerable.Range(0, mesh.NumTriangles).Select(mesh.get_Triangle))
                .SelectMany(triangle => CreateIsogypsumTriangleSections(floor, triangle, step, elevationBaseId))
                .GroupBy(item => item.Elevation)
                .Select(group => CreateIsogypsumCollection(group, floor, group.Key))
                .ToList();

            return collections;
        }

        private IsogypsumsCollection CreateIsogypsumCollection(IEnumerable<IsogypsumTriangleSection> triangleSections, HostObject floor, double elevation)
        {
            // The loop factory is applied twice: first to the raw sections, then to that result
            // with 0.01 as the second argument. Every segment of every resulting loop becomes a
            // bound Line.
            var curves = _isogypsumTriangleSectionLoopFactory.Create(_isogypsumTriangleSectionLoopFactory.Create(triangleSections), 0.01).SelectMany(loop => loop.Select(lines => Line.CreateBound(lines.StartPoint, lines.EndPoint))).ToList<Curve>();
            var isogypsum = new IsogypsumsCollection(curves, elevation);
            return isogypsum;
        }


        private IEnumerable<IsogypsumTriangleSection> CreateIsogypsumTriangleSections(HostObject floor, MeshTriangle triangle, double step, string elevationBaseId)
        {
            // Triangles that the plane misses, or only touches at a point, yield null and are
            // dropped here.
            var triangles = _elevationsFactory.CreateIsogypsumElevations(floor, triangle, step, elevationBaseId)
                .Select(elevation => GetIsogypsumTriangleSection(triangle, elevation))
                .Where(item => item != null);

            return triangles;
        }

        private static IsogypsumTriangleSection GetIsogypsumTriangleSection(MeshTriangle triangle, double elevation)
        {
            var pointList = Enumerable.Range(0, 3)
                .Select(triangle.get_Vertex)
                .ToList();
            // Vertices within 0.00001 of the elevation count as lying on the plane.
            var cutPoints = pointList
                .Where(p => System.Math.Abs(p.Z - elevation) < 0.00001)
                .ToList();
            // A triangle lying flat in the plane has no single section segment, so it contributes
            // nothing.
            if (cutPoints.Count == 3)
            {
                return null;
            }

            // Two vertices on the plane means that edge is the section itself.
            if (cutPoints.Count == 2)
            {
                return new IsogypsumTriangleSection(cutPoints.First(), cutPoints.Last());
            }

            // Each edge gives a crossing point or null. When a vertex lies exactly on the plane,
            // both edges touching it return that vertex, and Distinct collapses the duplicate.
            var calculated = new[]
                {
                    CalculateHorizontalIntersection(pointList[0], pointList[1], elevation),
                    CalculateHorizontalIntersection(pointList[1], pointList[2], elevation),
                    CalculateHorizontalIntersection(pointList[2], pointList[0], elevation)
                }.Where(p => p != null) // intersection
                .Distinct(new PointDistanceComparer(0.00001)) // remove duplicates
                .ToList();

            // For example, a triangle touching the plane at one vertex, with the other two
            // vertices above it, leaves a single point, so there is no segment.
            if (calculated.Count < 2)
            {
                return null;
            }

            return new IsogypsumTriangleSection(calculated.First(), calculated.Last());
        }

        private static XYZ CalculateHorizontalIntersection(XYZ a, XYZ b, double elevation)
        {
            // Math.Sign is 0 for a point exactly on the plane. Any edge that passes this check
            // therefore has distinct Z values, so the division below cannot be by zero.
            if (System.Math.Sign(a.Z - elevation) == System.Math.Sign(b.Z - elevation))
                return null;

            // Linear interpolation along the edge: a.Z=0, b.Z=2 and elevation 1 give a +
            // 0.5*(b-a), the midpoint.
            var p = a + (elevation - a.Z) / (b.Z - a.Z) * (b - a);
            return p;
        }
    }
}
