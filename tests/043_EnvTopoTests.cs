using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using EnvTopo.Entities.TrianglesVisualiserNS;
using EnvTopo.GeometryEntities;
using EnvTopo.GeometryEntities.ResultingSurfaceIoC.Utils;
using EnvTopo.Tools;
using Xunit;

namespace EnvLoader.Tests
{
    public class EnvTopoTests
    {
        private static List<Line> Polygon(params XYZ[] points) =>
            points.Select((p, i) => Line.CreateBound(p, points[(i + 1) % points.Length])).ToList();

        private static EnvLine L(double x1, double y1, double x2, double y2) =>
            new EnvLine(new EnvPoint(x1, y1, 0), new EnvPoint(x2, y2, 0));

        // The ear clipper takes its outline clockwise (a convex corner turns right).
        [Fact]
        public void EnvMesh_FromAPolygon_IsEarClippedIntoTriangles_WhoseOutlineIsItsOnlyBorder()
        {
            var mesh = new EnvMesh(Polygon(new XYZ(0, 0, 0), new XYZ(0, 10, 0), new XYZ(10, 10, 0), new XYZ(10, 0, 0)), 0.01);

            Assert.Equal(2, mesh.CreateMesh().NumTriangles);
            var loop = Assert.Single(mesh.GetBorders());
            Assert.Equal(4, loop.Count);
            Assert.True(mesh.IsPointInside(new XYZ(2, 7, 0)));
            Assert.False(mesh.IsPointInside(new XYZ(15, 5, 0)));
        }

        [Fact]
        public void EnvMesh_Points_AreKeptByItsPieces_AndGoWithAPointDeletedWithoutFilling()
        {
            var mesh = new EnvMesh(Polygon(new XYZ(0, 0, 0), new XYZ(0, 10, 0), new XYZ(10, 10, 0), new XYZ(10, 0, 0)), 0.01);

            var piece = Assert.Single(mesh.Divide(16));
            Assert.Equal(4, piece.CollectGeomObjects().OfType<Point>().Count());
            mesh.DeletePointsWithoutFilling(new List<XYZ> { new XYZ(0, 0, 0) });
            Assert.Equal(3, mesh.CollectGeomObjects().OfType<Point>().Count());
        }

        [Fact]
        public void EnvMesh_SlopedSurface_DrawsItsContoursAtEachStep_AFlatOneNone()
        {
            var sloped = new EnvMesh(Polygon(new XYZ(0, 0, 0), new XYZ(0, 10, 1), new XYZ(10, 10, 1), new XYZ(10, 0, 0)), 0.01);
            var flat = new EnvMesh(Polygon(new XYZ(0, 0, 0.5), new XYZ(0, 10, 0.5), new XYZ(10, 10, 0.5), new XYZ(10, 0, 0.5)), 0.01);

            var contours = sloped.CollectGeomObjects().OfType<Line>().ToList();
            Assert.NotEmpty(contours);
            // Each contour lies level, at a multiple of the 0.2 step lifted by the contour offset.
            foreach (var line in contours)
            {
                Assert.Equal(line.GetEndPoint(0).Z, line.GetEndPoint(1).Z, 6);
                var level = line.GetEndPoint(0).Z - 0.03280839895013123;
                Assert.Equal(0, level / 0.2 - System.Math.Round(level / 0.2), 6);
            }
            Assert.Contains(contours, l => System.Math.Abs(l.GetEndPoint(0).Z - 0.03280839895013123 - 0.4) < 1e-6);
            Assert.Empty(flat.CollectGeomObjects().OfType<Line>());
        }

        // Each triangle is drawn as a shape named by the triangle's number.
        [Fact]
        public void TrianglesVisualiser_DrawsEachTriangle_AsAShapeNamedByItsId()
        {
            var doc = new Document();
            var points = new[] { new EnvPoint(0, 0, 0), new EnvPoint(10, 0, 1), new EnvPoint(0, 10, 2) }
                .Select((p, i) => new MeshPoint(p, (uint)i, 0.01)).ToList();
            var triangle = new EnvTopo.GeometryEntities.MeshTriangle(points, new EnvMesh(0.01));
            var visualiser = new TrianglesVisualiser();
            visualiser.Init(doc);

            visualiser.Visualise(new List<EnvTopo.GeometryEntities.MeshTriangle> { triangle });

            var shape = Assert.Single(new FilteredElementCollector(doc).OfClass(typeof(DirectShape)).Cast<DirectShape>());
            Assert.Equal(triangle.Id.ToString(), shape.Name);
        }

        [Fact]
        public void OrderCurvesEnvLine_ChainsTouchingLines_TurningTheOnesThatPointBackwards()
        {
            var lines = new List<EnvLine> { L(0, 0, 1, 0), L(1, 1, 1, 0), L(1, 1, 0, 1), L(0, 0, 0, 1), L(5, 5, 6, 5) };

            var chains = new GeomUtils().OrderCurvesEnvLine(lines);

            Assert.Equal(2, chains.Count);
            var loop = chains.Single(c => c.Count == 4);
            for (var i = 0; i < loop.Count - 1; i++)
                Assert.True(loop[i].GetEndPoint(1).DistanceTo(loop[i + 1].GetEndPoint(0)) < 1e-9);
            Assert.Single(chains.Single(c => c.Count == 1));
        }

        [Fact]
        public void DefineRotation_TellsACounterClockwiseLoopFromAClockwiseOne()
        {
            var ccw = new List<EnvLine> { L(0, 0, 1, 0), L(1, 0, 1, 1), L(1, 1, 0, 1), L(0, 1, 0, 0) };
            var cw = ccw.Select(l => l.CreateReversed()).Reverse().ToList();

            Assert.Equal(Rotation.CounterClockwise, new GeomUtils().DefineRotation(ccw));
            Assert.Equal(Rotation.Clockwise, new GeomUtils().DefineRotation(cw));
        }
    }
}
