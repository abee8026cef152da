using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Prj_StrechWall;
using Xunit;

namespace EnvLoader.Tests
{
    // 143: the stretch-wall command raises or lowers the selected walls by the lengths typed in its window.
    public class PrjStrechWallTests
    {
        private static (Document doc, UIApplication uiapp, Wall wall) WallTiedToALevel()
        {
            var doc = new Document();
            var top = Level.Create(doc, 10);
            var wall = doc.AddElement(new Wall(Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)), null, ElementId.InvalidElementId, 8));
            wall.get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE).Set(top.Id);
            wall.get_Parameter(BuiltInParameter.WALL_TOP_OFFSET).Set(1.0);
            return (doc, new UIApplication(doc.Application) { ActiveUIDocument = new UIDocument(doc) }, wall);
        }

        [Fact]
        public void Command_StopsAtTheLicenceRefusal()
        {
            var (doc, uiapp, wall) = WallTiedToALevel();
            string message = string.Empty;
            Assert.Throws<Autodesk.Revit.Exceptions.OperationCanceledException>(() =>
                new Cls_StrechWall().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
            Assert.Equal(1.0, wall.get_Parameter(BuiltInParameter.WALL_TOP_OFFSET).AsDouble());
        }

        [Fact]
        public void ShiftWalls_AddsTheTypedLengthsToTheSelectedWallsOnly()
        {
            var (doc, uiapp, wall) = WallTiedToALevel();
            var line = doc.Create.NewModelCurve(Line.CreateBound(XYZ.Zero, XYZ.BasisX), null);
            uiapp.ActiveUIDocument.Selection.SetElementIds(new List<ElementId> { wall.Id, line.Id });

            // The extrusion text feeds the unconnected height, the overheight text the top offset (internal feet here).
            Assert.True(WallLevelTools.ShiftWallsFromInput(uiapp, doc, uiapp.ActiveUIDocument, "2", "3"));

            Assert.Equal(4.0, wall.get_Parameter(BuiltInParameter.WALL_TOP_OFFSET).AsDouble(), 6);
            Assert.Equal(10.0, wall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsDouble(), 6);
        }

        [Fact]
        public void ShiftWalls_TextThatIsNoLengthChangesNothing_AndNoWallSelectedIsRefusedWithAMessage()
        {
            var (doc, uiapp, wall) = WallTiedToALevel();
            uiapp.ActiveUIDocument.Selection.SetElementIds(new List<ElementId> { wall.Id });
            Assert.True(WallLevelTools.ShiftWallsFromInput(uiapp, doc, uiapp.ActiveUIDocument, "abc", "0"));
            Assert.Equal(8.0, wall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsDouble(), 6);
            Assert.Equal(1.0, wall.get_Parameter(BuiltInParameter.WALL_TOP_OFFSET).AsDouble(), 6);

            uiapp.ActiveUIDocument.Selection.SetElementIds(new List<ElementId>());
            bool shifted = true;
            var answered = new List<Form>();
            Updtr.Tests.UiThread.Run(() =>
            {
                using (var timer = new Timer { Interval = 100 })
                {
                    timer.Tick += (s, e) => Application.OpenForms.Cast<Form>().ToList().ForEach(f => { answered.Add(f); f.Close(); });
                    timer.Start();
                    shifted = WallLevelTools.ShiftWallsFromInput(uiapp, doc, uiapp.ActiveUIDocument, "2", "3");
                }
            });
            Assert.False(shifted);
            Assert.Single(answered);
        }
    }
}
