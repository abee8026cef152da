using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Linq;
using System.Windows.Forms;
using UltimateTopographyEditTool.Common.DTO;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.CurveTesselatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ConvexHullNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSketchCurvesDefinesNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.IsogypsManagerNS.IsogypsDataFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SynchronisationManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TriangulationColorDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.HighlightActionManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointsMouseHookNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointsSelectionManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Entities.FacesAdderNS.FaceSubAreaAnalyserNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PathAnalyserNS.MinimalDistanceAnalyserNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsMoverNS.PointMovePlaneManagerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.CoordinateTransformerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.SpecifySurfaceRegionNS.SketchPlaneCreatorNS;
using Xunit;

namespace EnvLoader.Tests
{
    /// <summary>
    /// The rules of the topography tool's shared working classes (CommonToolsNS) that its modes rest on.
    /// </summary>
    public class TopoEntitiesTests
    {
        // A point spacing more than twice the curve's length still puts a point at each end of the curve.
        [Fact]
        public void CurveTessellator_SpacingBeyondTwiceTheLength_KeepsBothEnds()
        {
            IoCContainer.CurrentState.Document = new Document();
            var tessellator = new CurveTessellator(null, new RTreeXYZComparer(), null, new TemporaryGraphicTopoPointsFactory());

            var points = tessellator.Tessellate(Line.CreateBound(XYZ.Zero, new XYZ(1, 0, 0)),
                new AddLinesTesselationSettings(AddLinesTesCurveOption.DistanceBetweenPoints, 5, 0, true));

            Assert.Equal(2, points.Count);
            Assert.Contains(points, p => p.XYZPoint.IsAlmostEqualTo(XYZ.Zero));
        }

        [Fact]
        public void InitialSketchCurvesDefines_GivesTwoEmptyLists_ForAnInvalidIdAndForAnElementThatIsNoTerrain()
        {
            var doc = new Document();
            var wall = doc.AddElement(new Wall());
            // Neither definer is reached for these ids, so none is needed.
            var defines = new InitialSketchCurvesDefines(null, null);

            foreach (var id in new[] { ElementId.InvalidElementId, wall.Id })
            {
                var (curves, loops) = defines.Get(doc, id);
                Assert.Empty(curves);
                Assert.Empty(loops);
            }
        }

        [Fact]
        public void ToposolidIsogypsDataFactory_ReadsEachContourRangeOfTheType_AndNothingForAnIdThatIsNoToposolidType()
        {
            var doc = new Document();
            var type = doc.AddElement(new ToposolidType());
            type.GetContourSetting().AddContourRange(0, 10, 0.5, new ElementId(BuiltInCategory.OST_TopographyContours));
            var factory = new ToposolidIsogypsDataFactory();

            var data = Assert.Single(factory.IsogypsData(doc, type.Id, 0, 10));
            Assert.Equal((0d, 10d, 0.5), (data.Start, data.Finish, data.Step));
            Assert.Equal(BuiltInCategory.OST_TopographyContours, data.Category);
            // The stand-in's items carry no ContourType, so each counts as a secondary contour.
            Assert.Equal(IsogypsType.SecondaryContour, data.Type);
            Assert.Empty(factory.IsogypsData(doc, ElementId.InvalidElementId, 0, 10));
        }

        [Fact]
        public void CellLine_HorizontalRunsAlongX_VerticalAlongY_AtIndexTimesCellSize()
        {
            var horizontal = new CellLine(3, 5, CellLineType.Horizontal).Line;
            var vertical = new CellLine(3, 5, CellLineType.Vertical).Line;

            Assert.True(horizontal.Direction.IsAlmostEqualTo(XYZ.BasisX));
            Assert.True(vertical.Direction.IsAlmostEqualTo(XYZ.BasisY));
            Assert.Equal(15, vertical.Origin.X, 9);
        }
        [Fact]
        public void SynchronisationManager_IsInTheModeFromSynchronizingUntilSynchronized()
        {
            var app = new UIControlledApplication();
            var manager = new SynchronisationManager();
            manager.Init(app);
            var doc = new Document();

            Assert.False(manager.IsInSynchronisationMode());
            app.ControlledApplication.RaiseSynchronizing(doc, false);
            Assert.True(manager.IsInSynchronisationMode());
            app.ControlledApplication.RaiseSynchronizing(doc, true);
            Assert.False(manager.IsInSynchronisationMode());
        }

        [Fact]
        public void HighlightActionManager_CtrlAdds_ShiftRemoves_BothInvert_NoneHighlightsAnew()
        {
            Assert.Equal(HighlightAction.AddToHighlighted, HighlightActionManager.GetHighlightAction(Keys.Control));
            Assert.Equal(HighlightAction.Unhighlight, HighlightActionManager.GetHighlightAction(Keys.Shift));
            Assert.Equal(HighlightAction.Invert, HighlightActionManager.GetHighlightAction(Keys.Control | Keys.Shift));
            Assert.Equal(HighlightAction.HighlightNew, HighlightActionManager.GetHighlightAction(Keys.None));
        }

