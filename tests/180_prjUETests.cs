using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using EnvDimensionManager;
using EnvDimensionManager.DimensionClass;
using EnvDimensionManager.TagClass;
using FenriTro.Refactoring.Points;
using prjUE;
using Xunit;

namespace EnvLoader.Tests
{
    public class PrjUETests
    {
        // A project with a level, its plan, a 3D view (active), a solid fill, an elevation view type and one
        // straight wall 20 ft long along X, 10 ft high.
        private static (Document doc, UIDocument uidoc, View3D view3D, Wall wall) WallProject()
        {
            var doc = new Document();
            var level = doc.AddElement(new Level { Name = "L1" });
            ViewPlan.Create(doc, ElementId.InvalidElementId, level.Id);
            var view3D = doc.AddElement(new View3D());
            doc.ActiveView = view3D;
            doc.AddElement(new FillPatternElement(new FillPattern("<Solid fill>", FillPatternTarget.Drafting) { IsSolidFill = true }));
            doc.AddElement(new ViewFamilyType { Name = "Elevation", ViewFamily = ViewFamily.Elevation });
            var type = doc.AddElement(new WallType { Name = "Generic 200", Width = 0.66 });
            var wall = doc.AddElement(new Wall(Line.CreateBound(XYZ.Zero, new XYZ(20, 0, 0)), type, level.Id, 10));
            var uidoc = new UIDocument(doc);
            iCurve.Init(uidoc.Application);
            return (doc, uidoc, view3D, wall);
        }

        private static T InTransaction<T>(Document doc, Func<T> action)
        {
            using (var t = new Transaction(doc, "test"))
            {
                t.Start();
                var result = action();
                t.Commit();
                return result;
            }
        }

        [Fact]
        public void WallLayoutCommands_RefuseWithoutALicence()
        {
            var (doc, uidoc, _, _) = WallProject();
            string message = null;
            Assert.Throws<UnauthorizedAccessException>(() => new prjUEMain().Execute(new ExternalCommandData(uidoc.Application), ref message, new ElementSet()));
            Assert.Throws<UnauthorizedAccessException>(() => new prjUEUpdateCommand().Execute(new ExternalCommandData(uidoc.Application), ref message, new ElementSet()));
        }

        [Fact]
        public void WallLayout_PaintsThePickedWallsFaces_OpensANewElevation_AndPutsThePaintBack()
        {
            var (doc, uidoc, _, wall) = WallProject();
            var face = HostObjectUtils.GetSideFaces(wall, ShellLayerType.Exterior)[0];
            var faceObject = (Face)wall.GetGeometryObjectFromReference(face);
            var otherFace = (Face)wall.GetGeometryObjectFromReference(HostObjectUtils.GetSideFaces(wall, ShellLayerType.Interior)[0]);
            var brick = doc.AddElement(new Material { Name = "Brick" });
            doc.Paint(wall.Id, faceObject, brick.Id);
            var main = new prjUEMain();
            var material = InTransaction(doc, () => main.CreateMaterialForSelectingFace(doc, "2025"));

            var wamp = new List<clWallAnaliticModel>();
            prjUEMain.AddToWamp(doc, wamp, wall);
            List<List<clSection>> sizes = null;
            var lol = mRecurs.GetWallLists(doc, ref wamp, ref sizes, 0.34);
            mGeometricG.ParseLoL(ref lol, ref wamp);
            mGeometricG.UNIONLOL(doc, ref lol, ref wamp);
            var oldFace = new List<clOldFace>();
            clAnaliticModel model = null;
            var models = new List<clAnaliticModel>();
            var teeCurves = new List<Curve>();
            bool someWallNotPainted = false;
            prjUEMain.InitLOAM(doc, uidoc.Application, uidoc, 0.34, ref someWallNotPainted, ref model, ref models, ref teeCurves, new Transaction(doc, "Unfolded Edit"),
                new List<ElementId> { wall.Id }, wamp, new List<Wall> { wall }, lol, ref oldFace, face, material);

            Assert.Equal(material.Id, doc.GetPaintedMaterial(wall.Id, faceObject));
            var elevation = main.createElevationView(uidoc, doc, ref model);
            Assert.Equal(ViewType.Elevation, elevation.ViewType);
            Assert.Same(elevation, doc.ActiveView);
            Assert.False(model.isXYChange);

            main.RemoveOldFace(doc, oldFace);
            Assert.Equal(brick.Id, doc.GetPaintedMaterial(wall.Id, faceObject));
            Assert.False(doc.IsPainted(wall.Id, otherFace));
        }

