using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ConvertModelLinesToSurface;
using Xunit;

namespace EnvLoader.Tests
{
    public class ConvertModelLinesToSurfaceTests
    {
        private static ModelLine Line(Document doc, XYZ start, XYZ end) =>
            doc.AddElement(new ModelLine { GeometryCurve = Autodesk.Revit.DB.Line.CreateBound(start, end) });

        [Fact]
        public void Command_StopsAtTheLicenceRefusal()
        {
            var doc = new Document();
            var uiapp = new UIApplication(new Application()) { ActiveUIDocument = new UIDocument(doc) };
            var message = string.Empty;
            var count = doc.Elements.Count();

            Assert.Throws<System.UnauthorizedAccessException>(() =>
                new ConvertModelLinesToSurface.ConvertModelLinesToSurface().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
            Assert.Equal(count, doc.Elements.Count());
        }

        [Fact]
        public void StraightLines_GiveTheirEndsAndEvenDivisions_ASharedEndOnce()
        {
            // As the command gathers them: every line's two ends, then its divisions (30 parts), then repeats dropped.
            var doc = new Document();
            var lines = new List<ModelLine> { Line(doc, new XYZ(0, 0, 0), new XYZ(30, 0, 3)), Line(doc, new XYZ(30, 0, 3), new XYZ(30, 30, 3)) };
            var dots = lines.SelectMany(l => new[] { l.GeometryCurve.GetEndPoint(0), l.GeometryCurve.GetEndPoint(1) }).ToList();
            foreach (var line in lines)
                dots.AddRange(modLines.grDots(line, 30));

            var kept = modLines.delDots(dots);

            Assert.Equal(4 + 2 * 29, dots.Count);
            Assert.Equal(dots.Count - 1, kept.Count);
            Assert.Equal(new[] { dots[0], dots[1], dots[3] }, kept.Take(3));
            Assert.True(new XYZ(1, 0, 0.1).IsAlmostEqualTo(kept[3]));
            Assert.True(new XYZ(29, 0, 2.9).IsAlmostEqualTo(kept[31]));
        }
    }
}
