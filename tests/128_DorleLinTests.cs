using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using DorleLin.Common;
using Xunit;

namespace EnvLoader.Tests
{
    public class DorleLinTests
    {
        private static CurveArray Square(double from, double to, double z, bool clockwise)
        {
            var p = new[] { new XYZ(from, from, z), new XYZ(to, from, z), new XYZ(to, to, z), new XYZ(from, to, z) };
            if (clockwise)
                p = p.Reverse().ToArray();
            var curves = new CurveArray();
            for (int i = 0; i < 4; i++)
                curves.Append(Line.CreateBound(p[i], p[(i + 1) % 4]));
            return curves;
        }

        [Fact]
        public void SketchFactory_GivesTheHolesClockwiseFirst_ThenTheOutlinesCounterclockwise()
        {
            var doc = new Document();
            var floor = doc.AddElement(new Floor());
            var sketch = doc.AddElement(new Sketch { Category = new Category(BuiltInCategory.OST_Sketch), DependsOnId = floor.Id, SketchPlane = SketchPlane.Create(doc, Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, 3))) });
            sketch.Profile.Append(Square(0, 10, 3, clockwise: true));
            sketch.Profile.Append(Square(4, 6, 3, clockwise: false));

            List<List<Curve>> loops = new RevitHostObjectSketchFactory().Create(floor);

            Assert.Equal(2, loops.Count);
            Assert.False(CurveLoop.Create(loops[0]).IsCounterclockwise(XYZ.BasisZ));
            Assert.True(new XYZ(4, 4, 3).IsAlmostEqualTo(loops[0].SelectMany(c => new[] { c.GetEndPoint(0), c.GetEndPoint(1) }).OrderBy(p => p.X + p.Y).First()));
            Assert.True(CurveLoop.Create(loops[1]).IsCounterclockwise(XYZ.BasisZ));
        }

        [Fact]
        public void PointInPolygon_InsideOutsideAndAcrossAVertex()
        {
            var square = CurveLoop.Create(Square(0, 10, 0, clockwise: false).ToList());
            var pip = new PointInPolygon();

            Assert.True(pip.IsInside(new XYZ(5, 5, 0), square));
            Assert.False(pip.IsInside(new XYZ(15, 5, 0), square));
            // A ray from here to a corner passes through the opposite corner.
            Assert.True(pip.IsInside(new XYZ(3, 3, 0), square));
        }
    }
}
