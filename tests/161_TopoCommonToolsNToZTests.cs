using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.CommonToolsNS.NotEditableTopographyCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsToCurveElevatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SketchPlaneManagerNS.SketchPlaneFactoriesNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Storages.MarkStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopographyTopFacesDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoSelectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidSketchManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.VisibleContoursCollectorNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Tools;
using Xunit;

namespace EnvLoader.Tests
{
    /// <summary>
    /// The rules of the topography tool's working classes (CommonToolsNS N-Z) that its edit modes rest on.
    /// </summary>
    public class TopoCommonToolsNToZTests
    {
        private static readonly List<XYZ> SurfacePoints = new List<XYZ> { new XYZ(0, 0, 0), new XYZ(10, 0, 0), new XYZ(0, 10, 0) };

        private static BuildingPad CreatePad(Document doc, ElementId hostId)
        {
            var corners = new[] { new XYZ(1, 1, 0), new XYZ(3, 1, 0), new XYZ(1, 3, 0) };
            var loop = CurveLoop.Create(Enumerable.Range(0, 3).Select(i => (Curve)Line.CreateBound(corners[i], corners[(i + 1) % 3])).ToList());
            var pad = BuildingPad.Create(doc, new ElementId(7), new ElementId(8), new List<CurveLoop> { loop });
            pad.HostId = hostId;
            return pad;
        }

        [Fact]
        public void TopoSelector_ForASelectedPadsOwnSurface_GivesTheSurfaceThePadCutsInto_ButAPlainSurfaceSelectedWithItWins()
        {
            var doc = new Document();
            var host = TopographySurface.Create(doc, SurfacePoints);
            var pad = CreatePad(doc, host.Id);
            var padSurface = TopographySurface.Create(doc, SurfacePoints);
            padSurface.AssociatedBuildingPadId = pad.Id;
            var uiapp = new UIApplication(doc.Application) { ActiveUIDocument = new UIDocument(doc) };
            var selector = new TopoSelector(new FiltersFactory(new MarkStorage(), null));

            uiapp.ActiveUIDocument.Selection.SetElementIds(new List<ElementId> { padSurface.Id });
            Assert.Equal(host.Id, selector.GetElementId(uiapp));
            // A plain surface selected with the pad's surface: the plain one is the terrain picked.
            var other = TopographySurface.Create(doc, SurfacePoints);
            uiapp.ActiveUIDocument.Selection.SetElementIds(new List<ElementId> { padSurface.Id, other.Id });
            Assert.Equal(other.Id, selector.GetElementId(uiapp));
        }

        [Fact]
        public void SketchLoop_ChainsItsCurvesClockwise_AndTessellatesLinesInPiecesShorterThanItsStep()
        {
            // A square of side 4 drawn counterclockwise, its second side the wrong way round.
            var curves = new List<Curve>
            {
                Line.CreateBound(new XYZ(0, 0, 0), new XYZ(4, 0, 0)),
                Line.CreateBound(new XYZ(4, 4, 0), new XYZ(4, 0, 0)),
                Line.CreateBound(new XYZ(4, 4, 0), new XYZ(0, 4, 0)),
                Line.CreateBound(new XYZ(0, 4, 0), new XYZ(0, 0, 0))
            };

            var loop = new SketchLoop(new Document(), curves.Select(c => new SketchCurve(c)).ToList());

            var ordered = loop.GetCurves();
            Assert.True(loop.IsValid());
            Assert.False(GeomUtils.IsCounterclockwise(ordered));
            Assert.All(Enumerable.Range(0, 4), i => Assert.True(ordered[i].GetEndPoint(1).IsAlmostEqualTo(ordered[(i + 1) % 4].GetEndPoint(0))));
            // Each side of 4 goes in 5 pieces; the end of a side is the start of the next.
            Assert.Equal(20, loop.TessellateCurves(TessellationMode.Precise).Count);
        }

