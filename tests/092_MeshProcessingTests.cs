using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.DirectContext3D;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.UI;
using CGALDotNetGeometry.Numerics;
using MeshProcessing.CGAL;
using MeshProcessing.Entities.DirectContextVisualisatorNS;
using MeshProcessing.Entities.TopoElementsNS;
using MeshProcessing.ExternalCommandsNS;
using MeshProcessing.IoCContainerNS;
using Xunit;

namespace EnvLoader.Tests
{
    [Collection("Direct context servers")] // the host's direct-context service, and the servers active in it, are one per process
    public class MeshProcessingTests
    {
        private static readonly double Mm = 0.001 / 0.3048;

        private static UIApplication Host(Document doc)
        {
            doc.ActiveView = doc.AddElement(new View { ViewType = ViewType.ThreeD });
            return new UIApplication(new Application()) { ActiveUIDocument = new UIDocument(doc) };
        }

        private static ConstrainedDelaunayTriangulation Square() => new ConstrainedDelaunayTriangulation(new List<Point3d>
            { new Point3d(0, 0, 0), new Point3d(10, 0, 0), new Point3d(10, 10, 10), new Point3d(0, 10, 10), new Point3d(5, 5, 5) });

        [Fact]
        public void TestExternalCommand_SeedsTheTerrain_ThenEndsTheSessionWhenThePickIsCancelled()
        {
            var doc = new Document();
            var uiApp = Host(doc);
            string message = null;

            var result = new MeshProcessing.ExternalCommandsNS.TestExternalCommand().Execute(new ExternalCommandData(uiApp), ref message, new ElementSet());

            Assert.Equal(Result.Succeeded, result);
            Assert.Single(new FilteredElementCollector(doc).OfClass(typeof(DirectShape)).ToElements());
            var markers = TemporaryGraphicsManager.GetTemporaryGraphicsManager(doc).Controls;
            Assert.InRange(markers.Count, 900, 1000);
            Assert.All(markers.Values, m => Assert.InRange(m.Position.X, -100, 100));
            var service = (MultiServerService)ExternalServiceRegistry.GetService(ExternalServices.BuiltInExternalServices.DirectContext3DService);
            Assert.Empty(service.GetActiveServerIds());
        }

        [Fact]
        public void SimpleTestCommand_ChangesNothing()
        {
            var doc = new Document();
            string message = null;

            Assert.Equal(Result.Succeeded, new SimpleTestCommandNS().Execute(new ExternalCommandData(Host(doc)), ref message, new ElementSet()));
            Assert.Single(doc.Elements);
        }

        [Fact]
        public void KeyboardHost_HandsPressedKeysToItsHandlers_UntilRemovedOrCleanedUp()
        {
            var host = new PluginHost();
            var keys = new List<int>();
            System.Action<int> handler = keys.Add;
            host.OnKeyDownEventHandler(handler);

            host.RaiseKeyDown('D');
            host.RemoveKeyDownEventHandler(handler);
            host.RaiseKeyDown('E');
            host.OnKeyDownEventHandler(handler);
            host.Cleanup();
            host.RaiseKeyDown('F');

            Assert.Equal(new[] { (int)'D' }, keys);
        }

        [Fact]
        public void AddPoints_ReuseAVertexWithinAMillimetre_AndProjectAPointNearABreakLineOntoIt()
        {
            var cdt = Square();
            cdt.AddSplitLine(new Point3d(0, 0, 0), new Point3d(10, 10, 10));

            var added = cdt.AddPoints(new List<Point3d> { new Point3d(10 + Mm / 2, 0, 99), new Point3d(2, 2.0005, 7) });

            Assert.Equal(new Point3d(10, 0, 0), added[0]);
            Assert.Equal(2, added[1].x, 3);
            Assert.Equal(added[1].x, added[1].y, 9);
            Assert.Equal(7, added[1].z);
            Assert.Equal(3, cdt.GetConstraints().Count);
            Assert.Equal(6, cdt.GetVertices().Count);
        }

        // A point inside a break line's box but far from the line is added where it is, not moved onto the line.
        [Fact]
        public void AddPoint_FarFromABreakLine_StaysWhereItIs()
        {
            var cdt = Square();
            cdt.AddSplitLine(new Point3d(0, 0, 0), new Point3d(10, 10, 10));

            Assert.Equal(new Point3d(2, 4, 7), cdt.AddPoint(new Point3d(2, 4, 7)));
            Assert.Equal(2, cdt.GetConstraints().Count);
        }