        [Fact]
        public void SelectionMaterial_IsMadeAnewEachTime_InTheHostsSelectionColour()
        {
            var (doc, _, _, _) = WallProject();
            var main = new prjUEMain();
            var first = InTransaction(doc, () => main.CreateMaterialForSelectingFace(doc, "2025"));
            var second = InTransaction(doc, () => main.CreateMaterialForSelectingFace(doc, "2025"));

            Assert.False(first.IsValidObject);
            Assert.Single(new FilteredElementCollector(doc).OfClass(typeof(Material)).Cast<Material>(), m => m.Name == "TempEnvironmentSelectMaterial");
            var selection = ColorOptions.GetColorOptions();
            Assert.Equal(selection.SelectionColor.Red, second.Color.Red);
            Assert.Equal(selection.SelectionSemitransparent ? 50 : 0, second.Transparency);
        }

        [Fact]
        public void WallFaceFilter_LetsOnlyTheSideFacesOfTheSelectedWallsBePicked()
        {
            var (doc, _, _, wall) = WallProject();
            var other = doc.AddElement(new Wall(Line.CreateBound(new XYZ(0, 5, 0), new XYZ(20, 5, 0)), wall.WallType, wall.LevelId, 10));
            var filter = new WallFaceFilter(doc) { SelectedWallsIds = new List<ElementId> { wall.Id } };

            Assert.True(filter.AllowElement(wall));
            Assert.False(filter.AllowElement(other));
            Assert.True(filter.AllowReference(HostObjectUtils.GetSideFaces(wall, ShellLayerType.Interior)[0], XYZ.Zero));
            Assert.False(filter.AllowReference(HostObjectUtils.GetTopFaces(wall)[0], XYZ.Zero));
        }

        [Fact]
        public void CommandsAreAvailable_TheLayoutIn3DViews_TheUpdateInElevationsOnly()
        {
            var (doc, uidoc, _, _) = WallProject();
            Assert.True(new prjUEMain().IsCommandAvailable(uidoc.Application, null));
            Assert.False(new prjUEUpdateCommand().IsCommandAvailable(uidoc.Application, null));

            doc.ActiveView = doc.AddElement(new ViewSection { ViewType = ViewType.Elevation });
            Assert.False(new prjUEMain().IsCommandAvailable(uidoc.Application, null));
            Assert.True(new prjUEUpdateCommand().IsCommandAvailable(uidoc.Application, null));
            doc.ActiveView = doc.AddElement(new ViewSection());
            Assert.False(new prjUEUpdateCommand().IsCommandAvailable(uidoc.Application, null));
        }

        [Fact]
        public void UpdateWallLayout_RedrawsTheLayoutsDimensionsAndTags_OnTheRegionsAndLinesThatReplaceTheirs()
        {
            var doc = new Document();
            var view = doc.AddElement(new ViewSection { ViewType = ViewType.Elevation, ViewDirection = XYZ.BasisY.Negate() });
            var regionType = doc.AddElement(new FilledRegionType { Name = "Wall" });
            var front = doc.AddElement(new GraphicsStyle { Name = "Front" });
            FilledRegion Region(double x) => FilledRegion.Create(doc, regionType.Id, view.Id, new List<CurveLoop> { CurveLoop.Create(new List<Curve>
            {
                Line.CreateBound(new XYZ(x, 0, 0), new XYZ(x + 4, 0, 0)), Line.CreateBound(new XYZ(x + 4, 0, 0), new XYZ(x + 4, 0, 3)),
                Line.CreateBound(new XYZ(x + 4, 0, 3), new XYZ(x, 0, 3)), Line.CreateBound(new XYZ(x, 0, 3), new XYZ(x, 0, 0))
            }) });
            DetailCurve Ground(double x)
            {
                var curve = doc.Create.NewDetailCurve(view, Line.CreateBound(new XYZ(x, 0, 0), new XYZ(x + 4, 0, 0)));
                curve.LineStyle = front;
                return curve;
            }
            List<object> data;
            using (var t = new Transaction(doc, "old layout"))
            {
                t.Start();
                var region = Region(0);
                var ground = Ground(0);
                var references = new ReferenceArray();
                references.Append(new Reference(region));
                references.Append(new Reference(ground));
                doc.Create.NewDimension(view, Line.CreateBound(new XYZ(0, 0, -1), new XYZ(4, 0, -1)), references);
                IndependentTag.Create(doc, view.Id, new Reference(region), false, TagMode.TM_ADDBY_CATEGORY, TagOrientation.Horizontal, new XYZ(2, 0, 5));
                data = DimensionManager.GetAllDimensionsDataFromElementsWallLayout(doc, new[] { region.Id, ground.Id }, ("Front", "Back", "Existing"));
                data.Add(data[0]);
                new prjUEUpdateCommand().RemoveDuplicates(ref data);
                doc.Delete(new FilteredElementCollector(doc, view.Id).WhereElementIsNotElementType().ToElementIds());
                t.Commit();
            }
            Assert.Single(data.OfType<EnvDimension>());
            Assert.Single(data.OfType<EnvTag>());

            using (var t = new Transaction(doc, "new layout"))
            {
                t.Start();
                var far = Region(40);
                var replacing = Region(0.1);
                var ground = Ground(0.1);
                DimensionManager.ApplyNewPoolOfElementsToDimensionsReferences(data, new List<ElementId> { far.Id, replacing.Id }, new List<ElementId> { ground.Id }, new List<ElementId>(), new List<ElementId>());
                var ids = DimensionManager.CreateDimensionsForFilledRegionsOrCurvesIfPossibleOrReturnIds(doc, new List<ElementId> { far.Id, replacing.Id }, data);
                t.Commit();

                Assert.Equal(2, ids.Count);
                var dimension = (Dimension)doc.GetElement(ids[0]);
                Assert.Equal(new[] { replacing.Id, ground.Id }, dimension.References.Cast<Reference>().Select(r => r.ElementId));
                Assert.Equal(replacing.Id, ((IndependentTag)doc.GetElement(ids[1])).GetTaggedReferences().Single().ElementId);
            }
        }

