using System.Collections.Generic;
using System.Windows;
using Terracing.CurveFunctions.Simplification;
using Xunit;

namespace EnvLoader.Tests
{
    public class SimplifierTests
    {
        [Fact]
        public void Simplify_DropsPointsWithinToleranceOfTheLine_KeepsACornerBeyondIt()
        {
            var points = new List<Point> { new Point(0, 0), new Point(5, 0.05), new Point(10, 0), new Point(10, 5), new Point(10.05, 10), new Point(20, 10) };

            Assert.Equal(new[] { new Point(0, 0), new Point(10, 0), new Point(10.05, 10), new Point(20, 10) }, SimplificationHelpers.Simplify(points, (a, b) => a == b, p => p.X, p => p.Y, 0.1, true));
        }
    }
}