        [Fact]
        public void AddSplitLine_SplitsAtACrossingBreakLine_WithTheHeightInterpolatedAlongIt()
        {
            var cdt = Square();
            cdt.AddSplitLine(new Point3d(0, 0, 0), new Point3d(10, 10, 10));

            cdt.AddSplitLine(new Point3d(10, 0, 0), new Point3d(0, 10, 10));

            Assert.Equal(4, cdt.GetConstraints().Count);
            Assert.Contains(cdt.GetVertices(), v => v.IsAlmostEqualTo(new XYZ(5, 5, 5)));
            Assert.Equal(5, cdt.GetVertices().Count);
        }

        [Fact]
        public void Borders_AfterAnUpdate_AreTheHullEdges_AndOnlyInteriorPointsCount()
        {
            var cdt = Square();

            cdt.UpdateGeometryData();

            Assert.Equal(4, cdt.GetLineBorders().Count);
            Assert.Equal(1, cdt.GetInteriorPointsCount());
            Assert.True(cdt.IsBorderPoint(new XYZ(0, 10, 10)));
            Assert.False(cdt.IsBorderPoint(new XYZ(5, 5, 5)));
            Assert.Equal(8, cdt.GetEdges().Count);
            Assert.True(cdt.IsElemValid());
        }

        [Fact]
        public void Ray_HitsTheTriangleBelow_AtItsHeight_AndMissesOutsideTheTerrain()
        {
            var cdt = Square();
            cdt.UpdateGeometryData();

            var (mesh, hit) = cdt.IntersectWithRay(new Point3d(2, 3, 100), new Vector3d(0, 0, -1));
            var (_, miss) = cdt.IntersectWithRay(new Point3d(20, 3, 100), new Vector3d(0, 0, -1));

            Assert.NotNull(mesh);
            Assert.Equal(3, hit.Value.z, 9);
            Assert.Null(miss);
        }

        [Fact]
        public void MovePoints_OntoAnExistingVertex_GivesItTheNewHeight_AndOtherwiseMovesInPlan()
        {
            var cdt = Square();

            cdt.MovePoints(new List<Point3d> { new Point3d(5, 5, 5) }, new Vector3d(5, -5, 1));
            cdt.MovePoints(new List<Point3d> { new Point3d(5, 5, 5) }, new Vector3d(1, 0, 2));

            var vertices = cdt.GetVertices();
            Assert.Contains(vertices, v => v.IsAlmostEqualTo(new XYZ(10, 0, 6)));
            Assert.Contains(vertices, v => v.IsAlmostEqualTo(new XYZ(6, 5, 7)));
            Assert.Equal(5, vertices.Count);
        }

        [Fact]
        public void Copy_IsEditedApart_FromTheTriangulationItCameFrom()
        {
            var cdt = Square();
            cdt.AddSplitLine(new Point3d(0, 0, 0), new Point3d(10, 10, 10));
            cdt.UpdateGeometryData();

            var copy = cdt.Copy();
            copy.RemovePoints(new List<Point3d> { new Point3d(0, 0, 0) });
            copy.UpdateGeometryData();

            Assert.Equal(5, cdt.GetVertices().Count);
            Assert.Equal(2, cdt.GetConstraints().Count);
            Assert.Equal(4, copy.GetVertices().Count);
            Assert.Single(copy.GetConstraints());
            Assert.Equal(1, cdt.GetInteriorPointsCount());
        }

        [Fact]
        public void TriangulationEditor_MarksEachPoint_RaisesByTheOffset_AndKeepsOneShapePerBreakLine()
        {
            var doc = new Document();
            var uiApp = Host(doc);
            var editor = new TriangulationEditor(null, IoCContainer.MainResolve<IDirectContextVisualisator>());
            editor.UpdateUIDocument(uiApp.ActiveUIDocument);
            var corners = new List<XYZ> { new XYZ(0, 0, 0), new XYZ(10, 0, 0), new XYZ(10, 10, 0), new XYZ(0, 10, 0) };

            using (var t = new Transaction(doc, "edit"))
            {
                t.Start();
                editor.SetPoints(corners);
                editor.RaisePoints(new List<XYZ> { corners[2] }, 2.5);
                editor.AddSplitLine(corners[0], corners[2]);
                editor.AddSplitLine(corners[1], corners[3]);
                t.Commit();
            }

            Assert.Equal(4, TemporaryGraphicsManager.GetTemporaryGraphicsManager(doc).Controls.Count);
            var shapes = new FilteredElementCollector(doc).OfClass(typeof(DirectShape)).ToElements();
            Assert.Equal(4, shapes.Count);
            Assert.All(shapes, s => Assert.True(new MarkStorage().IsMarked(s)));
            Assert.True(editor.ContainsPoint(new XYZ(10, 10, 0)));
        }

