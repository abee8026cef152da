using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DisperseElementsNew.Common;
using DisperseElementsNew.Common.Entities.Data.Mix.SerializationClasses;
using DisperseElementsNew.Common.Entities.Data.MultipleFamilies;
using DisperseElementsNew.Common.Entities.ScatterBuild;
using DisperseElementsNew.Common.Geometry.PointsPlacement.Hex;
using DisperseElementsNew.ExtApp;
using DisperseElementsNew.Messages.GroupCreationMessageNS;
using Xunit;

namespace EnvLoader.Tests
{
    // The scatter tool (089 with 176): its application, the placement of points over an area by each method, the
    // settings kept on a placed group and in the panel, and the rebuild of groups that follow a planting group.
    public class DisperseElementsNewTests
    {
        public DisperseElementsNewTests()
        {
            ScatterState.Reset(); // the symbol widths it caches are by id, which every new document hands out again
        }

        internal static List<Curve> Square(double x0, double y0, double size) => new List<Curve>
        {
            Line.CreateBound(new XYZ(x0, y0, 0), new XYZ(x0 + size, y0, 0)),
            Line.CreateBound(new XYZ(x0 + size, y0, 0), new XYZ(x0 + size, y0 + size, 0)),
            Line.CreateBound(new XYZ(x0 + size, y0 + size, 0), new XYZ(x0, y0 + size, 0)),
            Line.CreateBound(new XYZ(x0, y0 + size, 0), new XYZ(x0, y0, 0)),
        };

        internal static FamilySymbol Plant(Document doc, string name)
        {
            var symbol = doc.AddElement(new FamilySymbol { Name = name, Family = doc.AddElement(new Family { Name = name }), Category = new Category(BuiltInCategory.OST_Planting) });
            symbol.Activate();
            return symbol;
        }

        // A 10 by 10 area on a level at 3, an oak, and settings that place oaks over the area at the level (0.5 above it),
        // over a thin box of the area as the base element, as the panel builds them.
        private static (Document doc, Area area, FamilySymbol oak, DisperseSettings settings) Site(PlacementType method)
        {
            var doc = new Document();
            var area = doc.AddElement(new Area { Category = new Category(BuiltInCategory.OST_Areas) });
            area.Boundary.Add(Square(0, 0, 10).Select(c => new BoundarySegment(c)).ToList());
            var oak = Plant(doc, "Oak");
            var settings = new DisperseSettings { PlacementMethod = method, GridLength = 2, GridWidth = 2, NoOverlap = 2, OffsetFromLevel = 0.5 };
            settings.SetFamilyNames(new List<string> { new Reference(area).ConvertToStableRepresentation(doc) });
            settings.SetPlacementFamily(oak);
            settings.SetReferenceLevel(Level.Create(doc, 3));
            var box = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { CurveLoop.Create(Square(0, 0, 10)) }, XYZ.BasisZ, 0.1);
            settings.SetBaseElement(CurveLoopExtractor.CreateDirectShape(doc, new List<GeometryObject> { box }, ScatterState.titleText));
            return (doc, area, oak, settings);
        }

        private static double Closest(List<PlacementPoint> points) =>
            points.SelectMany((p, i) => points.Skip(i + 1).Select(q => p.Position.DistanceTo(q.Position))).Min();

        [Fact]
        public void TheApplication_RegistersTheToolsFailureMessages_AndClosingTheToolsDocumentEndsItsSession()
        {
            var app = new UIControlledApplication();
            Assert.Equal(Result.Succeeded, new ExternalApp().OnStartup(app));

            var (doc, _, _, settings) = Site(PlacementType.Rectangular);
            FailurePoster.PostFailureMessage(doc, ProjectGuid.LevelDoesntExistErrorMessage);
            Assert.True(FailurePoster.PostGroupCreationMessage(doc)); // a warning: the user may go on
            Assert.Equal(new[] { ProjectGuid.LevelDoesntExistErrorMessage.ToLower(), "3b4f0c8e-2d6a-5f1e-9c47-8a2e51d6b0f3" },
                doc.PostedFailures.Select(f => f.FailureDefinitionId.Guid.ToString()));

            ScatterEventHandler.ViewModel = new ScatterViewModel(doc, settings);
            ScatterEventHandler.IsBusy = true;
            app.ControlledApplication.RaiseDocumentClosing(new Document()); // another document: the session goes on
            Assert.True(ScatterEventHandler.IsBusy);
            app.ControlledApplication.RaiseDocumentClosing(doc);
            Assert.Null(ScatterEventHandler.ViewModel);
            Assert.False(ScatterEventHandler.IsBusy);

            Assert.Equal(Result.Succeeded, new ExternalApp().OnShutdown(app));
            ScatterEventHandler.ViewModel = new ScatterViewModel(doc, settings);
            app.ControlledApplication.RaiseDocumentClosing(doc);
            Assert.NotNull(ScatterEventHandler.ViewModel); // no longer watched
            ScatterState.Reset();
        }

