using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Extrapolator;
using Extrapolator.Calc;
using Xunit;

namespace EnvLoader.Tests
{
    public class ExtrapolatorTests
    {
        /// <summary>A 3 x 3 grid of vertices over [0,10] x [0,10], heights from the given plane.</summary>
        private static Mesh Terrain(Func<double, double, double> height)
        {
            var vertices = new List<XYZ>();
            for (var j = 0; j < 3; j++)
                for (var i = 0; i < 3; i++)
                    vertices.Add(new XYZ(i * 5, j * 5, height(i * 5, j * 5)));
            var triangles = new List<(int, int, int)>();
            for (var j = 0; j < 2; j++)
                for (var i = 0; i < 2; i++)
                {
                    var a = j * 3 + i;
                    triangles.Add((a, a + 1, a + 4));
                    triangles.Add((a, a + 4, a + 3));
                }
            return new Mesh(vertices, triangles);
        }

        [Fact]
        public void CheckPoints_OutsideAFlatTerrain_TakeItsHeight_KeepTheirPlanPosition_AndComeOnce()
        {
            var checkPoints = new List<XYZ> { new XYZ(15, 5, 0), new XYZ(-3, 2, 0), new XYZ(15, 5, 0) };

            var result = new ExtrapolateSurface(new List<Mesh> { Terrain((x, y) => 4) }, checkPoints).CalculateExtrapolatedPoints();

            Assert.Equal(new[] { (15.0, 5.0), (-3.0, 2.0) }, result.Select(p => (p.X, p.Y)).ToArray());
            Assert.All(result, p => Assert.Equal(4, p.Z, 9));
        }

        [Fact]
        public void CheckPoints_BeyondTheHighEdgeOfASlope_RiseAboveIt_AndBeyondTheLowEdgeFallBelow()
        {
            var terrain = Terrain((x, y) => x / 2);

            var result = new ExtrapolateSurface(new List<Mesh> { terrain }, new List<XYZ> { new XYZ(14, 5, 0), new XYZ(-4, 5, 0) }).CalculateExtrapolatedPoints();

            Assert.True(result[0].Z > 5, $"{result[0].Z}");
            Assert.True(result[1].Z < 0, $"{result[1].Z}");
        }

        [Fact]
        public void Boundary_IsSampledAtLinePointsStepsPerSide_WithSharedCornersOnce_AndWeighted()
        {
            var corners = new[] { new XYZ(-2, -2, 0), new XYZ(12, -2, 0), new XYZ(12, 12, 0), new XYZ(-2, 12, 0) };
            var boundary = CurveLoop.Create(Enumerable.Range(0, 4).Select(i => (Curve)Line.CreateBound(corners[i], corners[(i + 1) % 4])).ToList());

            var result = new ExtrapolateSurface(Terrain((x, y) => 4), boundary, ExtrapolateSurface.ExtrapolationMethod.Weight).CalculateExtrapolatedPoints();

            Assert.Equal(20, result.Count);
            Assert.Contains(result, p => Math.Abs(p.X - 0.8) < 1e-9 && p.Y == -2);
            Assert.All(result, p => Assert.Equal(4, p.Z, 9));
        }

        [Fact]
        public void RTreeXYZComparer_KeepsTheFirstOfClosePoints_FlatModeIgnoresHeight_AndNearestStaysWithinTolerance()
        {
            var comparer = new RTreeXYZComparer();
            var points = new List<XYZ> { new XYZ(0, 0, 0), new XYZ(0.05, 0, 0), null, new XYZ(0, 0, 9), new XYZ(1, 0, 0) };

            Assert.Equal(3, comparer.InitialiseAndDistinct(points, 0.1, false).Count);
            Assert.Equal(new[] { 0.0, 1.0 }, comparer.InitialiseAndDistinct(points, 0.1, true).Select(p => p.X).ToArray());
            Assert.Equal(1, comparer.Nearest(new XYZ(0.95, 0, 0), 0.1).X);
            Assert.Null(comparer.Nearest(new XYZ(0.5, 0, 0), 0.1));
            Assert.Equal(new[] { -0.1, -0.1 }, new[] { comparer.GetFlatRectanglePoints()[0].X, comparer.GetFlatRectanglePoints()[0].Y }.Select(v => Math.Round(v, 6)).ToArray());
        }

        [Fact]
        public void Estimators_WeighByInverseDistance_AndIdwUsesOnlyTheNearestSamples()
        {
            var samples = new double[,] { { 1, 0, 10 }, { 3, 0, 20 }, { 100, 0, 1000 } };

            Assert.Equal(10 * 0.75 + 20 * 0.25, Extrapolations.surfaceWeightsInterpolation(new double[,] { { 1, 0, 10 }, { 3, 0, 20 } }, 0, 0), 9);
            Assert.Equal((10 / 1.0 + 20 / 9.0) / (1 + 1 / 9.0), Extrapolations.KrigingIDW(samples, 0, 0, 2, 2), 9);
        }

        [Fact]
        public void Estimators_AtASample_GiveItsHeight()
        {
            var samples = new double[,] { { 1, 0, 10 }, { 3, 0, 20 } };

            Assert.Equal(10, Extrapolations.surfaceWeightsInterpolation(samples, 1, 0), 9);
            Assert.Equal(10, Extrapolations.KrigingInterpolation(samples, 1, 0), 9);
            Assert.Equal(20, Extrapolations.KrigingIDW(samples, 3, 0, 2, 2), 9);
        }

        [Fact]
        public void PointsOnACurve_KeepEveryStepthTessellationPoint_OrInterpolateTheEndsWhenTooFew()
        {
            var line = Line.CreateBound(XYZ.Zero, new XYZ(4, 0, 0));
            var arc = Arc.Create(new XYZ(1, 0, 0), new XYZ(-1, 0, 0), new XYZ(0, 1, 0));

            var onArc = ConvertCoordinates.GetPointsOnCurve(arc, 3);

            Assert.Equal(new[] { 0.0, 1, 2, 3, 4 }, ConvertCoordinates.GetPointsOnCurve(line, 4).Select(p => p.X).ToArray());
            Assert.Equal(3, onArc.Count);
            Assert.DoesNotContain(onArc, p => p.IsAlmostEqualTo(arc.GetEndPoint(0)) || p.IsAlmostEqualTo(arc.GetEndPoint(1)));
        }
    }
}
