using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Cls_Axis;
using Xunit;

namespace EnvLoader.Tests
{
    public class ClsAxisTests
    {
        // A project with grid A of a type whose head symbol is a loaded head family drawn with a circle and a line,
        // a plan view, and the family template beside the program (the axis module's default path).
        private static (Document, UIApplication, Grid) Project()
        {
            var app = new Autodesk.Revit.ApplicationServices.Application();
            var doc = new Document(app) { ActiveView = new ViewPlan() };
            doc.AddElement(doc.ActiveView);
            string template = Path.Combine(Path.GetDirectoryName(typeof(Cls_Axis.Cls_Axis).Assembly.Location), "Metric Detail Item.rft");
            if (!File.Exists(template))
                File.WriteAllText(template, "template");
            Document head = app.NewFamilyDocument(template);
            head.FamilyCreate.NewDetailCurve(head.ActiveView, Arc.Create(XYZ.Zero, 0.02, 0, 2 * Math.PI, XYZ.BasisX, XYZ.BasisY));
            head.FamilyCreate.NewDetailCurve(head.ActiveView, Line.CreateBound(new XYZ(0, -0.02, 0), new XYZ(0, -0.05, 0)));
            head.SaveAs(Path.Combine(Path.GetTempPath(), "Grid Head - Circle.rfa"), new SaveAsOptions { OverwriteExistingFile = true });
            Family headFamily = head.LoadFamily(doc);
            var gridType = doc.AddElement(new GridType { Name = "6.5mm Bubble " + Guid.NewGuid() });
            gridType.AddParameter(new Parameter(new InternalDefinition("Symbol", BuiltInParameter.GRID_HEAD_TAG), StorageType.ElementId)).Set(headFamily.GetFamilySymbolIds().Single());
            Grid grid = Grid.Create(doc, Line.CreateBound(XYZ.Zero, new XYZ(0, 30, 0)));
            grid.Name = "A";
            grid.ChangeTypeId(gridType.Id);
            return (doc, new UIApplication(app) { ActiveUIDocument = new UIDocument(doc) }, grid);
        }

        [Fact]
        public void CommandStopsAtTheLicenceRefusal()
        {
            var (doc, uiapp, _) = Project();
            var message = string.Empty;

            Assert.Throws<UnauthorizedAccessException>(() => new Cls_Axis.Cls_Axis().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
        }

        // The command's window lists the grids; its solid-analysis button makes the chosen grid's axis family and
        // shows it; the grid-line button hides the grids in the view, then shows them again.
        [Fact]
        public void TheWindowMakesTheChosenGridsAxisFamilyAndHidesAndShowsTheGrids()
        {
            var (doc, uiapp, grid) = Project();
            string name = null;
            Updtr.Tests.UiThread.Run(() =>
            {
                using (var form = new Frm_Test(doc, uiapp))
                {
                    form.Show();
                    Assert.Equal(new[] { "A" }, form.LsBx_Grids.Items.Cast<object>().Select(i => i.ToString()));
                    form.LsBx_Grids.SelectedIndex = 0;
                    form.Button3.PerformClick();
                    name = form.Lbl_CF_Name.Text;
                    form.Bttn_Test.PerformClick();
                    Assert.True(grid.IsHidden(doc.ActiveView));
                    form.Bttn_Test.PerformClick();
                    Assert.False(grid.IsHidden(doc.ActiveView));
                    form.Close();
                }
            });

            Assert.Equal(doc.GetElement(grid.GetTypeId()).Name + "#23787", name);
            Assert.Single(new FilteredElementCollector(doc).OfClass(typeof(Family)), f => f.Name == name);
        }

        // The axis family holds the head's lines; a second grid of the type takes the same family.
        [Fact]
        public void TheAxisFamilyIsDrawnFromTheHeadOnceForItsGridType()
        {
            var (doc, uiapp, grid) = Project();
            ElementId first = null, second = null;

            Assert.True(new Cls_Axis.Cls_Axis().Grid_modify(doc, uiapp, grid.Id, ref first));
            var lines = new FilteredElementCollector(doc.EditFamily((Family)doc.GetElement(first))).OfClass(typeof(CurveElement)).Cast<CurveElement>().ToList();
            Assert.Equal(new[] { 0.02, 0.0 }, lines.Select(l => (l.GeometryCurve as Arc)?.Radius ?? 0.0));
            Assert.True(new XYZ(0, -0.05, 0).IsAlmostEqualTo(lines[1].GeometryCurve.GetEndPoint(1)));

            Grid other = Grid.Create(doc, Line.CreateBound(new XYZ(10, 0, 0), new XYZ(10, 30, 0)));
            other.ChangeTypeId(grid.GetTypeId());
            Assert.True(new Cls_Axis.Cls_Axis().Grid_modify(doc, uiapp, other.Id, ref second));
            Assert.Equal(first, second);
        }

        // A grid type with no head symbol, or an id that is no grid, makes nothing and leaves the caller's id.
        [Fact]
        public void WithoutAHeadSymbolOrAGridNothingIsMade()
        {
            var (doc, uiapp, grid) = Project();
            var bare = doc.AddElement(new GridType { Name = "No head" });
            grid.ChangeTypeId(bare.Id);
            ElementId id = null;
            int families = new FilteredElementCollector(doc).OfClass(typeof(Family)).GetElementCount();

            Assert.False(new Cls_Axis.Cls_Axis().Grid_modify(doc, uiapp, grid.Id, ref id));
            Assert.False(new Cls_Axis.Cls_Axis().Grid_modify(doc, uiapp, doc.ActiveView.Id, ref id));
            Assert.Null(id);
            Assert.Equal(families, new FilteredElementCollector(doc).OfClass(typeof(Family)).GetElementCount());
        }
    }
}
