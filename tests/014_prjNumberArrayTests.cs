using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using prjNumberArray;
using Xunit;

namespace EnvLoader.Tests
{
    // 014: the numbering command numbers text, grids, levels, rooms or a mark parameter in order; its line tool
    // (ClExperiment) lets the user draw a reference plane across them and hands that line back to the numbering.
    [Collection("updtr")]
    public class prjNumberArrayTests
    {
        private static (Document doc, UIApplication uiapp) Project()
        {
            var doc = new Document();
            doc.ActiveView = doc.AddElement(new ViewPlan());
            return (doc, new UIApplication(doc.Application) { ActiveUIDocument = new UIDocument(doc) });
        }

        [Fact]
        public void NumberingCommand_CancelledWindowEndsAtTheLicenceRefusal()
        {
            var (doc, uiapp) = Project();
            string message = string.Empty;
            Exception refused = null;
            Updtr.Tests.UiThread.Run(() =>
            {
                using (var timer = new Timer { Interval = 100 })
                {
                    timer.Tick += (s, e) => Application.OpenForms.Cast<Form>().ToList().ForEach(f => f.Close());
                    timer.Start();
                    refused = Record.Exception(() => new clNumberArray().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                }
            });
            Assert.IsType<UnauthorizedAccessException>(refused);
            Assert.Empty(doc.Elements.OfType<ReferencePlane>());
        }

        [Fact]
        public void LineTool_StartsTheReferencePlaneTool_AndTheDrawnPlaneBecomesTheNumberingLine()
        {
            var (doc, uiapp) = Project();
            string message = string.Empty;
            var tool = new ClExperiment();
            Assert.Equal(Result.Succeeded, tool.Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
            Assert.True(UpdaterRegistry.IsUpdaterRegistered(tool.GetUpdaterId(), doc));
            Assert.Equal(RevitCommandId.LookupPostableCommandId(PostableCommand.ReferencePlane), uiapp.PostedCommands.Single());

            // The user draws a plane: the updater takes its ends as the line, deletes it and posts the numbering again.
            ReferencePlane plane;
            using (var t = new Transaction(doc, "plane"))
            {
                t.Start();
                plane = doc.Create.NewReferencePlane(new XYZ(0, 0, 0), new XYZ(10, 0, 0), XYZ.BasisZ, doc.ActiveView);
                tool.Execute(new UpdaterData(doc, new List<ElementId> { plane.Id }, null, null));
                t.Commit();
            }
            Assert.Null(doc.GetElement(plane.Id));
            Assert.True(RevitCurveHelpers.NumberSet.ic.C.GetEndPoint(1).IsAlmostEqualTo(new XYZ(10, 0, 0)));
            Assert.False(RevitCurveHelpers.NumberSet.isShowForm);
            Assert.Equal(2, uiapp.PostedCommands.Count);
            RevitCurveHelpers.NumberSet = new clNASet();

            // Two idle moments later the plane tool no longer feeds the numbering.
            uiapp.RaiseIdling();
            uiapp.RaiseIdling();
            Assert.False(UpdaterRegistry.IsUpdaterRegistered(tool.GetUpdaterId(), doc));
        }

        [Fact]
        public void Numbering_GivesTheElementsPrefixStartAndStepInTheirOrder()
        {
            var (doc, uiapp) = Project();
            var notes = Enumerable.Range(0, 3).Select(i => TextNote.Create(doc, doc.ActiveView.Id, new XYZ(i, 0, 0), "?", new TextNoteOptions())).ToList();
            var numbering = new clNumberArray { Doc = doc, uiApp = uiapp };
            numbering.Info = new clNumberArrayInfo { SelectElementType = "Текст", Prefix = "A", Suffix = "-x", StartValue = "5", Increment = "2" };
            numbering.newels.AddRange(notes);

            numbering.changeLine();

            Assert.Equal(new[] { "A5-x", "A7-x", "A9-x" }, notes.Select(n => n.Text));
            Assert.Equal(11, numbering.additionalLine);
        }

        [Fact]
        public void Numbering_CountingDownToZero_KeepsCountingPastIt()
        {
            var (doc, uiapp) = Project();
            var notes = Enumerable.Range(0, 3).Select(i => TextNote.Create(doc, doc.ActiveView.Id, new XYZ(i, 0, 0), "?", new TextNoteOptions())).ToList();
            var numbering = new clNumberArray { Doc = doc, uiApp = uiapp };
            numbering.Info = new clNumberArrayInfo { SelectElementType = "Текст", StartValue = "2", Increment = "-1" };
            numbering.newels.AddRange(notes);

            numbering.changeLine();

            Assert.Equal(new[] { "2", "1", "0" }, notes.Select(n => n.Text));
        }
    }
}