        [Fact]
        public void GridMethods_PlacePointsInsideTheArea_OnTheLevel_RowsOfATriangleGridStaggered()
        {
            var (doc, _, oak, settings) = Site(PlacementType.Rectangular);

            var rectangular = PlacementGenerator.GeneratePlacements(doc, null, settings);

            Assert.Equal(25, rectangular.Count);
            Assert.All(rectangular, p => Assert.Equal(3.5, p.Position.Z, 9));
            Assert.All(rectangular, p => Assert.Equal(oak.Id, p.GetFamilySymbolId()));
            Assert.All(rectangular, p => Assert.InRange(p.Position.X, 0, 10));
            Assert.Equal(2, Closest(rectangular), 6);

            settings.PlacementMethod = PlacementType.Triangular;
            var rows = PlacementGenerator.GeneratePlacements(doc, null, settings).GroupBy(p => Math.Round(p.Position.Y, 6)).OrderBy(r => r.Key).ToList();
            Assert.Equal(2 / 1.15465, rows[1].Key - rows[0].Key, 6);
            Assert.Equal(1, Math.Abs(rows[1].Min(p => p.Position.X) - rows[0].Min(p => p.Position.X)), 6); // half a step
        }

        [Fact]
        public void AnOffsetFromTheBoundary_KeepsThePointsThatFarInside()
        {
            var (doc, _, _, settings) = Site(PlacementType.Rectangular);
            settings.OffsetFromBoundary = 1.5;

            var points = PlacementGenerator.GeneratePlacements(doc, null, settings);

            Assert.NotEmpty(points);
            Assert.All(points, p => Assert.InRange(Math.Min(Math.Min(p.Position.X, 10 - p.Position.X), Math.Min(p.Position.Y, 10 - p.Position.Y)), 1.5 - 1e-6, 5));
        }

        [Fact]
        public void RandomMethod_PlacesTheAskedNumber_KeepingTheSpacing_ShareOfAMixByItsAmounts()
        {
            var (doc, _, oak, settings) = Site(PlacementType.Random);
            settings.SetMaxAttempts(12);

            var single = PlacementGenerator.GeneratePlacements(doc, null, settings);

            Assert.Equal(12, single.Count);
            Assert.True(Closest(single) >= 0.9 * 2 - 1e-9); // a radius of half the spacing, 0.9 of the two radii apart

            var birch = Plant(doc, "Birch");
            settings.IsMultipleFamilies = true;
            settings.SetMultipleFamiliesElements(new List<MultipleFamiliesElement> { new MultipleFamiliesElement(oak.Id, 1, 1), new MultipleFamiliesElement(birch.Id, 1, 3) });
            settings.SetMaxAttempts(8);
            var mix = PlacementGenerator.GeneratePlacements(doc, null, settings);

            Assert.Equal(2, mix.Count(p => p.GetFamilySymbolId() == oak.Id));
            Assert.Equal(6, mix.Count(p => p.GetFamilySymbolId() == birch.Id));
            Assert.Equal(1, settings.GetMultipleFamiliesElements()[0].NoOverlap); // the run halves copies of the mix, not the mix
        }

