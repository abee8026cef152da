using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DWGR;
using DWGRCS.Command;
using DWGRCS.MVVM.DataValidation;
using DWGRCS.MVVM.VM;
using DWGRCS.RequestHandlers;
using DWGRCS.SharedParameterFileManagerNS;
using Xunit;

namespace EnvLoader.Tests
{
    public class DWGRCSTests
    {
        private static clBlocks Block(Document doc, double x, double y)
        {
            var block = new clBlocks { Name = "TREE", Origin = new XYZ(x, y, 0), BoundingBox = new BoundingBoxXYZ { Min = new XYZ(x, y, 0), Max = new XYZ(x + 2, y + 2, 0) } };
            block.SetBoundingBox(doc, block.BoundingBox);
            return block;
        }

        [Fact]
        public void ExtCommand_WithADrawingSelectedInAProjectWithoutLevels_EndsCancelled()
        {
            var doc = new Document();
            var import = doc.AddElement(new ImportInstance());
            var uiApplication = new UIApplication(new Application()) { ActiveUIDocument = new UIDocument(doc) };
            uiApplication.ActiveUIDocument.Selection.SetElementIds(new List<ElementId> { import.Id });
            string message = string.Empty;

            Assert.Equal(Result.Cancelled, new ExtCommand().Execute(new ExternalCommandData(uiApplication), ref message, new ElementSet()));
        }

        [Fact]
        public void EraseData_TakesTheOutlinesOfTheChosenBlocksOffThePlanAndForgetsTheBlocks()
        {
            var doc = new Document();
            doc.ActiveView = doc.AddElement(new ViewPlan());
            MainViewModel.lstBlocks = new List<clBlocks> { Block(doc, 0, 0), Block(doc, 10, 0) };
            MainViewModel.lstRes = MainViewModel.lstBlocks.ToList();
            using (var t = new Transaction(doc, "outlines"))
            {
                t.Start();
                MainViewModel.lstRes.ForEach(b => b.DrawBoundingBox(doc, "2024", doc.ActiveView));
                t.Commit();
            }
            Assert.Equal(8, new FilteredElementCollector(doc).OfClass(typeof(DetailCurve)).Count());

            EraseDataHandler.EraseData(doc);

            Assert.Empty(new FilteredElementCollector(doc).OfClass(typeof(DetailCurve)));
            Assert.Empty(MainViewModel.lstRes);
            Assert.Empty(MainViewModel.lstBlocks);
        }

        [Fact]
        public void CheckOrigins_ListsEachBlockThatSharesItsInsertionPoint_Once()
        {
            var doc = new Document();
            List<clBlocks> blocks = new[] { (0.0, 0.0), (5.0, 0.0), (0.0, 0.0), (0.0, 0.0), (5.0, 1.0) }.Select(p => Block(doc, p.Item1, p.Item2)).ToList();
            var checker = new DataChecker(blocks);

            checker.CheckOrigins();

            Assert.Equal(new[] { blocks[0], blocks[2], blocks[3] }, checker.WrongOrigins);
        }

        [Fact]
        public void DuplicateFamilyType_ABlockThatNamesNoFamilyType_DoesNotStopTheBlocksAfterIt()
        {
            var doc = new Document();
            doc.ActiveView = doc.AddElement(new ViewPlan());
            var family = doc.AddElement(new Family { Name = "Trees" });
            doc.AddElement(new FamilySymbol { Name = "OAK", Family = family });
            var blockType = doc.AddElement(new FamilySymbol { Name = "OAK_OAK", Family = family });
            ViewModelManager.SetViewModel((MainViewModel)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(MainViewModel)), doc);
            MainViewModel.lstRes = new List<clBlocks> { new clBlocks { Name = "PINE" }, new clBlocks { Name = "OAK" } };

            new DuplicateFamilyTypeHandler().Execute(new UIApplication(new Application()) { ActiveUIDocument = new UIDocument(doc) });

            Assert.Equal(blockType.Id, MainViewModel.lstRes[1].FamilyId);
        }

        [Fact]
        public void SharedParameterFile_IsSwappedForAnEmptyOneAndRestored_OrLeftWhenNoneWasSet()
        {
            var app = new Application { SharedParametersFilename = "/projects/shared.txt" };
            var manager = new SharedParameterFileManager();
            manager.Init(app);

            manager.CreateNew();
            Assert.Equal(Path.Combine(Path.GetTempPath(), "SharedParameters", "FakeSharedParameters.txt"), app.SharedParametersFilename);
            Assert.True(File.Exists(app.SharedParametersFilename));
            manager.RestoreOld();
            Assert.Equal("/projects/shared.txt", app.SharedParametersFilename);

            var unset = new Application();
            var second = new SharedParameterFileManager();
            second.Init(unset);
            second.CreateNew();
            second.RestoreOld();
            Assert.EndsWith("FakeSharedParameters.txt", unset.SharedParametersFilename);
        }
    }
}