        // Split at two points, one of them off the loop: the loop is split at the other one only.
        [Fact]
        public void SketchLoop_SplitAtTwoPointsOneOffTheLoop_SplitsAtTheOtherOnly()
        {
            var corners = new[] { new XYZ(0, 0, 0), new XYZ(4, 0, 0), new XYZ(4, 4, 0), new XYZ(0, 4, 0) };
            var curves = Enumerable.Range(0, 4).Select(i => new SketchCurve(Line.CreateBound(corners[i], corners[(i + 1) % 4]))).ToList();
            var loop = new SketchLoop(new Document(), curves);

            loop.Split(new XYZ(2, 0, 0), new XYZ(20, 20, 0));

            Assert.Equal(5, loop.GetCurves().Count);
        }

        [Fact]
        public void NotEditableTopographyCreator_WithNoSketch_RebuildsTheSurfaceFromItsMesh()
        {
            var doc = new Document();
            var surface = TopographySurface.Create(doc, SurfacePoints, new List<PolymeshFacet> { new PolymeshFacet(0, 1, 2) });
            var uiapp = new UIApplication(doc.Application) { ActiveUIDocument = new UIDocument(doc) };

            var rebuilt = IoCContainer.ResolveMain<INotEditableTopographyCreator>().MakeNotEditable(uiapp, surface, new List<Curve>());

            Assert.NotEqual(surface.Id, rebuilt.Id);
            Assert.Equal(SurfacePoints.Count, rebuilt.GetPoints().Count(p => SurfacePoints.Any(q => q.IsAlmostEqualTo(p))));
        }

        [Fact]
        public void PointsToCurveElevator_GivesTheHeightOfTheCurveAboveThePoint_NotOfACloserOneBesideIt()
        {
            var curves = new List<Curve>
            {
                Line.CreateBound(new XYZ(0, 0, 10), new XYZ(10, 0, 10)),
                Line.CreateBound(new XYZ(0, 1, 0), new XYZ(10, 1, 0))
            };

            var elevations = IoCContainer.ResolveMain<IPointsToCurveElevator>().Elevate(new List<XYZ> { new XYZ(5, 0, 0) }, curves);

            Assert.Equal(10, elevations.Single());
        }

        [Fact]
        public void VisibleContoursDefiner_JoinsTheLastRunToTheFirst_WhenTheLoopWrapsBetweenThem()
        {
            // Eight points round a loop; the points 0-2 and 5-7 are visible, 7 being next to 0.
            var ring = Enumerable.Range(0, 8).Select(i => new XYZ(i, i * i, 0)).ToList();
            var visible = new[] { 0, 1, 2, 5, 6, 7 }.Select(i => new VisiblePoint(ring[i], ring[(i + 7) % 8], ring[(i + 1) % 8], null)).ToList();

            var contours = new VisibleContoursDefiner().Get(visible, new XYZ(0, 0, 10));

            Assert.Equal(new[] { 5, 6, 7, 0, 1, 2 }.Select(i => ring[i]), contours.Single().VisiblePoints.Select(p => p.Point));
        }

        // The box of a mesh triangle spans its three corners.
        [Fact]
        public void RectangleCreator_BoundsAMeshTriangleByItsThreeCorners()
        {
            var mesh = new Mesh(new List<XYZ> { new XYZ(0, 0, 0), new XYZ(10, 0, 0), new XYZ(0, 5, 0) }, new[] { (0, 1, 2) });

            var box = IoCContainer.ResolveMain<IRectangleCreator>().GetRectangle(mesh.get_Triangle(0));

            Assert.InRange(box.Max[0], 9.9f, 10.1f);
            Assert.InRange(box.Max[1], 4.9f, 5.1f);
        }