        [Fact]
        public void DenseMethod_OneFamilyOnAHexGrid_AMixCirclePackedWithoutOverlap()
        {
            var (doc, _, oak, settings) = Site(PlacementType.Dense);

            var single = PlacementGenerator.GeneratePlacements(doc, null, settings);

            Assert.True(single.Count >= 25);
            Assert.True(Closest(single) >= 2 - 1e-6);
            Assert.Equal(single.Count, PlacementGenerator.CountPlacements(doc, settings));

            var birch = Plant(doc, "Birch");
            settings.IsMultipleFamilies = true;
            settings.SetMultipleFamiliesElements(new List<MultipleFamiliesElement> { new MultipleFamiliesElement(oak.Id, 2, 1), new MultipleFamiliesElement(birch.Id, 1, 3) });
            var mix = PlacementGenerator.GeneratePlacements(doc, null, settings);

            Assert.True(Closest(mix) >= 1 - 1e-6); // the smaller radius, 0.5, on both sides
            Assert.Contains(mix, p => p.GetFamilySymbolId() == oak.Id);
            Assert.Contains(mix, p => p.GetFamilySymbolId() == birch.Id);
            Assert.Equal(mix.Select(p => p.IntegerId).OrderBy(id => id), mix.Select(p => p.IntegerId)); // by family
            Assert.Equal(new[] { 2.0, 1.0 }, settings.GetMultipleFamiliesElements().Select(e => e.NoOverlap)); // the run halves copies of the mix
        }

        [Fact]
        public void SettingsKeptOnAGroup_ComeBack_ButTheTextsUnderHiddenKeysDoNot_TheMethodIsTakenFromTheOlderFlags()
        {
            var (doc, _, oak, settings) = Site(PlacementType.Triangular);
            var group = doc.AddElement(new Group());
            settings.GridLength = 3;
            settings.GridWidth = 1.5;
            settings.RotationAngle = 30;
            settings.IsFindMyHost = true;
            settings.IsWidthAndLengthSame = true;
            settings.CreateAssembly = false;
            settings.OffsetFromBoundary = 0.7;
            settings.IsMultipleFamilies = true;
            settings.SetKeepInsideBoundary(true);
            settings.SetPlantingGroupName("G-1");
            settings.SetMultipleFamiliesElements(new List<MultipleFamiliesElement> { new MultipleFamiliesElement(oak.Id, 2, 3, 0.25) });
            settings.SetSelectedElementIds(new List<ElementId> { new ElementId(101), new ElementId(102), new ElementId(103) });

            using (var t = new Transaction(doc))
            {
                t.Start("keep");
                // The offset, method and spacing go under hidden-string keys, which the storage has no field for.
                Assert.Throws<Autodesk.Revit.Exceptions.ArgumentException>(() => PlacementSettingsStore.SaveSettingsToElement(group, settings));
                t.Commit();
            }
            var loaded = PlacementSettingsStore.LoadSettingsFromElement(group);

            Assert.Equal(group, loaded.GetHostElement());
            Assert.Equal(3, loaded.GetHostCount());
            Assert.Equal((3, 1.5, 30), (loaded.GridLength, loaded.GridWidth, loaded.RotationAngle));
            Assert.Equal(oak, loaded.GetPlacementFamily());
            Assert.Equal(settings.GetFamilyNames(), loaded.GetFamilyNames());
            Assert.Equal(settings.GetReferenceLevel(), loaded.GetReferenceLevel());
            Assert.True(loaded.IsFindMyHost && loaded.IsWidthAndLengthSame && loaded.GetKeepInsideBoundary());
            Assert.False(loaded.CreateAssembly); // read back as stored
            var element = Assert.Single(loaded.GetMultipleFamiliesElements());
            Assert.Equal((oak.Id, 2.0, 3.0, (double?)0.25), (element.FamilySymbolId, element.NoOverlap, element.Amount, element.Percent));
            Assert.Equal("G-1", loaded.GetPlantingGroupName());
            Assert.Equal((0.0, UnitConstants.MetersToFeet), (loaded.OffsetFromBoundary, loaded.NoOverlap));
            Assert.Equal(PlacementType.Triangular, loaded.PlacementMethod); // kept inside the boundary, not aligned to the grid
        }

