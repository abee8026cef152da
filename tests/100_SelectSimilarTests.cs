using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using SelectSimilar;
using Xunit;

namespace EnvLoader.Tests
{
    public class SelectSimilarTests
    {
        // What the command does behind its licence check: it takes the document and selection, then widens the selection.
        private static ICollection<ElementId> SelectSimilar(Document doc, params Element[] selected)
        {
            var uidoc = new UIDocument(doc);
            uidoc.Selection.SetElementIds(selected.Select(e => e.Id).ToList());
            var command = new SelectSimilarCommand();
            typeof(SelectSimilarCommand).GetField("_selection", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(command, uidoc.Selection);
            typeof(SelectSimilarCommand).GetField("_doc", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(command, doc);
            typeof(SelectSimilarCommand).GetMethod("MainCommand", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(command, null);
            return uidoc.Selection.GetElementIds();
        }

        private static T Curve<T>(Document doc, Element style, double y) where T : CurveElement, new() =>
            doc.AddElement(new T { LineStyle = style, GeometryCurve = Line.CreateBound(new XYZ(0, y, 0), new XYZ(1, y, 0)) });

        [Fact]
        public void Command_StopsAtTheLicenceRefusal_SelectionUnchanged()
        {
            var doc = new Document();
            var wall = doc.AddElement(new Wall());
            var uiapp = new UIApplication(new Application()) { ActiveUIDocument = new UIDocument(doc) };
            uiapp.ActiveUIDocument.Selection.SetElementIds(new List<ElementId> { wall.Id });
            var message = string.Empty;

            Assert.Throws<Autodesk.Revit.Exceptions.OperationCanceledException>(() =>
                new SelectSimilarCommand().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
            Assert.Equal(new[] { wall.Id }, uiapp.ActiveUIDocument.Selection.GetElementIds());
        }

        [Fact]
        public void AnElement_SelectsTheElementsOfItsClassAndType_ItselfFirst()
        {
            var doc = new Document();
            var typeA = doc.AddElement(new WallType());
            var typeB = doc.AddElement(new WallType());
            var wall = doc.AddElement(new Wall { TypeId = typeA.Id });
            var sameType = doc.AddElement(new Wall { TypeId = typeA.Id });
            doc.AddElement(new Wall { TypeId = typeB.Id });
            doc.AddElement(new Floor { TypeId = typeA.Id });

            var selected = SelectSimilar(doc, wall);

            Assert.Equal(wall.Id, selected.First());
            Assert.Equal(new[] { wall.Id, sameType.Id }, selected.Distinct().OrderBy(id => id.Value));
        }

        [Fact]
        public void ACurve_SelectsCurvesOfItsStyle_DetailAndModelLinesApart()
        {
            var doc = new Document();
            var style = doc.AddElement(new GraphicsStyle());
            var other = doc.AddElement(new GraphicsStyle());
            var detailLine = Curve<DetailLine>(doc, style, 0);
            var detailArc = Curve<DetailArc>(doc, style, 1);
            var modelLine = Curve<ModelLine>(doc, style, 2);
            var modelArc = Curve<ModelArc>(doc, style, 3);
            Curve<DetailLine>(doc, other, 4);
            Curve<ModelLine>(doc, other, 5);

            Assert.Equal(new[] { detailLine.Id, detailArc.Id }, SelectSimilar(doc, detailLine).Distinct().OrderBy(id => id.Value));
            Assert.Equal(new[] { modelLine.Id, modelArc.Id }, SelectSimilar(doc, modelLine).Distinct().OrderBy(id => id.Value));
        }

        [Fact]
        public void ATopographySurface_SelectsTheSurfacesOfItsMaterial()
        {
            var doc = new Document();
            var grass = doc.AddElement(new Material());
            var sand = doc.AddElement(new Material());
            var surface = doc.AddElement(new TopographySurface { MaterialId = grass.Id });
            var sameMaterial = doc.AddElement(new TopographySurface { MaterialId = grass.Id });
            doc.AddElement(new TopographySurface { MaterialId = sand.Id });

            Assert.Equal(new[] { surface.Id, sameMaterial.Id }, SelectSimilar(doc, surface).Distinct().OrderBy(id => id.Value));
        }
    }
}