        [Fact]
        public void UpdateWallLayout_DrawsNoDimensionWhoseMeasuredLineFoundNoNewOne()
        {
            var doc = new Document();
            var view = doc.AddElement(new ViewSection { ViewType = ViewType.Elevation });
            var dimension = new EnvDimension
            {
                Document = doc, ViewId = view.Id, TypeId = ElementId.InvalidElementId, Line = Line.CreateBound(XYZ.Zero, XYZ.BasisX),
                Measured = { new ElementPlace { Kind = ElementPlace.ElementKind.BackLine, Place = XYZ.Zero } }
            };
            var data = new List<object> { dimension };

            DimensionManager.ApplyNewPoolOfElementsToDimensionsReferences(data, new List<ElementId>(), new List<ElementId>(), new List<ElementId>(), new List<ElementId>());

            Assert.Empty(InTransaction(doc, () => DimensionManager.CreateDimensionsForFilledRegionsOrCurvesIfPossibleOrReturnIds(doc, new List<ElementId>(), data)));
        }

        [Fact]
        public void DrawElevationScale_PutsALineAtEachStepFromTheBase_OverTheViewsHeight_WithSpotsOnBothSides()
        {
            var doc = new Document();
            var view = doc.AddElement(new ViewSection { ViewType = ViewType.Elevation, ViewDirection = XYZ.BasisY.Negate() });
            var lineStyle = doc.AddElement(new GraphicsStyle { Name = "Scale" });
            var spotType = doc.AddElement(new SpotDimensionType { StyleType = DimensionStyleType.SpotElevation });
            spotType.AddParameter(new Parameter(new InternalDefinition("Elevation Origin", BuiltInParameter.SPOT_ELEV_ELEVATION_REFERENCE_MODE), StorageType.Integer)).Set(0);
            InTransaction(doc, () => doc.Create.NewDetailCurve(view, Line.CreateBound(new XYZ(0, 0, 1.5), new XYZ(10, 0, 7.2))));

            prjUEMain.DrawElevationScale(doc, view, new EnvBoundingBox(doc, view), 2, string.Empty, lineStyle.Id, spotType.Id, true, true);

            var heights = new FilteredElementCollector(doc, view.Id).OfClass(typeof(CurveElement)).Cast<CurveElement>()
                .Where(c => c.LineStyle == lineStyle).Select(c => c.GeometryCurve.GetEndPoint(0).Z).OrderBy(z => z);
            Assert.Equal(new[] { 0.0, 2, 4, 6, 8 }, heights);
            Assert.Equal(10, new FilteredElementCollector(doc, view.Id).OfClass(typeof(SpotDimension)).Count());
        }