        // Two triangles that meet at one corner give border loops that each run end to start.
        [Fact]
        public void TopoBordersThroughIndexes_KeepsEachLoopEndToStart_WhereTwoTrianglesMeetAtACorner()
        {
            var mesh = new Mesh(new List<XYZ> { new XYZ(0, 0, 0), new XYZ(1, 0, 0), new XYZ(1, 1, 0), new XYZ(2, 1, 0), new XYZ(2, 2, 0) }, new[] { (0, 1, 2), (2, 3, 4) });

            var loops = IoCContainer.ResolveMain<UltimateTopographyEditTool.Entities.CommonToolsNS.TopoBordersDefinerNS.ITopoBordersAnalyser>().GetBorders(mesh);

            Assert.All(loops, l => Assert.True(Enumerable.Range(0, l.Count).All(i => l[i].GetEndPoint(1).IsAlmostEqualTo(l[(i + 1) % l.Count].GetEndPoint(0)))));
        }

        // Reset gives a plan view back the sketch plane it had before the tool set its own.
        [Fact]
        public void ViewPlanSketchPlaneFactory_Reset_GivesTheViewBackItsOwnSketchPlane()
        {
            var doc = new Document();
            var view = ViewPlan.Create(doc, ElementId.InvalidElementId, ElementId.InvalidElementId);
            var own = view.SketchPlane;
            var factory = new ViewPlanSketchPlaneFactory(view);
            view.SketchPlane = SketchPlane.Create(doc, Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, 5)));

            factory.Reset();

            Assert.Same(own, view.SketchPlane);
        }

        // Each triangle of a terrain mesh gives one face.
        [Fact]
        public void TopographyTopFacesDefiner_GivesAFaceForEachTriangleOfTheMesh()
        {
            var vertices = new List<XYZ> { new XYZ(0, 0, 0), new XYZ(10, 0, 1), new XYZ(10, 10, 2), new XYZ(0, 10, 1) };
            var mesh = new Mesh(vertices, new List<int[]> { new[] { 0, 1, 2 }, new[] { 0, 2, 3 } });

            var faces = IoCContainer.ResolveMain<ITopographyTopFacesDefiner>().Get(mesh);

            Assert.Equal(2, faces.Count);
        }

        // A floor's sketch takes new curves: the manager set up from a floor holds what the edit needs.
        [Fact]
        public void ToposolidSketchManager_InitWithAFloor_AddsTheCurvesToItsSketch()
        {
            var doc = new Document();
            var p = new[] { new XYZ(0, 0, 0), new XYZ(10, 0, 0), new XYZ(10, 10, 0), new XYZ(0, 10, 0) };
            Floor floor;
            using (var t = new Transaction(doc, "floor"))
            {
                t.Start();
                floor = Floor.Create(doc, new List<CurveLoop> { CurveLoop.Create(Enumerable.Range(0, 4).Select(i => (Curve)Line.CreateBound(p[i], p[(i + 1) % 4])).ToList()) },
                    ElementId.InvalidElementId, ElementId.InvalidElementId);
                t.Commit();
            }
            var manager = IoCContainer.ResolveMain<IToposolidSketchManager>();
            manager.Init(floor);

            manager.ModifySketch(new List<ElementId>(), new List<Curve> { Line.CreateBound(new XYZ(2, 2, 0), new XYZ(5, 2, 0)) });

            Assert.Single(new FilteredElementCollector(doc).OfClass(typeof(ModelCurve)).ToElements());
        }

        // A 3D view with no work plane level of its own hides the levels it shows, and does not fail on the missing one.
        [Fact]
        public void View3DSketchPlaneFactory_WithNoWorkPlaneLevel_HidesTheLevelsTheViewShows()
        {
            var doc = new Document();
            var view = doc.AddElement(new View3D());
            var level = Level.Create(doc, 0);
            level.Category = new Category(BuiltInCategory.OST_Levels);

            new View3DSketchPlaneFactory(view).ResetViewSettings();

            Assert.True(level.IsHidden(view));
        }
    }
}
