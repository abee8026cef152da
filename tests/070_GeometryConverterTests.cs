using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using GeometryConverter;
using GeometryConverter.Geometry;
using GeometryConverter.MeshFunctions;
using Xunit;
using Converter = GeometryConverter.GeometryConverter;

namespace EnvLoader.Tests
{
    public class GeometryConverterTests
    {
        private static CurveLoop Polygon(params XYZ[] corners) =>
            CurveLoop.Create(Enumerable.Range(0, corners.Length).Select(i => (Curve)Line.CreateBound(corners[i], corners[(i + 1) % corners.Length])).ToList());

        /// <summary>A box of the given plan corners from z0 up by height.</summary>
        private static Solid Box(double z0, double height, params XYZ[] plan) =>
            GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { Polygon(plan.Select(p => new XYZ(p.X, p.Y, z0)).ToArray()) }, XYZ.BasisZ, height);

        [Fact]
        public void TryCreateFloor_FromABox_DrawsItsFootprint_WithTheTopOffsetFromTheLevel()
        {
            var doc = new Document();
            var level = Level.Create(doc, 1);
            var floorType = doc.AddElement(new FloorType());
            var box = Box(2, 1, new XYZ(0, 0, 0), new XYZ(10, 0, 0), new XYZ(10, 4, 0), new XYZ(0, 4, 0));

            // A closed solid is not a sheet: no points are drawn, so no progress bar is needed.
            var floor = new Converter(doc, box).TryCreateFloor(floorType, level, null);

            Assert.NotNull(floor);
            var corners = floor.Profile.Single().Select(c => c.GetEndPoint(0)).ToList();
            Assert.Equal(40, corners.Max(p => p.X) * corners.Max(p => p.Y) - corners.Min(p => p.X) * corners.Min(p => p.Y), 6);
            Assert.Equal(2, floor.get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM).AsDouble(), 6);
        }

        [Fact]
        public void TryCreateWall_RunsAlongTheLongSideOfAnObliqueBox_ThroughTheMiddleOfItsThickness()
        {
            var doc = new Document();
            var level = Level.Create(doc, 10);
            var wallType = doc.AddElement(new WallType { Name = "Generic 200", Width = 0.5 });
            XYZ along = new XYZ(Math.Cos(0.5), Math.Sin(0.5), 0), across = new XYZ(-Math.Sin(0.5), Math.Cos(0.5), 0);
            var box = Box(12, 10, XYZ.Zero, along * 10, along * 10 + across * 0.5, across * 0.5);

            var wall = new Converter(doc, box).TryCreateWall(wallType, level);

            var line = (Line)((LocationCurve)wall.Location).Curve;
            // The stand-in's extruded box keeps its corners to the hundredth.
            Assert.Equal(10, line.Length, 2);
            Assert.Equal(0, Math.Abs(line.Direction.CrossProduct(along).Z), 2);
            Assert.True(line.Evaluate(0.5, true).IsAlmostEqualTo(along * 5 + across * 0.25, 0.01), $"{line.Evaluate(0.5, true)}");
            Assert.Equal(10, wall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsDouble(), 6);
            Assert.Equal(2, wall.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).AsDouble(), 6);
        }

        [Fact]
        public void OnlyASolidOrMesh_IsRecognised_AndWithoutItNothingIsMade()
        {
            var doc = new Document();
            var converter = new Converter(doc, Line.CreateBound(XYZ.Zero, XYZ.BasisX));

            Assert.False(converter.PossibleToRecognizeGeometry);
            Assert.Null(converter.GetProfile(Level.Create(doc, 0)));
            Assert.Null(converter.TryCreateWall(doc.AddElement(new WallType()), Level.Create(doc, 0)));
        }

        [Fact]
        public void FailuresHandler_RollsBackOnAnInaccurateSketchLine_AndLetsOtherFailuresThrough()
        {
            var doc = new Document();
            doc.Application.FailuresProcessing += Failures.FailuresProcessingHandler;
            if (FailureDefinition.Find(BuiltInFailures.InaccurateFailures.InaccurateSketchLine) == null)
                FailureDefinition.CreateFailureDefinition(BuiltInFailures.InaccurateFailures.InaccurateSketchLine, FailureSeverity.Error, "inaccurate");
            if (FailureDefinition.Find(BuiltInFailures.OverlapFailures.CurvesOverlap) == null)
                FailureDefinition.CreateFailureDefinition(BuiltInFailures.OverlapFailures.CurvesOverlap, FailureSeverity.Warning, "overlap");

            TransactionStatus Commit(FailureDefinitionId failure)
            {
                using (var t = new Transaction(doc, "floor"))
                {
                    t.Start();
                    doc.PostFailure(new FailureMessage(failure));
                    return t.Commit();
                }
            }

            Assert.Equal(TransactionStatus.RolledBack, Commit(BuiltInFailures.InaccurateFailures.InaccurateSketchLine));
            Assert.Equal(TransactionStatus.Committed, Commit(BuiltInFailures.OverlapFailures.CurvesOverlap));
        }

        [Fact]
        public void MeshBoundaries_TraceTheOpenBorderOfAFlatMesh_OnTheGroundPlane()
        {
            var doc = new Document();
            var vertices = new List<XYZ>();
            for (var j = 0; j < 3; j++)
                for (var i = 0; i < 3; i++)
                    vertices.Add(new XYZ(i * 5, j * 5, 7));
            var triangles = new List<(int, int, int)>();
            foreach (var a in new[] { 0, 1, 3, 4 })
            {
                triangles.Add((a, a + 1, a + 4));
                triangles.Add((a, a + 4, a + 3));
            }

            var boundaries = new MeshBoundaries(doc, new Mesh(vertices, triangles)).FlatBoundaries;

            var loop = Assert.Single(boundaries);
            Assert.Equal(40, loop.GetExactLength(), 6);
            Assert.All(loop, c => Assert.Equal(0, c.GetEndPoint(0).Z));
        }

        [Fact]
        public void CurveLoops_AreChainedFromShuffledCurves_ReversingThoseThatRunBackwards()
        {
            var square = Polygon(XYZ.Zero, new XYZ(4, 0, 0), new XYZ(4, 4, 0), new XYZ(0, 4, 0)).ToList();
            var curves = new List<Curve> { square[0], square[2], square[1].CreateReversed(), square[3] };

            var sorted = CurveFunctions.SortCurvesContiguous(curves);
            var loop = CurveFunctions.CreateCurveLoops(sorted.ToList()).Single();

            Assert.False(loop.IsOpen());
            Assert.Equal(16, loop.GetExactLength(), 9);
            Assert.True(sorted[1].GetEndPoint(0).IsAlmostEqualTo(sorted[0].GetEndPoint(1)));
        }
    }
}
