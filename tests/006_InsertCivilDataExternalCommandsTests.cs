using System;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using InsertCivilData.ExternalCommands;
using Xunit;

namespace EnvLoader.Tests
{
    public class InsertCivilDataExternalCommandsTests
    {
        [Fact]
        public void Command_StopsAtTheLicenceRefusal_BeforeTheToolStarts()
        {
            var doc = new Document();
            var data = new ExternalCommandData(new UIApplication(new Application()) { ActiveUIDocument = new UIDocument(doc) });
            string message = string.Empty;

            // The check stands before the command's own catch, so the refusal reaches the host.
            Assert.Throws<UnauthorizedAccessException>(() => new InsertCivilDataCommand().Execute(data, ref message, new ElementSet()));
            Assert.Empty(doc.Elements);
        }
    }
}
