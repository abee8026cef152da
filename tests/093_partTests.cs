using System;
using Autodesk.Revit.DB;
using Xunit;

namespace EnvLoader.Tests
{
    // 093: iCurve, the curve helper the wall tools join and offset their curves with.
    public class ICurveTests
    {
        private static iCurve HalfEllipse(XYZ center, double radiusX, double radiusY, double start) =>
            new iCurve(Ellipse.CreateCurve(center, radiusX, radiusY, XYZ.BasisX, XYZ.BasisY, start, start + Math.PI));

        // Two halves of one ellipse join into it; halves of two different ellipses that touch do not join.
        [Fact]
        public void JoinTouchedEndCurve_JoinsOnlyPiecesOfTheSameEllipse()
        {
            var upper = HalfEllipse(XYZ.Zero, 10, 5, 0);

            Assert.NotNull(upper.JoinTouchedEndCurve(HalfEllipse(XYZ.Zero, 10, 5, Math.PI)));
            Assert.Null(upper.JoinTouchedEndCurve(HalfEllipse(new XYZ(-5, 0, 0), 5, 2, Math.PI)));
        }

        // A line offset by a distance and by its negative lands on opposite sides.
        [Fact]
        public void CreateSunOffset_OfALine_KeepsTheSignOfTheDistance()
        {
            var line = new iCurve(Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)));

            Assert.Equal(-2, line.CreateSunOffset(2).GetEndPoint(0).Y, 9);
            Assert.Equal(2, line.CreateSunOffset(-2).GetEndPoint(0).Y, 9);
        }
    }
}
