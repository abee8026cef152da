using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LineScatterIoC;
using Xunit;

namespace EnvLoader.Tests
{
    public class LineScatterIoC181Tests
    {
        // The application starts without a translator file; its failure definitions' ids are hidden strings (keys, no
        // GUIDs), so both tries fail quietly and the start succeeds.
        [Fact]
        public void ExtApp_Starts()
        {
            Assert.Equal(Result.Succeeded, new LineScatterIoC.ExternalApp.ExtApp().OnStartup(new UIControlledApplication()));
        }

        // The command's window is built by its event handler (WPF, which Mono lacks); each raise of its event runs the
        // first step that the window's last request asks for: a fresh window and the default panel pick a model; a
        // picked model and a new one open the edit mode; the edit panel's sketch request opens the sketch mode.
        [Fact]
        public void LineScatterCommand_TheWindowsRequests_OpenTheirSteps()
        {
            Assert.Equal(CommandResult.Default, CommandBase.ModeFor(CommandResult.None));
            Assert.Equal(CommandResult.Default, CommandBase.ModeFor(CommandResult.Default));
            foreach (var request in new[] { CommandResult.AssemblySelected, CommandResult.CreateNew, CommandResult.Succeeded })
                Assert.Equal(CommandResult.Succeeded, CommandBase.ModeFor(request));
            Assert.Equal(CommandResult.SketchMode, CommandBase.ModeFor(CommandResult.Edit));
        }

        // The tool's schema ids are hidden strings (keys, no GUIDs): a scatter's stored settings read as the defaults,
        // and the filter of a selected scatter cannot be made, which fails the command in its dialog.
        [Fact]
        public void HiddenSchemaIds_StoredSettingsReadAsDefaults_TheSelectionFilterFails()
        {
            var doc = new Document();
            var group = doc.AddElement(new Group());

            var options = RevitElementHelper.GetElementData(group);
            Assert.True(options.GetIsEnabled());
            Assert.Equal(20, options.GetItemCount());
            Assert.Throws<System.TypeInitializationException>(() => new AssemblySelectionFilter());
        }

        // Settings kept on a scatter come back whole: the values, the elements by their ids, and the path (a line by its
        // ends, an arc through its middle); the host finder's copy is read from the application's own schema.
        [Fact]
        public void StoredSettings_ComeBackWhole()
        {
            var doc = new Document();
            var group = doc.AddElement(new Group());
            var level = doc.AddElement(new Level());
            var options = ArrayOptions.CreateDefault();
            options.SetLevel(level);
            options.SetItemCount(7);
            options.DistanceBetweenItems = 2.5;
            options.RotateCondition = ScatterOptions.RotationMode.SaveStartAngle;
            options.SetElementIds(new List<ElementId> { group.Id });
            options.SetPathCurveLoop(CurveLoop.Create(new List<Curve>
            {
                Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)),
                Arc.Create(new XYZ(10, 0, 0), new XYZ(0, 0, 0), new XYZ(5, 5, 0)),
            }));

            Assert.Null(AppIdentity.FindClonedHost(group));
            AppIdentity.WriteOptions(group, AppIdentity.ApplicationGuid, options);
            var read = AppIdentity.FindClonedHost(group);