        [Fact]
        public void ExtractStackedMembers_PutsTheMembersInPlaceOfAStackedWall_AndKeepsTheOtherIds()
        {
            var (doc, _, _, wall) = WallProject();
            var stacked = doc.AddElement(new Wall(Line.CreateBound(new XYZ(0, 9, 0), new XYZ(20, 9, 0)), wall.WallType, wall.LevelId, 20));
            var lower = doc.AddElement(new Wall(Line.CreateBound(new XYZ(0, 9, 0), new XYZ(20, 9, 0)), wall.WallType, wall.LevelId, 10) { StackedWallOwnerId = stacked.Id });
            var upper = doc.AddElement(new Wall(Line.CreateBound(new XYZ(0, 9, 10), new XYZ(20, 9, 10)), wall.WallType, wall.LevelId, 10) { StackedWallOwnerId = stacked.Id });
            var floor = doc.AddElement(new Floor());
            ICollection<ElementId> ids = new List<ElementId> { stacked.Id, wall.Id, floor.Id, lower.Id };
            var wamp = new List<clWallAnaliticModel>();

            prjUEMain.ExtractStackedMemberidsInsteadStackedWall(doc, ref ids, ref wamp);

            Assert.Equal(new[] { lower.Id, upper.Id, floor.Id, wall.Id }, ids);
        }

        [Fact]
        public void GetStartCurve_TakesTheCurveWhoseStartTouchesNoOther_AndTheFirstOfAClosedChain()
        {
            var a = Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0));
            var b = Line.CreateBound(new XYZ(10, 0, 0), new XYZ(10, 10, 0));
            var c = Line.CreateBound(new XYZ(10, 10, 0), XYZ.Zero);

            Assert.Equal(1, prjUEMain.GetStartCurve(new List<Curve> { b, a }, 0.1));
            Assert.Equal(0, prjUEMain.GetStartCurve(new List<Curve> { b, c, a }, 0.1));
        }

        [Fact]
        public void ParseCurve_SplitsASplineInTwoAtTheCutPoint_OnAControlPointOrBetweenTwo()
        {
            var spline = HermiteSpline.Create(new List<XYZ> { XYZ.Zero, new XYZ(2, 1, 0), new XYZ(4, 0, 0), new XYZ(6, 1, 0), new XYZ(8, 0, 0) }, false);
            foreach (var cut in new[] { new XYZ(4, 0, 0), new XYZ(3, 0.5, 0) })
            {
                var pieces = mRecurs.ParseCurve(spline, cut);
                Assert.Equal(2, pieces.Count);
                Assert.True(pieces[0].GetEndPoint(0).IsAlmostEqualTo(XYZ.Zero) && pieces[0].GetEndPoint(1).IsAlmostEqualTo(cut));
                Assert.True(pieces[1].GetEndPoint(0).IsAlmostEqualTo(cut) && pieces[1].GetEndPoint(1).IsAlmostEqualTo(new XYZ(8, 0, 0)));
            }
        }

        [Fact]
        public void RailingOffsetCheck_PassesASketchedRailingWithoutAHost()
        {
            var doc = new Document();
            var railing = doc.AddElement(new Autodesk.Revit.DB.Architecture.Railing());
            railing.AddParameter(new Parameter(new InternalDefinition("Offset", BuiltInParameter.LEVEL_OFFSET_PARAM), StorageType.Double)).Set(5.0);

            Assert.True(prjUEMain.CheckRailingOnOffset(doc, new List<ElementId> { railing.Id }));
        }

        [Fact]
        public void FilledRegionFactory_IsCalledByName_WithTheOverloadForAMaterial()
        {
            var (doc, _) = FilledRegionMyTests.Project();
            var concrete = FilledRegionMyTests.NewMaterial(doc, "Concrete", new FilteredElementCollector(doc).OfClass(typeof(FillPatternElement)).FirstElementId());

            var type = InTransaction(doc, () => (FilledRegionType)FR.FilledRegionMyCreate(null, "FilledRegionMy.Factories.FilledRegionTypeFactory", "Create", concrete));

            Assert.Equal("Concrete", type.Name);
        }

        [Fact]
        public void ForLinkElementIdVisible_GivesTheIdsOfTheElementsSeenInThe3DView()
        {
            var doc = new Document();
            doc.AddElement(new View3D());
            var floor = doc.AddElement(new Floor { Category = new Category(BuiltInCategory.OST_Floors) });

            Assert.Equal(new[] { floor.Id }, CommonUtils.ForLinkElementIdVisible(doc, typeof(Floor)).Select(e => e.ElementId));
        }

        [Fact]
        public void Start_SetsTheLanguageFilePaths_TextsComeFromTheResourcesWithoutAFile_AndTheFrontLineWarningPosts()
        {
            new clApplication().OnStartup(null);

            Assert.Equal("EnvLoader", ApplicationSettings.LibraryFileName);
            Assert.EndsWith(System.IO.Path.Combine("Lang", "EnvLoader.json"), ApplicationSettings.LangJsonFile);
            Assert.Equal("Wall Layout", MultiLangController.GetStringValueByVariableName("windowWallLayout"));
            var doc = new Document();
            clCutByFrontlineMessage.Post(doc);
            Assert.Single(doc.PostedFailures);
        }
    }
}
