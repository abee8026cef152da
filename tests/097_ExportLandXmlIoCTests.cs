using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ExportLandXmlIoC.TestExternalCommandsNS;
using Xunit;

namespace EnvLoader.Tests
{
    public class ExportLandXmlIoCTests
    {
        [Fact]
        public void SimpleCommand_WritesBothDerivedItems_UnderTheirOwnNames()
        {
            var data = new ExternalCommandData(new UIApplication(new Application()) { ActiveUIDocument = new UIDocument(new Document()) });
            string message = string.Empty;
            // The command writes to its fixed path f:\tpt.xml, which Mono (MONO_IOMAP=all) reads as the folder "f:" under the current one.
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string file = Path.Combine(dir, "f:", "tpt.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            string cwd = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(dir);
            try
            {
                Assert.Equal(Result.Succeeded, new SimpleCommand().Execute(data, ref message, new ElementSet()));
            }
            finally
            {
                Directory.SetCurrentDirectory(cwd);
            }

            // Each list item is written under its concrete type's name.
            var items = XDocument.Load(file).Root.Element("BaseCollection").Elements().Select(x => x.Name.LocalName);
            Assert.Equal(new[] { "FirstBaseItem", "SecondBaseItem" }, items);
        }
    }
}