        // A removed point loses its marker, and a moved one has its marker at its new place.
        [Fact]
        public void TriangulationEditor_MarkersFollowRemovedAndMovedPoints()
        {
            var doc = new Document();
            var uiApp = Host(doc);
            var editor = new TriangulationEditor(null, IoCContainer.MainResolve<IDirectContextVisualisator>());
            editor.UpdateUIDocument(uiApp.ActiveUIDocument);

            using (var t = new Transaction(doc, "edit"))
            {
                t.Start();
                editor.SetPoints(new List<XYZ> { new XYZ(0, 0, 0), new XYZ(10, 0, 0), new XYZ(10, 10, 0), new XYZ(0, 10, 0), new XYZ(5, 5, 0) });
                editor.RemovePoint(new XYZ(5, 5, 0));
                editor.MovePoints(new List<XYZ> { new XYZ(10, 10, 0) }, new XYZ(2, 2, 0));
                t.Commit();
            }

            var markers = TemporaryGraphicsManager.GetTemporaryGraphicsManager(doc).Controls.Values.Select(m => m.Position).ToList();
            Assert.Equal(4, markers.Count);
            Assert.Contains(markers, p => p.IsAlmostEqualTo(new XYZ(12, 12, 0)));
            Assert.DoesNotContain(markers, p => p.IsAlmostEqualTo(new XYZ(5, 5, 0)));
        }

        // Points and lines saved to a file read back as they were.
        [Fact]
        public void PointFileStore_ReadsBackWhatItSaved()
        {
            var store = new PointFileStore();
            var file = System.IO.Path.GetTempFileName();

            store.SaveToFile(file, new List<XYZ> { new XYZ(1.5, -2.25, 3) });
            var point = Assert.Single(store.ReadFromFile(file));
            store.SaveToFile(file, new List<Line> { Line.CreateBound(XYZ.Zero, new XYZ(4, 5, 6)) });
            var line = Assert.Single(store.ReadLinesFromFile(file));
            System.IO.File.Delete(file);

            Assert.True(point.IsAlmostEqualTo(new XYZ(1.5, -2.25, 3)));
            Assert.True(line.GetEndPoint(1).IsAlmostEqualTo(new XYZ(4, 5, 6)));
        }

        [Fact]
        public void SelectionFilter_AllowsOnlyMarkedElements_AndOnlyTheirPoints()
        {
            var doc = new Document();
            DirectShape marked, plain;
            using (var t = new Transaction(doc, "shapes"))
            {
                t.Start();
                marked = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
                marked.SetShape(new List<GeometryObject> { Point.Create(XYZ.Zero) });
                new MarkStorage().Set(marked);
                plain = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
                plain.SetShape(new List<GeometryObject> { Line.CreateBound(XYZ.Zero, XYZ.BasisX) });
                t.Commit();
            }
            var filter = new DocumentSelectionFilter(doc);

            Assert.True(filter.AllowElement(marked));
            Assert.False(filter.AllowElement(plain));
            Assert.True(filter.AllowReference(new Reference(marked), XYZ.Zero));
            Assert.False(filter.AllowReference(new Reference(plain), XYZ.Zero));
        }

        [Fact]
        public void VisualisationData_SplitsIntoChunksCountingFromZero_AndGathersPrimitivesThatSpanChunks()
        {
            var vertices = Enumerable.Range(0, 5).Select(i => (Vertex)new VertexPosition(new XYZ(i, 0, 0))).ToList();
            var primitives = new List<IndexPrimitive> { new IndexLine(0, 1), new IndexLine(2, 3), new IndexLine(1, 2) };

            var chunks = new VisualisationData(vertices, primitives).SplitData(2);

            Assert.Equal(3, chunks.Count);
            Assert.Equal(new[] { 1, 1, 1 }, chunks.Select(c => c.Primitives.Count).ToArray());
            var spanning = (IndexLine)chunks[2].Primitives[0];
            Assert.Equal((0, 1), (spanning.Index0, spanning.Index1));
            Assert.Equal(new[] { 1.0, 2.0 }, chunks[2].Vertices.Cast<VertexPosition>().Select(v => v.Position.X).ToArray());
        }
    }
}
