using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PointCloudAnalyzer.DB;
using PointCloudAnalyzer.Geometry;
using Xunit;

namespace EnvLoader.Tests
{
    // 082_PointCloudAnalyzer: its application, and the pieces of the tool that stand without its analysis engine.
    public class PointCloudAnalyzerTests
    {
        [Fact]
        public void ApplicationStartsAndStopsWithNothingToSetUp()
        {
            var application = new UIControlledApplication();
            var app = new TopographyFromPointCloudApp();

            Assert.Equal(Result.Succeeded, app.OnStartup(application));
            Assert.Equal(Result.Succeeded, app.OnShutdown(application));
        }

        [Fact]
        public void PolygonContainsPointsInsideAConcaveOutlineInEitherWinding()
        {
            // An L from (0, 0) to (2, 2) without its top-right square.
            var outline = new List<XYZ> { new XYZ(0, 0, 0), new XYZ(2, 0, 0), new XYZ(2, 1, 0), new XYZ(1, 1, 0), new XYZ(1, 2, 0), new XYZ(0, 2, 0) };
            var reversed = new List<XYZ>(outline);
            reversed.Reverse();

            foreach (var polygon in new[] { outline, reversed })
            {
                Assert.True(PolygonFunctions.PolygonContains(new XYZ(0.5, 1.5, 7), polygon));
                Assert.True(PolygonFunctions.PolygonContains(new XYZ(1.5, 0.5, 0), polygon));
                Assert.False(PolygonFunctions.PolygonContains(new XYZ(1.5, 1.5, 0), polygon));
                Assert.False(PolygonFunctions.PolygonContains(new XYZ(3, 0.5, 0), polygon));
            }

            Assert.False(PolygonFunctions.PolygonContains(XYZ.Zero, new List<XYZ> { XYZ.Zero, XYZ.BasisX }));
        }
    }
}
