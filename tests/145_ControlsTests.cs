using System;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.GlobalNS;
using Xunit;

namespace EnvLoader.Tests
{
    // 145_Controls holds no command, application or handler that is in the build (its tool waits for 178_CurveDrawerNS: README);
    // these are the rules of its classes that are in.
    public class ControlsTests
    {
        [Fact]
        public void ElevationComparer_TakesPointsOfOneElevationWithinTheToleranceAsOne_WhateverTheirPlace()
        {
            var comparer = new ElevationComparer(0.01);
            var points = new[] { (new XYZ(0, 0, 0), 12.0), (new XYZ(5, 5, 0), 12.005), (new XYZ(0, 0, 0), 19.0) };

            var distinct = points.Distinct(comparer).ToList();

            Assert.Equal(new[] { 12.0, 19.0 }, distinct.Select(p => p.Item2));
        }
    }
}