            Assert.Same(level, read.GetLevel());
            Assert.Equal(7, read.GetItemCount());
            Assert.Equal(2.5, read.DistanceBetweenItems);
            Assert.Equal(ScatterOptions.RotationMode.SaveStartAngle, read.RotateCondition);
            Assert.Equal(new[] { group.Id }, read.GetElementIds());
            Assert.True(read.GetIsEnabled());
            Assert.Equal(new[] { 10, System.Math.Round(System.Math.PI * 5, 6) }, read.GetPathCurveLoop().Select(c => System.Math.Round(c.Length, 6)));
        }

        // With "find my host" on, the placed elements are lifted onto the highest host that the active view shows above
        // them, plus the offset; one with no host above it stays.
        [Fact]
        public void FindMyHost_LiftsThePlacedElementsOntoTheHostsOfTheView()
        {
            var doc = new Document();
            var p = new[] { new XYZ(0, 0, 0), new XYZ(10, 0, 0), new XYZ(10, 10, 0), new XYZ(0, 10, 0) };
            FamilyInstance onFloor, beside;
            using (var t = new Transaction(doc, "floor"))
            {
                t.Start();
                Floor.Create(doc, new List<CurveLoop> { CurveLoop.Create(Enumerable.Range(0, 4).Select(i => (Curve)Line.CreateBound(p[i], p[(i + 1) % 4])).ToList()) },
                    ElementId.InvalidElementId, ElementId.InvalidElementId);
                onFloor = doc.AddElement(new FamilyInstance { Location = new LocationPoint(new XYZ(5, 5, -3)) });
                beside = doc.AddElement(new FamilyInstance { Location = new LocationPoint(new XYZ(20, 5, -3)) });
                t.Commit();
            }
            doc.ActiveView = doc.AddElement(new View3D());

            DependencyContainer.GetSurfaceAlignHandler().OffsetElements(doc, new List<ElementId> { onFloor.Id, beside.Id }, 0.5);

            Assert.Equal(0.5, ((LocationPoint)onFloor.Location).Point.Z, 6);
            Assert.Equal(-3, ((LocationPoint)beside.Location).Point.Z, 6);
        }

        // An unloaded link in the view has no document: it is passed over, and the rest of the view is still looked at.
        [Fact]
        public void FindMyHost_PassesOverAnUnloadedLink()
        {
            var doc = new Document();
            FamilyInstance beside;
            using (var t = new Transaction(doc, "link"))
            {
                t.Start();
                doc.AddElement(new RevitLinkInstance(null, Transform.Identity));
                beside = doc.AddElement(new FamilyInstance { Location = new LocationPoint(new XYZ(20, 5, -3)) });
                t.Commit();
            }
            doc.ActiveView = doc.AddElement(new View3D());

            DependencyContainer.GetSurfaceAlignHandler().OffsetElements(doc, new List<ElementId> { beside.Id }, 0.5);

            Assert.Equal(-3, ((LocationPoint)beside.Location).Point.Z, 6);
        }

        // One instance of the chosen type goes on each point of the path. The whole placement then keeps its settings on
        // the document under the tool's schema, whose id is a hidden string (a key, no GUID): that step fails with its
        // transaction open, so the placement's group cannot even be rolled back, and the host reports it.
        [Fact]
        public void PlaceElements_OneInstancePerPoint_ThenEndsAtTheHiddenSchemaId()
        {
            var doc = new Document();
            var symbol = doc.AddElement(new FamilySymbol { Name = "Scatter Element", Family = doc.AddElement(new Family { Name = "Tree" }) });
            var options = PathOptions(10, 2.5);
            options.SetFamilySymbol(symbol);
            options.RotateCondition = ScatterOptions.RotationMode.SaveStartAngle;
            options.CreateAssembly = false;
            using (var t = new Transaction(doc, "place"))
            {
                t.Start();
                var ids = new ScatterPlacer(doc, options, PointScatterer.ScatterPoints(doc, options)).PlaceInstances();
                Assert.Equal(new[] { 0, 2.5, 5, 7.5, 10 }, ids.Select(id => ((LocationPoint)doc.GetElement(id).Location).Point.X));
                Assert.All(ids, id => Assert.Same(symbol, ((FamilyInstance)doc.GetElement(id)).Symbol));
                t.RollBack();
            }

            Assert.Throws<Autodesk.Revit.Exceptions.InvalidOperationException>(() => AssemblyBuilder.PlaceElements(doc, options, true));
        }

        // A placement that fails midway (here no type is chosen) is undone whole and reported; no transaction stays open.
        [Fact]
        public void PlaceElements_AFailingPlacement_IsUndoneWhole()
        {
            var doc = new Document();

            Assert.Empty(AssemblyBuilder.PlaceElements(doc, PathOptions(10, 5), true));
            Assert.False(doc.IsModifiable);
            Assert.Empty(new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)));
        }

        // An in-place reference instance stands by its transform, not a location point: each copy of an in-place type
        // takes its turn, whether placed plainly or along the path.
        [Fact]
        public void PlaceInstances_InPlaceReference_CopiesTakeItsTurn()
        {
            var doc = new Document();
            var symbol = doc.AddElement(new FamilySymbol { Family = doc.AddElement(new Family { IsInPlace = true }) });
            var options = PathOptions(10, 5);
            options.SetFamilySymbol(symbol);
            options.SetFamilyInstance(doc.AddElement(new FamilyInstance { Symbol = symbol, Placement = Transform.CreateRotation(XYZ.BasisZ, 1) }));
            options.RotateCondition = ScatterOptions.RotationMode.SaveStartAngle;
            using (var t = new Transaction(doc, "place"))
            {
                t.Start();
                var placer = new ScatterPlacer(doc, options, PointScatterer.ScatterPoints(doc, options));
                var ids = placer.PlaceInstances();
                Assert.Equal(new[] { 0, 5, 10.0 }, ids.Select(id => System.Math.Round(((LocationPoint)doc.GetElement(id).Location).Point.X, 6)));
                Assert.All(ids, id => Assert.Equal(1, ((LocationPoint)doc.GetElement(id).Location).Rotation, 6));
                Assert.Equal(3, placer.PlaceOriented().Count);
                t.RollBack();
            }
        }

        // Hosts are the sloped elements: floors, roofs, ceilings, stairs, topography, and ramps by their category.
        [Fact]
        public void ElementSelectionFilter_TakesSlopedHosts()
        {
            var filter = new LineScatterIoC.ElementSelectionFilter().GetElementFilter();

            Assert.True(filter.PassesFilter(new Floor()));
            Assert.True(filter.PassesFilter(new Autodesk.Revit.DB.Architecture.TopographySurface()));
            Assert.True(filter.PassesFilter(new Element { Category = new Category(BuiltInCategory.OST_Ramps) }));
            Assert.False(filter.PassesFilter(new Wall()));
        }

        // The path's shape is made again on each change, so one stays; each path is kept in the registry.
        [Fact]
        public void DirectShapeManager_KeepsOneShapeOfThePath()
        {
            var doc = new Document();
            var registry = new ShapeRegistry();
            var manager = new DirectShapeManager(registry);
            using (var t = new Transaction(doc, "path"))
            {
                t.Start();
                manager.BuildFromCurves(doc, new List<Curve> { Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)) });
                manager.BuildFromCurves(doc, new List<Curve> { Line.CreateBound(XYZ.Zero, new XYZ(0, 5, 0)) });
                t.Commit();
            }

            var shape = new FilteredElementCollector(doc).OfClass(typeof(DirectShape)).Cast<DirectShape>().Single();
            Assert.Equal(2, registry.Curves.Count);
            Assert.Equal(5, ((Line)shape.get_Geometry(new Options()).Single()).Length, 6);
        }

        // A line style for the preview is a new Generic Models subcategory, named apart, with the colour and weight
        // asked for, made in a transaction of its own when none is open.
        [Fact]
        public void AppState_CreateLineStyle_MakesASubcategoryWithTheColourAndWeight()
        {
            var doc = new Document();
            var style = AppState.CreateLineStyle(doc, new Color(0, 59, 189), 5, null);

            var category = style.GraphicsStyleCategory;
            Assert.Equal(BuiltInCategory.OST_GenericModel, (BuiltInCategory)category.Parent.Id.IntegerValue);
            Assert.StartsWith("TmpCategory_", category.Name);
            Assert.Equal(189, category.LineColor.Blue);
            Assert.Equal(5, category.GetLineWeight(GraphicsStyleType.Projection));
            Assert.False(doc.IsModifiable);
        }

        // The delete failure is posted on a copy of the first wall type, named apart from the types there; its ids are
        // hidden strings, so nothing is posted and the copy stays.
        [Fact]
        public void FailureReporter_PostDeleteFailure_CopiesTheWallTypeUnderAFreeName()
        {
            var doc = new Document();
            doc.AddElement(new WallType { Name = "Generic" });
            doc.AddElement(new WallType { Name = "#-865794427" });
            using (var t = new Transaction(doc, "post"))
            {
                t.Start();
                new FailureReporter().PostDeleteFailure(doc);
                t.Commit();
            }

            var names = new FilteredElementCollector(doc).OfClass(typeof(WallType)).Select(e => e.Name).ToList();
            Assert.Equal(new[] { "Generic", "#-865794427", "#-8657944270" }, names);
            Assert.Empty(doc.PostedFailures);
        }

        // A copy of the options has its own id list and path loop; an empty loop is copied as none.
        [Fact]
        public void ArrayOptions_Clone_CopiesTheIdsAndTheLoop()
        {
            var options = ArrayOptions.CreateDefault();
            options.SetElementIds(new List<ElementId> { new ElementId(5) });
            var loop = CurveLoop.Create(new List<Curve> { Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)) });
            options.SetPathCurveLoop(loop);
            options.RotateCondition = ScatterOptions.RotationMode.RotateWithLine;

            var copy = options.Clone();
            options.GetElementIds().Add(new ElementId(6));

            Assert.Single(copy.GetElementIds());
            Assert.NotSame(loop, copy.GetPathCurveLoop());
            Assert.NotSame(copy.GetPathCurveLoop(), copy.GetPathLoop());
            Assert.Equal(10, copy.GetPathCurveLoop().Single().Length, 6);
            Assert.Equal(ScatterOptions.RotationMode.RotateWithLine, copy.RotateCondition);
            Assert.False(new ArrayOptions().GetIsEnabled());

            options.SetPathCurveLoop(new CurveLoop());
            Assert.Null(options.Clone().GetPathCurveLoop());
        }

        // A path in the list keeps the options as they were when it was made; it is numbered from 1 and counts its
        // elements (the words are the translator's, none here).
        [Fact]
        public void ScatterItem_KeepsACopyOfItsOptions()
        {
            var options = ArrayOptions.CreateDefault();
            options.SetElementIds(new List<ElementId> { new ElementId(1), new ElementId(2) });

            var item = new ScatterItem(0, options);
            options.GetElementIds().Clear();

            Assert.Equal(2, item.Data.GetElementIds().Count);
            Assert.Equal(" 1  2 ", item.Name);
        }

        private static ArrayOptions PathOptions(double length, double spacing, params Curve[] more)
        {
            var options = ArrayOptions.CreateDefault();
            var curves = new List<Curve> { Line.CreateBound(XYZ.Zero, new XYZ(length, 0, 0)) };
            curves.AddRange(more);
            options.SetPathCurveLoop(CurveLoop.Create(curves));
            options.DistanceBetweenItems = spacing;
            return options;
        }

        // Regular placement steps by the spacing from the start, the end included where the spacing divides the path;
        // flipped, it starts at the end.
        [Fact]
        public void PointScatterer_Regular_StepsBySpacingFromTheStart()
        {
            var options = PathOptions(10, 2.5);
            Assert.Equal(new[] { 0, 2.5, 5, 7.5, 10 }, PointScatterer.ScatterPoints(null, options).Select(p => p.X));

            options.FlipDirection = true;
            Assert.Equal(new[] { 10, 7.5, 5, 2.5, 0 }, PointScatterer.ScatterPoints(null, options).Select(p => p.X));
        }

        // Fitted to the path, a whole number of equal gaps spans it; a path shorter than the spacing gets one point at
        // its middle; a closed loop does not repeat its start.
        [Fact]
        public void PointScatterer_Adapted_FitsEqualGaps()
        {
            var options = PathOptions(10, 3);
            options.AdaptToPathLength = true;
            Assert.Equal(new[] { 0, 3.333, 6.667, 10 }, PointScatterer.ScatterPoints(null, options).Select(p => System.Math.Round(p.X, 3)));

            options.DistanceBetweenItems = 12;
            Assert.Equal(new[] { 5.0 }, PointScatterer.ScatterPoints(null, options).Select(p => p.X));

            var square = PathOptions(10, 10, Line.CreateBound(new XYZ(10, 0, 0), new XYZ(10, 10, 0)),
                Line.CreateBound(new XYZ(10, 10, 0), new XYZ(0, 10, 0)), Line.CreateBound(new XYZ(0, 10, 0), XYZ.Zero));
            square.AdaptToPathLength = true;
            Assert.Equal(4, PointScatterer.ScatterPoints(null, square).Count);
        }

        // Random placement puts one point in each of as many equal slices of the path as there are items; an unknown
        // placement places none.
        [Fact]
        public void PointScatterer_Random_OnePointInEachSlice()
        {
            var options = PathOptions(10, 1);
            options.PlacementMethod = ScatterOptions.ScatterMode.Random;
            options.SetItemCount(4);

            var points = PointScatterer.ScatterPoints(null, options);
            Assert.Equal(4, points.Count);
            for (var i = 0; i < 4; i++)
                Assert.InRange(points[i].X, i * 2.5, (i + 1) * 2.5);

            options.PlacementMethod = ScatterOptions.ScatterMode.Unknown;
            Assert.Empty(PointScatterer.ScatterPoints(null, options));
        }
    }
}