        [Fact]
        public void APlantingGroup_GivesItsResolvedTypes_MethodAndSquareGrid_OnACopyOfTheSettings()
        {
            var (doc, _, oak, _) = Site(PlacementType.Rectangular);
            var group = new ScatterSettings
            {
                GuidValue = "G-7",
                PlacingMethod = PlacingMethod.Dense,
                GridSize = 2.5,
                BoundaryGap = 0.4,
                Types = new List<JsonType>
                {
                    new JsonType { TypeId = oak.Id.ToString(), NoOverlap = 1.5, RatioAmount = 2, RatioPercent = 0.4 },
                    new JsonType { TypeId = "99999" },
                    new JsonType { TypeId = " " }
                }
            };
            var caller = new DisperseSettings { GridLength = 9 };

            var settings = group.CreatePlantingGroupSettings(doc, caller);

            Assert.Equal(9, caller.GridLength);
            Assert.Equal((0.4, 2.5, 2.5), (settings.OffsetFromBoundary, settings.GridLength, settings.GridWidth));
            Assert.Equal(PlacementType.Dense, settings.PlacementMethod);
            Assert.True(settings.IsMultipleFamilies && settings.AutomaticallyUpdateByPlantingGroup);
            Assert.Equal("G-7", settings.GetPlantingGroupName());
            var element = Assert.Single(settings.GetMultipleFamiliesElements());
            Assert.Equal((oak.Id, 1.5, 2.0, (double?)0.4), (element.FamilySymbolId, element.NoOverlap, element.Amount, element.Percent));

            group.Types = new List<JsonType> { new JsonType { TypeId = "99999" } };
            var unresolved = group.CreatePlantingGroupSettings(doc, null);
            Assert.False(unresolved.IsMultipleFamilies);
            Assert.Equal(string.Empty, unresolved.GetPlantingGroupName());
        }

        [Fact]
        public void Loops_ShrinkByTheGap_ALoopThatVanishesIsDropped()
        {
            var loops = OffsetCurveLoops.InflateCurveLoops(new List<CurveLoop> { CurveLoop.Create(Square(0, 0, 10)), CurveLoop.Create(Square(20, 0, 0.8)) }, 0.5);

            var loop = Assert.Single(loops);
            var points = loop.Select(c => c.GetEndPoint(0)).ToList();
            Assert.Equal(4, points.Count);
            Assert.All(points, p => Assert.True(Math.Abs(p.X - 5) == 4.5 && Math.Abs(p.Y - 5) == 4.5));
        }

        [Fact]
        public void ThePanel_HandsBackTheSettingsItWasGiven_InDegrees_SizesFloored_OverABoxOfItsHosts()
        {
            var (doc, area, oak, given) = Site(PlacementType.Rectangular);
            given.RotationAngle = 90;
            given.GridRotation = 45;
            given.OffsetFromBoundary = -2;
            given.GridLength = 0.005;
            given.Randomizing = -3;
            given.SetMaxAttempts(50);
            var panel = new ScatterViewModel(doc, given);
            panel.SelectedScatterItem = panel.Families.Single(f => f.Element == oak); // the user's pick in the window

            Assert.True(panel.TryCreateSettings(doc, out var settings, true));

            Assert.Equal((90, 45, 2, 0.01, 3), (Math.Round(settings.RotationAngle, 9), Math.Round(settings.GridRotation, 9), settings.OffsetFromBoundary, settings.GridLength, settings.Randomizing));
            Assert.Equal(50, settings.GetMaxAttempts());
            Assert.Equal(oak, settings.GetPlacementFamily());
            Assert.Equal(given.GetReferenceLevel(), settings.GetReferenceLevel());
            Assert.Equal(given.GetFamilyNames(), settings.GetFamilyNames());
            var box = settings.GetBaseElement().get_BoundingBox(null);
            Assert.Equal((0, 10), (box.Min.X, box.Max.X)); // the area's outline

            panel.HostReferences = new List<Reference>();
            Assert.False(panel.TryCreateSettings(doc, out _, false));
        }

        [Fact]
        public void ThePanelsRules_ClampTheCount_TheAngleAndTheSpacing_WidthFollowsLengthWhenLinked()
        {
            var (doc, _, _, given) = Site(PlacementType.Rectangular);
            var panel = new ScatterViewModel(doc, given);

            panel.RandomNumberOfElements = 20000;
            Assert.Equal(15000, panel.RandomNumberOfElements);
            panel.RandomNumberOfElementsString = "0";
            Assert.Equal(1, panel.RandomNumberOfElements);
            panel.GridRotation = 2;
            Assert.Equal(Math.PI / 2, panel.GridRotation);
            panel.NoOverlap = 0;
            Assert.Equal(0.001, panel.NoOverlap);
            panel.IsWidthAndLengthSame = true;
            panel.GridLength = 4;
            Assert.Equal(4, panel.GridWidth);
        }

