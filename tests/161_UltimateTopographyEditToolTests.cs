using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.Compareres;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.TestCommandsNS;
using Xunit;

namespace EnvLoader.Tests
{
    public class UltimateTopographyEditToolTests
    {
        [Fact]
        public void TestCommand_HandsTheDocumentToTheImportListStarter_WhichStopsWithoutLevels()
        {
            var doc = new Document();
            var uiapp = new UIApplication(doc.Application) { ActiveUIDocument = new UIDocument(doc) };
            var message = string.Empty;

            var result = new TestCommand().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet());

            Assert.Equal(Result.Succeeded, result);
        }

        [Fact]
        public void MultiLangManager_BeforeInit_GivesTheEmptyDefault_AfterInitTheTranslatorsTextForTheKeyName()
        {
            var manager = new MultiLangManager();

            Assert.Equal(string.Empty, manager.GetValue(MultiLangKey.TitleMainWindow));
            manager.Init();
            // No language file here: the translator gives the key's name back, which is not blank.
            Assert.Equal("TitleMainWindow", manager.GetValue(MultiLangKey.TitleMainWindow));
        }

        [Fact]
        public void XYZComparer_MergesPointsWithinToleranceOnEitherSideOfAWholeUnit()
        {
            var points = new[] { new XYZ(0.999, 2, 0), new XYZ(1.001, 2, 0), new XYZ(3, 2, 0) };

            Assert.Equal(2, points.Distinct(new XYZComparer(0.01)).Count());
        }
    }
}
