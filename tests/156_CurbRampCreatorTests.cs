using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurbRampCreator;
using CurbRampCreator.Common;
using CurbRampCreator.CurbRampCreatorView;
using CurbRampCreator.Entities;
using CurbRampCreator.Handlers;
using CurbRampCreator.Main.Selection.Highlight;
using CurbRampCreator.Storage;
using Xunit;

namespace EnvLoader.Tests
{
    [Collection("Host idle events and cut/fill")] // ExternalEvent.ExecutePending runs every raised event; the tool's settings are static
    public class CurbRampCreatorTests
    {
        private static UIApplication Model()
        {
            var doc = new Document();
            var view = doc.AddElement(new View3D { ViewDirection = new XYZ(-1, 1, -1).Normalize() });
            doc.ActiveView = view;
            return new UIApplication(new Application()) { ActiveUIDocument = new UIDocument(doc) };
        }

        [Fact]
        public void Command_StopsAtTheLicenceRefusal_BehindItTheFirstIdleMomentOpensTheWindow()
        {
            var uiapp = Model();
            var message = string.Empty;
            Assert.Throws<UnauthorizedAccessException>(() =>
                new Command().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
            Assert.Equal(Result.Succeeded, new App().OnStartup(new UIControlledApplication()));

            // Behind the check the command starts the facade: the request waits for the host's idle moment.
            ApplicationFacade.Start(uiapp);
            Assert.Equal(GlobalType.Run, ApplicationSettings.GlobalType);
            ExternalEvent.ExecutePending(uiapp);

            // The first request opens the window, whose WPF type Mono cannot load: the handler reports it and ends the session.
            Assert.Equal(GlobalType.Exit, ApplicationSettings.GlobalType);
            Assert.Null(ApplicationSettings.CurbRampViewModel);
            ApplicationSettings.UndoRedoMode = UndoRedoMode.Undo;
            ExternalEvent.ExecutePending(uiapp);
            Assert.Equal(UndoRedoMode.Undo, ApplicationSettings.UndoRedoMode); // nothing runs any more
        }

        [Fact]
        public void RequestHandler_RunsTheCurrentModeAtEachIdleMoment_UndoRedoFirst_UntilTheWindowCloses()
        {
            var uiapp = Model();
            ApplicationSettings.ResetAllSettings();
            // The window publishes its model when it has loaded (defaults: no target, no family).
            ApplicationSettings.CurbRampViewModel = (CurbRampViewModel)FormatterServices.GetUninitializedObject(typeof(CurbRampViewModel));

            ApplicationFacade.MakeRequestWithoutForm(RequestId.TwoPointsAutoMode);

            foreach (var mode in new[] { RequestId.TwoPointsAutoMode, RequestId.FourPointsManualMode })
            {
                ApplicationSettings.CurrentState = mode; // the window's mode buttons
                ExternalEvent.ExecutePending(uiapp); // the pick is cancelled (Esc): the model stays as it is
                Assert.Equal(GlobalType.Run, ApplicationSettings.GlobalType);
                Assert.Empty(new FilteredElementCollector(uiapp.ActiveUIDocument.Document).OfClass(typeof(DirectShape)));

                // The handler raised the current mode again; an undo asked for by the window runs in its place, once.
                ApplicationSettings.UndoRedoMode = UndoRedoMode.Undo;
                ExternalEvent.ExecutePending(uiapp);
                Assert.Equal(UndoRedoMode.None, ApplicationSettings.UndoRedoMode);
            }

            ApplicationSettings.GlobalType = GlobalType.Exit; // the window closes
            ExternalEvent.ExecutePending(uiapp);
            ApplicationSettings.UndoRedoMode = UndoRedoMode.Undo;
            ExternalEvent.ExecutePending(uiapp);
            Assert.Equal(UndoRedoMode.Undo, ApplicationSettings.UndoRedoMode);
            ApplicationSettings.ResetAllSettings();
        }

        [Fact]
        public void UserFormDataStorage_KeepsOneSettingsRecord_AndLeavesAProjectWithoutOneAsItIs()
        {
            var doc = new Document();
            using (var t = new Transaction(doc, "settings"))
            {
                t.Start();
                UserFormDataStorage.StorageRampJsonData(doc, "{\"RampMode\":\"x\"}", false);
                Assert.Equal(string.Empty, UserFormDataStorage.GetRampJsonData(doc));

                UserFormDataStorage.StorageRampJsonData(doc, "{\"RampMode\":\"FourPointsManualMode\"}", true);
                UserFormDataStorage.StorageRampJsonData(doc, "{\"RampMode\":\"TwoPointsAutoMode\"}", false);
                t.Commit();
            }
            Assert.Single(new FilteredElementCollector(doc).OfClass(typeof(Autodesk.Revit.DB.ExtensibleStorage.DataStorage)));
            Assert.Equal("{\"RampMode\":\"TwoPointsAutoMode\"}", UserFormDataStorage.GetRampJsonData(doc));
        }

        private static OneSidePoints Side(double flareX, double botX, double reach = 0) =>
            new OneSidePoints { SideFlareOnEdge = new XYZ(flareX, 0, 0), StartingPointBot = new XYZ(botX, 0, 0), RunningLength = reach };

        [Fact]
        public void TempDataForInterpolation_RunsFromTheFirstPickedSidesFlareAcrossTheRampToTheOtherFlare()
        {
            var data = new DataFromSelection { PickedEdge = Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)) };
            var points = new RampPoints { LeftSide = Side(8, 6), RightSide = Side(2, 4), IsLeftFirst = false };

