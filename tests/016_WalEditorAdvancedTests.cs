using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using WalEditorAdvanced.Commands;
using WalEditorAdvanced.ParameterWork;
using WalEditorAdvanced.StorageWork;
using WalEditorAdvancedServices;
using Xunit;

namespace EnvLoader.Tests
{
    public class WalEditorAdvancedTests
    {
        private static FamilyInstance Instance(Document doc) => doc.AddElement(new FamilyInstance { Name = "Wall cast" });

        [Fact]
        public void SelectedWallsCommand_WithNothingSelected_Fails()
        {
            var doc = new Document();
            var uiapp = new UIApplication(doc.Application) { ActiveUIDocument = new UIDocument(doc) };
            string message = string.Empty;

            var result = new GetSelectedWallsCommand().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet());

            Assert.Equal(Result.Failed, result);
        }

        [Fact]
        public void InstanceStorage_SavedWallIds_ReadBackOnSameAndNewStorage()
        {
            var doc = new Document();
            var instance = Instance(doc);
            var storage = new ElementStorage(instance);
            Assert.Equal(string.Empty, storage.VRead(SFN.FI.wallIds));

            storage.Save<IList<ElementId>>(SFN.FI.wallIds, new List<ElementId> { new ElementId(5), new ElementId(7) });

            Assert.Equal("5@7", storage.VRead(SFN.FI.wallIds));
            Assert.Equal("5@7", new ElementStorage(instance).VRead(SFN.FI.wallIds));
            Assert.Equal(string.Empty, new ElementStorage(Instance(doc)).VRead(SFN.FI.wallIds));
        }

        [Fact]
        public void DontAskParameter_DefaultsToYes_AndKeepsTheWrittenAnswer()
        {
            var doc = new Document();
            Assert.Equal("Yes", new DontAskParameter(doc, true).Read());

            new DontAskParameter(doc, true).Write("No");

            Assert.Equal("No", new DontAskParameter(doc, true).Read());
        }

        [Fact]
        public void UpdaterControllers_FoundPerDocument_AndStartOnFirstQuery()
        {
            var list = new ListUpdaterController();
            var doc = new Document();
            list.Controllers.Add(new UpdaterController(doc));

            Assert.Equal(0, list.GetIdx(doc));
            Assert.Equal(-1, list.GetIdx(new Document()));
            Assert.Equal(UpdaterState.Working, list.GetState(doc, true));
            list.Stop(doc);
            Assert.Equal(UpdaterState.Stopped, list.GetState(doc, true));
        }
    }
}
