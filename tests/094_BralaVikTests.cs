using BralaVik.Common;
using BralaVik.Curves.Spirals;
using BralaVik.Curves.Spirals.InscribedCurves;
using g3;
using Xunit;

namespace EnvLoader.Tests
{
    public class BralaVikTests
    {
        private static void Near(Vector2d expected, Vector2d actual) => Assert.True(expected.Distance(actual) < 1e-9, $"{expected} / {actual}");

        [Fact]
        public void HermiteSpline_PassesThroughItsPoints_WithHalfDifferenceTangents_AndMeasuresItsLength()
        {
            var spline = new HermiteSpline2d(new[] { new Vector2d(0, 0), new Vector2d(2, 0), new Vector2d(4, 2) });

            Near(new Vector2d(2, 1), spline.Tangents[1]);
            Near(new Vector2d(2, 2), spline.Tangents[2]);
            Near(new Vector2d(0, 0), spline.SampleT(0));
            Near(new Vector2d(2, 0), spline.SampleT(0.5));
            Near(new Vector2d(4, 2), spline.SampleT(1));
            Assert.Equal(1, spline.TangentT(0).Length, 9);
            var straight = new HermiteSpline2d(new[] { new Vector2d(0, 0), new Vector2d(1, 0), new Vector2d(2, 0) });
            Assert.Equal(2, straight.ArcLength, 6);
            Near(new Vector2d(0.5, 0), straight.SampleArcLength(0.5));
        }

        [Fact]
        public void HermiteSpline_Transform_MovesPointsButOnlyTurnsTangents_AndReverseRunsItBackwards()
        {
            var spline = new HermiteSpline2d(new[] { new Vector2d(0, 0), new Vector2d(1, 0) });

            spline.Transform(new TransformSequence2().Translation(new Vector2d(5, 5)).RotationRad(System.Math.PI / 2, new Vector2d(5, 5)));
            spline.Reverse();

            Near(new Vector2d(5, 6), spline.SampleT(0));
            Near(new Vector2d(5, 5), spline.SampleT(1));
            Near(new Vector2d(0, -1), spline.Tangents[0]);
        }

        [Fact]
        public void InscribedOptions_KeepLengthsWithoutSign_AndTheReversedRunSwapsEntryAndExit()
        {
            var options = new InscribedCreationOptions(SpiralType.Clothoid, -100, -30, 50) { CreateSpiralOut = false };

            var reversed = options.CreateReversed();

            Assert.Equal((100.0, 30.0, 50.0), (options.Radius, options.SpiralLengthIn, options.SpiralLengthOut));
            Assert.Equal((50.0, 30.0), (reversed.SpiralLengthIn, reversed.SpiralLengthOut));
            Assert.Equal((false, true, true), (reversed.CreateSpiralIn, reversed.CreateSpiralOut, reversed.CreateArc));
        }
    }
}
