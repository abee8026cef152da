using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Microsoft.Win32;
using prjImportTopo;
using Xunit;

namespace EnvLoader.Tests
{
    public class ImportTopoTests
    {
        private static ExternalCommandData Host(string version, Document doc) =>
            new ExternalCommandData(new UIApplication(new Application { VersionNumber = version }) { ActiveUIDocument = new UIDocument(doc) });

        // Where clImportTopo reads the kind of import.
        private static object ImportPointType() =>
            Registry.CurrentUser.OpenSubKey("Software\\MB_Revit2024\\ImportTopo").GetValue("ImportPointType");

        [Fact]
        public void ForkImportTopo_ChoosesAToposolidFrom2024AndASurfaceBefore_ThenTheImportRefusesWithoutALicence()
        {
            foreach (var (version, kind) in new[] { ("2024", "TopographyDirect"), ("2023", "Topography") })
            {
                string message = string.Empty;
                Assert.Throws<UnauthorizedAccessException>(() => new clForkImportTopo().Execute(Host(version, new Document()), ref message, new ElementSet()));
                Assert.Equal(kind, ImportPointType());
            }
        }

        [Fact]
        public void ForkInsertFamily_ChoosesPoints_TheFamiliesStandOnTheFirstLevelTurnedAboutTheOrigin()
        {
            var doc = new Document();
            var first = doc.AddElement(new Level { Elevation = 100 });
            doc.AddElement(new Level { Elevation = 3 });
            var basePoint = doc.AddElement(new BasePoint { Category = new Category(BuiltInCategory.OST_ProjectBasePoint) });
            basePoint.AddParameter(new Parameter(new InternalDefinition("Angle to True North", BuiltInParameter.BASEPOINT_ANGLETON_PARAM), StorageType.Double)).Set(Math.PI / 2);
            var symbol = doc.AddElement(new FamilySymbol { Name = "Oak", Family = doc.AddElement(new Family { Name = "Tree" }), Category = new Category(BuiltInCategory.OST_GenericModel) });
            string message = string.Empty;
            Assert.Throws<UnauthorizedAccessException>(() => new clForkInsertFamily().Execute(Host("2024", doc), ref message, new ElementSet()));
            Assert.Equal("Points", ImportPointType());

            // Behind the licence, as the import places the points read from the file: 2 ft added (the chosen level's height).
            using (var t = new Transaction(doc, "import"))
            {
                t.Start();
                new clImportTopo().InsFam(doc, null, symbol, new List<XYZ> { new XYZ(10, 0, 105), new XYZ(0, 5, 101) }, 2.0, XYZ.Zero);
                t.Commit();
            }

            Assert.True(symbol.IsActive);
            var placed = doc.Elements.OfType<FamilyInstance>().ToList();
            Assert.All(placed, f => Assert.Equal(first.Id, f.LevelId));
            // Heights above the first level (105 + 2 - 100), then a quarter turn about the origin.
            Assert.True(new XYZ(0, 10, 7).IsAlmostEqualTo(((LocationPoint)placed[0].Location).Point));
            Assert.True(new XYZ(-5, 0, 3).IsAlmostEqualTo(((LocationPoint)placed[1].Location).Point));
        }

        [Fact]
        public void Startup_AddsTheImportButtonOnItsOwnTab()
        {
            var app = new UIControlledApplication(new ControlledApplication());

            Assert.Equal(Result.Succeeded, new clImportTopo().OnStartup(app));

            var button = (PushButton)app.GetRibbonPanels("MB").Single(p => p.Name == "Import Topo").GetItems().Single();
            Assert.Equal("prjImportTopo.clImportTopo", button.ClassName);
            Assert.NotNull(button.LargeImage);
        }

        [Fact]
        public void StringToXYZ_ReadsTwoOrThreeFieldsWithoutUnitLetters_AndDropsABadLine()
        {
            var import = new clImportTopo();

            Assert.True(new XYZ(1.5, 2.25, 3).IsAlmostEqualTo(import.StringToXYZ("1.5,2.25,3")));
            Assert.True(new XYZ(10, 20, 0).IsAlmostEqualTo(import.StringToXYZ("'10m',\"20 m\"")));
            Assert.Null(import.StringToXYZ("1,2,high"));
            Assert.Null(import.StringToXYZ("east,2,3"));
            Assert.Null(import.StringToXYZ("12"));
        }

        [Fact]
        public void PointsEqualToTwoDecimalsAreOne_ThePlanComparisonIgnoresHeight()
        {
            var points = new List<XYZ> { new XYZ(1, 2, 3), new XYZ(1.001, 2.004, 3.002), new XYZ(1, 2, 3.5) };

            Assert.Equal(2, points.Distinct(new XYZComparer()).Count());
            Assert.True(new clImportTopo().XYZCompare(new XYZ(4, 5, 0), new XYZ(4, 5, 9)));
            Assert.False(new clImportTopo().XYZCompare(new XYZ(4, 5, 0), new XYZ(4, 5.001, 0)));
        }
    }
}