        [Fact]
        public void APlacedGroup_IsReadBackIntoThePanel_ARunOverItsHostsReplacesIt_NotWhenItsHostsAreGone()
        {
            var (doc, area, oak, settings) = Site(PlacementType.Rectangular);
            var group = doc.AddElement(new Group());
            using (var t = new Transaction(doc))
            {
                t.Start("keep");
                Assert.ThrowsAny<Exception>(() => PlacementSettingsStore.SaveSettingsToElement(group, settings)); // the hidden-keyed texts, as above
                t.Commit();
            }
            var panel = new ScatterViewModel(doc, settings);

            Assert.True(panel.ReLoadDataByAssemblyInstance(doc, group, out var reloaded));

            Assert.Equal(group, reloaded.GetHostElement());
            Assert.Equal(settings.GetFamilyNames(), reloaded.GetFamilyNames());
            Assert.NotNull(reloaded.GetBaseElement().get_BoundingBox(null));

            doc.Delete(area.Id);
            Assert.False(new ScatterViewModel(doc, settings).ReLoadDataByAssemblyInstance(doc, group, out _));
        }

        [Fact]
        public void Rebuild_LeavesAGroupFollowingAPlantingGroup_TheDocumentKeepsItsPlantingGroupsUnderAHiddenKey()
        {
            var (doc, _, oak, _) = Site(PlacementType.Rectangular);
            FamilyInstance tree;
            AssemblyInstance group;
            using (var t = new Transaction(doc))
            {
                t.Start("place");
                tree = doc.Create.NewFamilyInstance(new XYZ(1, 1, 0), oak, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                group = AssemblyInstance.Create(doc, new List<ElementId> { tree.Id }, oak.Category.Id);
                ExtensibleStorageSchemaHolder.SetElementOwnerStorage(group, new MultipleFamiliesCollection(new[] { new MultipleFamiliesElement(oak.Id, 1, 1) }, true, "G-1", true));
                t.Commit();
            }

            AreaScatterBuilder.RebuildScatterElements(doc, "G-1");

            Assert.Equal(new[] { tree.Id }, group.GetMemberIds());
            Assert.True(group.IsValidObject);
            Assert.True(FailureSuppressor.IsEnabled);
        }

        [Fact]
        public void TheHexGrid_OverNoPolygon_GivesNoPoint() // as when the offset from the boundary leaves nothing of the area
        {
            var result = HexAngleSearch.Run(new List<g3.GeneralPolygon2d>(), 1, 5);

            Assert.Equal(0, result.BestCount);
            Assert.Empty(result.Circles);
        }

        // A planting area: a shape of the 10 by 10 square, 1 high, marked as one, as the host of the settings.
        private static void OnAPlantingArea(Document doc, DisperseSettings settings)
        {
            var box = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { CurveLoop.Create(Square(0, 0, 10)) }, XYZ.BasisZ, 1);
            var plantingArea = CurveLoopExtractor.CreateDirectShape(doc, new List<GeometryObject> { box }, ScatterState.titleText);
            settings.SetFamilyNames(new List<string> { new Reference(plantingArea).ConvertToStableRepresentation(doc) });
        }

        [Fact]
        public void APlantingAreaShape_IsAHost_ItsOutlineTakesThePoints()
        {
            var (doc, _, _, settings) = Site(PlacementType.Rectangular);
            OnAPlantingArea(doc, settings);

            var points = PlacementGenerator.GeneratePlacements(doc, null, settings);

            Assert.Equal(25, points.Count);
            Assert.All(points, p => Assert.InRange(p.Position.X, 0, 10));
        }

        [Fact]
        public void WithoutALevel_PointsSitTheOffsetAboveTheHost()
        {
            var (doc, _, _, settings) = Site(PlacementType.Rectangular);
            OnAPlantingArea(doc, settings);
            settings.SetReferenceLevel(null);

            var points = PlacementGenerator.GeneratePlacements(doc, doc.AddElement(new View3D()), settings);

            double top = new FilteredElementCollector(doc).OfClass(typeof(DirectShape)).Max(e => e.get_BoundingBox(null).Max.Z);
            Assert.Equal(25, points.Count);
            Assert.All(points, p => Assert.Equal(top + 0.5, p.Position.Z, 9));
        }

