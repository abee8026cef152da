using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DistanceBetweenPoints;
using DistanceBetweenPoints.Common;
using DistanceBetweenPoints.Model;
using Xunit;

namespace EnvLoader.Tests
{
    [Collection("Host idle events and cut/fill")] // the tool keeps its mode in a static field (Data.Mode)
    public class DistanceViewModelTests
    {
        private static ViewModel Window(Document doc)
        {
            var handler = new RequestHandler();
            return new ViewModel(new UIDocument(doc), ExternalEvent.Create(handler), handler, null);
        }

        [Fact]
        public void Distance_ShowsTheLegsInTheProjectUnitWhoseSymbolIsInTheCaption_AndAddsUpUntilTheModeChanges()
        {
            var doc = new Document();
            var metres = new FormatOptions(UnitTypeId.Meters, 0.01);
            metres.SetSymbolTypeId(SymbolTypeId.Meter);
            doc.GetUnits().SetFormatOptions(SpecTypeId.Length, metres);
            var window = Window(doc);

            window.CalculateDistanceBPoints(XYZ.Zero, new XYZ(3, 0, 4));

            Assert.EndsWith(" (m)", window.MainLabelText);
            Assert.Equal("1.52 ", window.StringDistance);       // 5 ft
            Assert.Equal("1.22 ", window.StringVertDistance);   // 4 ft
            Assert.Equal("0.91 ", window.StringHorDistance);    // 3 ft
            window.CalculateDistanceBPoints(new XYZ(3, 0, 4), new XYZ(3, 0, 0));
            Assert.Equal("2.74 ", window.StringTotalLength);    // 9 ft

            window.IsChainModeOn = true;

            Assert.Equal(Mode.Chain, Data.Mode);
            Assert.Equal(string.Empty, window.StringTotalLength);
            window.CalculateDistanceBPoints(XYZ.Zero, new XYZ(3, 0, 4));
            Assert.Equal("1.52 ", window.StringTotalLength);
        }

        [Fact]
        public void Distance_WithoutAUnitSymbolTheValuesAndCaptionAreAsFormatted()
        {
            var window = Window(new Document());

            window.CalculateDistanceBPoints(XYZ.Zero, new XYZ(0, 2.5, 0));

            Assert.DoesNotContain("(", window.MainLabelText);
            Assert.Equal("2.5", window.StringDistance.Substring(0, 3));
            Assert.Equal("0", window.StringVertDistance.Substring(0, 1));
        }
    }
}
