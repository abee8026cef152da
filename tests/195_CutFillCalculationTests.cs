using System;
using System.Collections.Generic;
using System.Reflection;
using Autodesk.Revit.DB;
using Xunit;

namespace EnvLoader.Tests
{
    public class CutFillCalculationTests
    {
        // PolygonContainment is internal to the program; the test reaches it by name.
        private static bool IsInside(XYZ point, List<XYZ> outline) =>
            (bool)typeof(EnvParametersForToposolid.ParameterUtils.ParametersBL).Assembly.GetType("PolygonContainment")
                .GetMethod("IsInsidePoints", BindingFlags.Public | BindingFlags.Static)
                .Invoke(null, new object[] { point, outline });

        [Fact]
        public void PlanContainment_CountsOnlyPointsWithinTheOutline()
        {
            var square = new List<XYZ> { new XYZ(0, 0, 5), new XYZ(10, 0, 5), new XYZ(10, 10, 5), new XYZ(0, 10, 5) };
            Assert.True(IsInside(new XYZ(5, 5, -100), square));
            Assert.False(IsInside(new XYZ(15, 5, 0), square));
        }
    }
}