        [Fact]
        public void MeasuringAType_InAnOpenTransaction_LeavesNoInstance()
        {
            var (doc, _, oak, _) = Site(PlacementType.Rectangular);
            using (var t = new Transaction(doc))
            {
                t.Start("measure");
                RevitExtensions.GetSymbolWidth(oak);
                t.Commit();
            }

            Assert.Empty(new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)));
        }

        [Fact]
        public void TheHighlight_OfAPickedHostAndOfAllHosts_IsRemovedWhole()
        {
            var (doc, _, _, settings) = Site(PlacementType.Rectangular);
            doc.ActiveView = doc.AddElement(new View3D());
            Element host = settings.GetBaseElement();
            int shapes = new FilteredElementCollector(doc).OfClass(typeof(DirectShape)).Count();
            var highlight = new ScatterElementManager(doc, new List<Element> { host });

            highlight.AddIfValid(host);
            highlight.RefreshScatteredElements();
            Assert.Equal(shapes + 2, new FilteredElementCollector(doc).OfClass(typeof(DirectShape)).Count());
            highlight.DeleteScatteredElements();

            Assert.Equal(shapes, new FilteredElementCollector(doc).OfClass(typeof(DirectShape)).Count());
        }

        [Fact]
        public void ThePanel_ShowsTheSavedLevel_NotTheLowest()
        {
            var (doc, _, _, given) = Site(PlacementType.Rectangular);
            Level.Create(doc, 0);

            var panel = new ScatterViewModel(doc, given);

            Assert.Equal(given.GetReferenceLevel(), panel.SelectedLevelElement.GetLevel());
        }

        [Fact]
        public void DeletingThePreviewShapes_LeavesEveryOtherShape()
        {
            var (doc, _, _, settings) = Site(PlacementType.Rectangular);
            var box = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { CurveLoop.Create(Square(0, 0, 10)) }, XYZ.BasisZ, 1);
            var preview = CurveLoopExtractor.CreateDirectShape(doc, new List<GeometryObject> { box }, ScatterState.captionText);

            new ScatterViewModel(doc, settings).DeleteDirectShapes();

            Assert.False(preview.IsValidObject);
            Assert.True(settings.GetBaseElement().IsValidObject);
        }

        [Fact]
        public void TheSuppressor_DeletesTheWarningsOfACommit()
        {
            var doc = new Document();
            var warning = new FailureDefinitionId(Guid.NewGuid());
            FailureDefinition.CreateFailureDefinition(warning, FailureSeverity.Warning, "warning");
            int left = -1;
            doc.Application.FailuresProcessing += FailureSuppressor.OnFailuresProcessing;
            doc.Application.FailuresProcessing += (s, e) => left = e.GetFailuresAccessor().GetFailureMessages().Count;
            using (var t = new Transaction(doc, "place"))
            {
                t.Start();
                doc.PostFailure(new FailureMessage(warning));
                Assert.Equal(TransactionStatus.Committed, t.Commit());
            }

            Assert.Equal(0, left);
        }

        [Fact]
        public void TheAligner_SetsAnElementOnTheHostSurface_PlusTheOffset()
        {
            var doc = new Document();
            var p = new[] { new XYZ(0, 0, 8), new XYZ(10, 0, 8), new XYZ(10, 10, 8), new XYZ(0, 10, 8) };
            Floor floor;
            using (var t = new Transaction(doc, "floor"))
            {
                t.Start();
                floor = Floor.Create(doc, new List<CurveLoop> { CurveLoop.Create(Enumerable.Range(0, 4).Select(i => (Curve)Line.CreateBound(p[i], p[(i + 1) % 4])).ToList()) },
                    ElementId.InvalidElementId, ElementId.InvalidElementId);
                t.Commit();
            }
            var tree = doc.AddElement(new FamilyInstance { Symbol = Plant(doc, "Oak"), Location = new LocationPoint(new XYZ(5, 5, 20)) });

            new SurfaceAligner().Align(doc, new List<Element> { tree }, new List<Reference> { new Reference(floor) }, 0.5);

            Assert.Equal(8.5, ((LocationPoint)tree.Location).Point.Z, 9);
        }
    }
}