            var intervals = new TempDataForInterpolation(points, data).Intervals
                .Select(i => new[] { Math.Round(i.Item1.ParameterOnEdge, 6), Math.Round(i.Item2.ParameterOnEdge, 6) }).ToList();

            Assert.Equal(new[] { new[] { 2.0, 4.0 }, new[] { 4.0, 6.0 }, new[] { 6.0, 8.0 } }, intervals);
        }

        [Fact]
        public void RampPoints_ExtendedSidePointsStandInForTheRealOnes_WhichAreKept_AndPointsOutOfReachStay()
        {
            // The sketch boundary is the line y = 3; the left side reaches 5 from the edge, the right side 2.
            var boundary = new List<Curve> { Line.CreateBound(new XYZ(-10, 3, 0), new XYZ(20, 3, 0)) };
            var points = new RampPoints { LeftSide = Side(1, 2, 5), RightSide = Side(7, 8, 2) };

            points.ExtendToBoundary(boundary);
            points.TemporaryReplacingRealPointsWithSketchPoints();

            Assert.True(points.IsExtended);
            Assert.True(points.LeftSide.StartingPointBot.IsAlmostEqualTo(new XYZ(2, 3, 0), 1e-6));
            Assert.True(points.LeftSide.SideFlareOnEdge.IsAlmostEqualTo(new XYZ(1, 3, 0), 1e-6));
            Assert.True(points.LeftSide.TempStartBot.IsAlmostEqualTo(new XYZ(2, 0, 0), 1e-6));
            Assert.True(points.RightSide.StartingPointBot.IsAlmostEqualTo(new XYZ(8, 0, 0), 1e-6)); // 3 is beyond its reach
            Assert.Null(points.RightSide.ExtendStartBot);
        }

        [Fact]
        public void ElevationCheck_RefusesARampBelowAVariableFloorOnARaisedLevel()
        {
            var uiapp = Model();
            var doc = uiapp.ActiveUIDocument.Document;
            var structure = CompoundStructure.CreateSimpleCompoundStructure(new List<CompoundStructureLayer> { new CompoundStructureLayer(1, MaterialFunctionAssignment.Structure, ElementId.InvalidElementId) });
            structure.VariableLayerIndex = 0;
            var type = doc.AddElement(new FloorType { Name = "Slab" });
            type.SetCompoundStructure(structure);
            var p = new[] { new XYZ(0, 0, 10), new XYZ(10, 0, 10), new XYZ(10, 10, 10), new XYZ(0, 10, 10) };
            Floor floor;
            using (var t = new Transaction(doc))
            {
                t.Start();
                floor = Floor.Create(doc, new List<CurveLoop> { CurveLoop.Create(Enumerable.Range(0, 4).Select(i => (Curve)Line.CreateBound(p[i], p[(i + 1) % 4])).ToList()) }, type.Id, Level.Create(doc, 10).Id);
                t.Commit();
            }
            var data = new DataFromSelection { PickedHostElement = floor.Id.Value.ToString() };
            // The floor sits on its level at 10 with no offset: ramp bottoms at 5 lie under it, at 12 above it.
            RampPoints Bottoms(double z) => new RampPoints { LeftSide = new OneSidePoints { StartingPointBot = new XYZ(1, 0, z) }, RightSide = new OneSidePoints { StartingPointBot = new XYZ(9, 0, z) } };
            Assert.False(data.CheckIfCanSetElevationForCurrentHostObject(uiapp, Bottoms(5)));
            Assert.True(data.CheckIfCanSetElevationForCurrentHostObject(uiapp, Bottoms(12)));
        }

