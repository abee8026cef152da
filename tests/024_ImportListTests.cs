using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ImportList.Commands;
using Xunit;

namespace EnvLoader.Tests
{
    public class ImportListTests
    {
        [Fact]
        public void Command_StopsAtTheLicenceRefusal_TheStarterRefusesAProjectWithoutLevels()
        {
            var doc = new Document();
            var uiapp = new UIApplication(doc.Application) { ActiveUIDocument = new UIDocument(doc) };
            var message = string.Empty;

            Assert.Throws<UnauthorizedAccessException>(() =>
                new ImportListCommand().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));

            // Behind the licence: families are placed on a level, so the window is not even built.
            Assert.False(new ImportListStarter(doc).Init());
        }
    }
}
