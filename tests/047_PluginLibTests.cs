using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PluginLib.ExtEvents;
using PluginLib.Extensions;
using PluginLib.FileHelpers;
using PluginLib.Transact;
using PluginLib.Utils;
using Xunit;

namespace EnvLoader.Tests
{
    public class PluginLibTests
    {
        [Fact]
        public void Transactions_CommitOrRollBackAsAsked_AndNestInsideAnOpenOne()
        {
            var doc = new Document();

            using (doc.StartTransaction("kept", TrAction.Commit))
                Level.Create(doc, 1);
            using (doc.StartTransaction("dropped", TrAction.RollBack))
                Level.Create(doc, 2);
            using (doc.StartTransaction("outer", TrAction.Commit))
            {
                using (doc.StartTransaction("inner", TrAction.RollBack))
                    Level.Create(doc, 3);
                Level.Create(doc, 4);
            }

            Assert.Equal(new[] { 1.0, 4.0 }, doc.Elements.OfType<Level>().Select(l => l.Elevation));
            Assert.False(TransactionResolver.HaveOpenTransactionsIn(doc));
        }

        [Fact]
        public void EventWithParams_RunsOnTheHostsIdleMoment_EveryActionAskedFor()
        {
            var doc = new Document();
            var app = new UIApplication(new Application()) { ActiveUIDocument = new UIDocument(doc) };
            var ran = "";
            ExtEventStorage.Initiate();

            ExtEventStorage.RunEventWithParams(() => ran += "first");
            ExtEventStorage.RunEventWithParams(() => ran += "second");
            Assert.Equal("", ran);
            ExternalEvent.ExecutePending(app);

            Assert.Equal("firstsecond", ran);
        }

        [Fact]
        public void ExternalEvent_WithNoDocumentOpen_StillRunsTheFunction()
        {
            var app = new UIApplication(new Application());
            var handler = new GeneralExternalEvent();
            var ran = false;

            handler.RunFunc(uiDocument => ran = uiDocument == null, ExternalEvent.Create(handler));
            ExternalEvent.ExecutePending(app);

            Assert.True(ran);
        }

        [Fact]
        public void Log_AppendsErrorsWithTheirMessage_UntilCleared()
        {
            var file = Path.Combine(Log.LogDirectory, "log.txt");
            Log.ClearLog();

            new InvalidOperationException("broken").LogError("while testing");
            Log.Debug(new[] { 1, 2 }, "numbers");

            var text = File.ReadAllText(file);
            Assert.Contains("while testing", text);
            Assert.Contains("System.InvalidOperationException: broken", text);
            Assert.Contains($"1{System.Environment.NewLine}2", text);
            Log.ClearLog();
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void SortCounture_LowestCornerOnlyEndsCurves_ChainsFromThatCorner()
        {
            XYZ a = XYZ.Zero, b = new XYZ(2, 0, 0), c = new XYZ(1, 0, 3);
            var outline = new List<Curve> { Line.CreateBound(b, a), Line.CreateBound(c, b), Line.CreateBound(c, a) };

            var sorted = CurveExtension.SortCounture(outline);

            Assert.Equal(new[] { (0.0, 2.0), (2.0, 1.0), (1.0, 0.0) }, sorted.Select(l => (l.GetEndPoint(0).X, l.GetEndPoint(1).X)));
        }

        [Fact]
        public void SafeMirrorElements_KeepsTheOriginalAndAddsAMirroredCopy()
        {
            var doc = new Application().NewProjectDocument(UnitSystem.Metric);
            var instance = doc.AddElement(new FamilyInstance { Location = new LocationPoint(new XYZ(1, 0, 0)) });

            RevitElementCreator.SafeMirrorElements(doc, Plane.CreateByNormalAndOrigin(XYZ.BasisX, XYZ.Zero), instance);

            Assert.Equal(new[] { 1.0, -1.0 }, doc.Elements.OfType<FamilyInstance>().Select(i => ((LocationPoint)i.Location).Point.X));
        }

        [Fact]
        public void RenameFile_ToItsOwnName_KeepsTheFile()
        {
            var file = Path.Combine(Path.GetTempPath(), "plugin-rename.txt");
            File.WriteAllText(file, "kept");

            var renamed = new FileContent(file).Decorate<FileRenamer>().RenameFile("plugin-rename");

            Assert.Equal(file, renamed.Path);
            Assert.Equal("kept", File.ReadAllText(file));
            File.Delete(file);
        }
    }
}
