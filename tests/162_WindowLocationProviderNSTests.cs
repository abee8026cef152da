using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using WindowLocationProviderNS;
using Xunit;

namespace EnvLoader.Tests
{
    public class WindowLocationProviderTests
    {
        private static UIApplication HostWithView(Rectangle viewWindow)
        {
            var doc = new Document();
            var view = doc.AddElement(new View());
            doc.ActiveView = view;
            var uidoc = new UIDocument(doc);
            uidoc.GetOpenUIViews()[0].WindowRectangle = viewWindow;
            ComponentManager.Ribbon.ActualHeight = 120;
            return new UIApplication(new Application()) { ActiveUIDocument = uidoc, MainWindowExtents = new Rectangle(100, 50, 1500, 900) };
        }

        [Fact]
        public void LocationLandsBelowTheRibbonBesideTheMainWindowCorner()
        {
            // Scale 1 (96 DPI): x = 100 + 20, y = 50 + ribbon 120 + 56.
            var point = WindowLocationProvider.GetLocationPoint(HostWithView(new Rectangle(400, 300, 1400, 880)));

            Assert.Equal(new System.Drawing.Point(120, 226), point);
        }

        [Fact]
        public void LocationFallsBackToTheMainWindowCornerWhenItWouldCoverAnOpenView()
        {
            // The view starts 30 pixels (the margin) right of the offset point.
            var point = WindowLocationProvider.GetLocationPoint(HostWithView(new Rectangle(150, 200, 1400, 880)));

            Assert.Equal(new System.Drawing.Point(100, 50), point);
        }
    }
}