        [Fact]
        public void CurveLoopsBL_ChainsLooseCurvesIntoLoops_OuterCounterclockwiseInnerClockwise()
        {
            Curve[] Square(double a, bool clockwise)
            {
                var p = new[] { new XYZ(-a, -a, 0), new XYZ(a, -a, 0), new XYZ(a, a, 0), new XYZ(-a, a, 0) };
                if (clockwise) p = p.Reverse().ToArray();
                return Enumerable.Range(0, 4).Select(i => (Curve)Line.CreateBound(p[i], p[(i + 1) % 4])).ToArray();
            }
            var outer = Square(10, true);
            var inner = Square(2, false);
            // The curves come in no order; the outer loop first, as the host's edges list it.
            var curves = new List<Curve> { outer[0], outer[2], outer[1], outer[3], inner[3], inner[0], inner[2], inner[1] };

            var loops = CurveLoopsBL.CreateCurveLoops(curves).ToList();
            CurveLoopsBL.FlipCurveLoops(new Document(), loops);

            Assert.Equal(2, loops.Count);
            Assert.True(loops[0].IsCounterclockwise(XYZ.BasisZ));
            Assert.False(loops[1].IsCounterclockwise(XYZ.BasisZ));
            Assert.Equal(80, loops[0].GetExactLength(), 6);
        }

        [Fact]
        public void WorkPlaneManager_OnAPlanWithNoWorkPlaneGridOfItsOwn_HidesTheGridsTheViewShows()
        {
            var doc = new Document();
            var view = doc.AddElement(new ViewPlan());
            var grid = doc.AddElement(new DirectShape { Category = new Category(BuiltInCategory.OST_IOSSketchGrid) });

            new WorkPlaneManager(view).ResetViewSettings();

            Assert.True(grid.IsHidden(view));
        }

        [Fact]
        public void ViewCategoryCleaner_ShowsHiddenLinks_AndKeepsTheGenericModelsOfAViewThatHidThemOutOfSight()
        {
            var doc = new Document();
            var view = doc.AddElement(new View3D());
            var links = doc.Settings.Categories.get_Item(BuiltInCategory.OST_RvtLinks).Id;
            var generic = doc.Settings.Categories.get_Item(BuiltInCategory.OST_GenericModel).Id;
            var shape = doc.AddElement(new DirectShape { Category = new Category(BuiltInCategory.OST_GenericModel) });
            view.SetCategoryHidden(links, true);
            view.SetCategoryHidden(generic, true);

            new ViewCategoryCleaner().ApplyToViews(doc, new List<View> { view }, new List<ElementId>());

            Assert.False(view.GetCategoryHidden(links));
            Assert.False(view.GetCategoryHidden(generic));
            Assert.True(shape.IsHidden(view));
        }

        [Fact]
        public void SketchPlaneFactory_WithNoWorkPlaneGridOfItsOwn_HidesTheGridsTheViewShows()
        {
            var doc = new Document();
            var view = doc.AddElement(new View3D());
            var grid = doc.AddElement(new DirectShape { Category = new Category(BuiltInCategory.OST_IOSSketchGrid) });

            new SketchPlaneFactory(view).ResetViewSettings();

            Assert.True(grid.IsHidden(view));
        }

        [Fact]
        public void HighlightedCurve_GivesAStretchThatLiesBeforeOneAlreadyTaken()
        {
            var edge = new HighlightedCurve(Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)), new ElementId(1));
            edge.CreateCurveBetweenPoints(0.5, 0.7, true);

            var stretch = edge.CreateCurveBetweenPoints(0.1, 0.3, true);

            Assert.NotNull(stretch);
            Assert.Equal(2, stretch.Length, 6);
        }
    }
}
