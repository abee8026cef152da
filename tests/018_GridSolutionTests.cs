using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;

namespace EnvLoader.Tests
{
    // 018: the grid command places a grid at each point picked beside a wall, in the grid type its settings name.
    [Collection("updtr")]
    public class GridSolutionTests
    {
        private static (Document doc, Wall wall, GridType named) Project(string gridTypeName)
        {
            var doc = new Document();
            var transaction = new Transaction(doc);
            transaction.Start();
            var level = Level.Create(doc, 0);
            var plan = ViewPlan.Create(doc, ElementId.InvalidElementId, level.Id);
            var range = plan.GetViewRange();
            range.SetOffset(PlanViewPlane.TopClipPlane, 10);
            plan.SetViewRange(range);
            doc.ActiveView = plan;
            doc.AddElement(new GridType { Name = "Default grid" });
            var named = doc.AddElement(new GridType { Name = gridTypeName });
            var wallType = doc.AddElement(new WallType { Name = "Generic 300", Width = 1 });
            var wall = Wall.Create(doc, Line.CreateBound(XYZ.Zero, new XYZ(20, 0, 0)), wallType.Id, level.Id, 10, 0, false, false);
            transaction.Commit();
            return (doc, wall, named);
        }

        private static Result Run(Document doc)
        {
            var uiapp = new UIApplication(doc.Application) { ActiveUIDocument = new UIDocument(doc) };
            string message = string.Empty;
            return new GridSolution.GridSolution().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet());
        }

        // The settings name no grid type here (their registry key is a hidden string), so the command takes the name's default.
        [Fact]
        public void PickBesideAWall_PlacesAGridAcrossTheWallInTheNamedType()
        {
            var (doc, _, named) = Project(StringTableLoader.GetString(19677));
            doc.PickedPoints.Enqueue(new XYZ(10, 0.8, 0));

            Assert.Equal(Result.Succeeded, Run(doc));

            var grid = new FilteredElementCollector(doc).OfClass(typeof(Grid)).Cast<Grid>().Single();
            Assert.Equal(named.Id, grid.GetTypeId());
            Assert.Equal(100, grid.VerticalExtentsTop);
            XYZ a = grid.Curve.GetEndPoint(0), b = grid.Curve.GetEndPoint(1);
            Assert.Equal(10, a.X, 6);
            Assert.Equal(10, b.X, 6);
            // From 10 ft out on the picked side, through the point, to a wall width past it: across the wall's line.
            Assert.Equal(10.8, a.Y, 6);
            Assert.Equal(-0.2, b.Y, 6);
        }

        // A wall along Y meets the first at a T, a third stands 3 ft off: the closer search finds the two at the T,
        // and the grid runs out from their crossing through the point.
        [Fact]
        public void PickBesideATJunctionWithAWallAlongY_PlacesAGridAwayFromTheCrossing()
        {
            var (doc, wall, _) = Project(StringTableLoader.GetString(19677));
            using (var transaction = new Transaction(doc))
            {
                transaction.Start();
                Wall.Create(doc, Line.CreateBound(new XYZ(10, 0, 0), new XYZ(10, 20, 0)), wall.GetTypeId(), wall.LevelId, 10, 0, false, false);
                Wall.Create(doc, Line.CreateBound(new XYZ(0, 3, 0), new XYZ(20, 3, 0)), wall.GetTypeId(), wall.LevelId, 10, 0, false, false);
                transaction.Commit();
            }
            doc.PickedPoints.Enqueue(new XYZ(10.6, 0.6, 0));

            Assert.Equal(Result.Succeeded, Run(doc));

            var grid = new FilteredElementCollector(doc).OfClass(typeof(Grid)).Cast<Grid>().Single();
            XYZ a = grid.Curve.GetEndPoint(0), b = grid.Curve.GetEndPoint(1);
            Assert.Equal(10.6 + 10 / System.Math.Sqrt(2), a.X, 6);
            Assert.Equal(0.6 + 10 / System.Math.Sqrt(2), a.Y, 6);
            Assert.Equal(10.6, b.X, 6);
            Assert.Equal(0.6, b.Y, 6);
        }

        [Fact]
        public void PickInsideTheWall_IsRefusedAndPlacesNothing()
        {
            var (doc, _, _) = Project(StringTableLoader.GetString(19677));
            doc.PickedPoints.Enqueue(new XYZ(10, 0.2, 0));

            Assert.Equal(Result.Succeeded, Run(doc));

            Assert.Empty(new FilteredElementCollector(doc).OfClass(typeof(Grid)).ToElements());
        }

        // No grid type of the settings' name: the grid type chooser opens instead, and nothing is placed.
        [Fact]
        public void NoGridTypeOfTheName_OpensTheChooserAndPlacesNothing()
        {
            var (doc, _, _) = Project("Another grid");
            doc.PickedPoints.Enqueue(new XYZ(10, 0.8, 0));
            bool chooserShown = false;
            Result result = Result.Failed;
            Updtr.Tests.UiThread.Run(() =>
            {
                using (var timer = new Timer { Interval = 100 })
                {
                    timer.Tick += (s, e) =>
                    {
                        foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                        {
                            chooserShown |= form is Cls_ChooseGrid.Frm_ChooseFamily;
                            form.Close();
                        }
                    };
                    timer.Start();
                    result = Run(doc);
                }
            });

            Assert.Equal(Result.Succeeded, result);
            Assert.True(chooserShown);
            Assert.Empty(new FilteredElementCollector(doc).OfClass(typeof(Grid)).ToElements());
            Assert.Single(doc.PickedPoints);
        }
    }
}