        [Fact]
        public void TemporaryPointsMouseHook_ReportsMovesWhenActive_AndADragFromWhereTheButtonWentDown()
        {
            var hook = new TemporaryPointsMouseHook();
            var moves = new List<System.Drawing.Point?>();
            var drags = new List<(System.Drawing.Point?, System.Drawing.Point?)>();
            hook.Move += p => moves.Add(p);
            hook.MoveRectangle += (a, b) => drags.Add((a, b));

            hook.HandleMouse(0x0200, new System.Drawing.Point(1, 1));
            hook.Activate();
            hook.HandleMouse(0x0200, new System.Drawing.Point(2, 2));
            hook.HandleMouse(0x0201, new System.Drawing.Point(3, 3));
            hook.HandleMouse(0x0200, new System.Drawing.Point(9, 9));
            hook.Deactivate();

            Assert.Equal(new System.Drawing.Point?[] { new System.Drawing.Point(2, 2) }, moves);
            Assert.Equal((new System.Drawing.Point(3, 3), new System.Drawing.Point(9, 9)), Assert.Single(drags));
        }
        [Fact]
        public void TriangulationColor_IsTheElementsOverrideInTheView_ElseTheCategorysOverride_ElseTheCategorysColour()
        {
            var doc = new Document();
            var view = doc.AddElement(new View3D());
            var category = new Category(BuiltInCategory.OST_Toposolid) { LineColor = new Color(0, 128, 0) };
            var topo = doc.AddElement(new Wall { Category = category });
            var definer = new TriangulationColorDefiner();

            Assert.Equal(128, definer.GetTriangulationColor(doc, view.Id, ElementId.InvalidElementId, topo.Id).Green);
            view.SetCategoryOverrides(category.Id, new OverrideGraphicSettings().SetProjectionLineColor(new Color(0, 0, 255)));
            Assert.Equal(255, definer.GetTriangulationColor(doc, view.Id, ElementId.InvalidElementId, topo.Id).Blue);
            view.SetElementOverrides(topo.Id, new OverrideGraphicSettings().SetProjectionLineColor(new Color(255, 0, 0)));
            Assert.Equal(255, definer.GetTriangulationColor(doc, view.Id, ElementId.InvalidElementId, topo.Id).Red);
        }
        [Fact]
        public void ConvexHull_KeepsTheOuterPointsWithTheirElevations_AndGivesNoneForPointsOnOneLine()
        {
            var hull = new ConvexHullCreatorCreator();
            var corners = new[] { new XYZ(0, 0, 1), new XYZ(10, 0, 2), new XYZ(10, 10, 3), new XYZ(0, 10, 4) };

            var result = hull.Get(new Document(), new List<XYZ>(corners) { new XYZ(5, 5, 9), new XYZ(2, 3, 9) });

            Assert.Equal(4, result.Count);
            Assert.All(corners, c => Assert.Contains(result, r => r.IsAlmostEqualTo(c)));
            Assert.Empty(hull.Get(new Document(), new List<XYZ> { XYZ.Zero, new XYZ(1, 1, 0), new XYZ(2, 2, 5) }));
        }

        [Fact]
        public void CoordinateTransformer_PlacesAModelPointInTheViewWindowByTheTwoZoomCorners()
        {
            var doc = new Document();
            doc.ActiveView = doc.AddElement(new ViewPlan());

            // The stand-in's window spans 300..1900 by 200..1000 and shows the model from (-50, -25) to (50, 25).
            var screen = new CoordinateTransformer(null).FromRevitToScreen(new UIDocument(doc), new XYZ(25, 0, 0));

            Assert.Equal(new System.Drawing.Point(1500, 600), screen);
        }

        [Fact]
        public void SketchPlaneCreator_TopClipAtLevelAbove_PutsThePlaneAtTheViewsOwnLevel()
        {
            var doc = new Document();
            var plan = ViewPlan.Create(doc, ElementId.InvalidElementId, Level.Create(doc, 3).Id);
            var range = plan.GetViewRange();
            range.SetLevelId(PlanViewPlane.TopClipPlane, PlanViewRange.LevelAbove);
            plan.SetViewRange(range);
            plan.SketchPlane = null;
            var creator = new SketchPlaneCreator(null);
            creator.Reset();

            creator.Set(plan);

            Assert.Equal(3, plan.SketchPlane.GetPlane().Origin.Z, 9);
        }

        // A sub-area's border takes only points on its segment: not one beside it, nor one on its line past an end.
        [Fact]
        public void UVLine_IsOnLine_OnlyForPointsOnTheSegment()
        {
            var border = new UVLine(new UV(0, 0), new UV(2, 0));

            Assert.True(border.IsOnLine(new UV(1, 0)));
            Assert.False(border.IsOnLine(new UV(1, -5)));
            Assert.False(border.IsOnLine(new UV(3, 0)));
        }

        // On a closed chain, a route past the chain's start takes the curve that leaves the start too.
        [Fact]
        public void MinimalDistanceAnalyser_ShortestRoutePastTheStartOfAClosedChain_TakesBothCurves()
        {
            var doc = new Document();
            var xyz = new[] { new XYZ(0, 0, 0), new XYZ(10, 0, 0), new XYZ(10, 10, 0), new XYZ(0, 1, 0) };
            var points = xyz.Select(x => (ITopoPoint)new TopoPoint(doc, x, false)).ToList();
            points.Add(points[0]);
            var curves = Enumerable.Range(0, 4).Select(i => (Curve)Line.CreateBound(xyz[i], xyz[(i + 1) % 4])).ToList();

            var route = new MinimalDistanceAnalyser().GetPoints(points[3], points[1], points, curves, PreliminaryPath.Shortest);

            Assert.Equal(11, route.curves.Sum(c => c.Length), 9);
        }

        // A point moved along a direction lands where that line crosses the plane.
        [Fact]
        public void PointMovePlaneManager_ProjectOnPlane_GivesWhereTheLineCrossesThePlane()
        {
            var manager = new PointMovePlaneManager();
            manager.CreatePlane(XYZ.BasisZ, new XYZ(0, 0, 2));

            var projected = manager.ProjectOnPlane(new XYZ(1, 2, 7), XYZ.BasisZ.Negate());

            Assert.True(projected.IsAlmostEqualTo(new XYZ(1, 2, 2)), projected.ToString());
        }
    }
}
