using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ColorAnalyseCommonSchemas;
using ColorAnalyseCommonSchemas.Entities.ColorAnalyseCreatorNS.PreliminaryShapesGrouperNS.ElevationPreliminaryShapesGrouperNS;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.ViewModel;
using ColorAnalyseCommonSchemas.Entities.SchemaRecordsJournalNS;
using ColorAnalyseCommonSchemas.IoCContainerNS;
using ColorAnalyseCommonSchemas.Misc;
using ColorAnalyseCommonSchemas.TestExternalCommands;
using Xunit;

namespace EnvLoader.Tests
{
    // A project with a base point 5 ft up, a survey point at Z 10 whose elevation parameter reads 4, and one level at 3 ft.
    internal static class StandInColorAnalysis
    {
        public static Document Project()
        {
            var doc = new Document();
            doc.AddElement(new BasePoint { Category = new Category(BuiltInCategory.OST_ProjectBasePoint), Position = new XYZ(0, 0, 5) });
            var survey = doc.AddElement(new BasePoint { Category = new Category(BuiltInCategory.OST_SharedBasePoint), Position = new XYZ(0, 0, 10) });
            survey.AddParameter(new Parameter(new InternalDefinition("Elevation", BuiltInParameter.BASEPOINT_ELEVATION_PARAM), StorageType.Double)).Set(4.0);
            doc.AddElement(new Level { Name = "Level 1", Elevation = 3 });
            return doc;
        }

        // The analysis reads its schemes through the shared services: the base points are loaded and the palettes built first.
        public static void Load(Document doc)
        {
            IoCContainer.ResolveMain<ITopoExporter>().Load(doc);
            IoCContainer.ResolveMain<IColorPalette>().LoadSchemes();
        }

        // What an analysis leaves in the document: the coloured direct shape and, in the journal's storage, its record.
        public static AnalysisRecord Analysis(Document doc, Element source, double area, string schemeId = "scheme", params string[] legendIds)
        {
            var shape = doc.AddElement(new DirectShape { Category = new Category(BuiltInCategory.OST_GenericModel) });
            return new AnalysisRecord
            {
                UniqueId = System.Guid.NewGuid().ToString(), AnalysType = AnalysType.Slope, ColorAnalyseElementUniqueId = shape.UniqueId,
                ElementUniqueId = source?.UniqueId ?? "gone", LinkInstanceUniqueId = string.Empty, MainElementArea = area, SchemaUniqueId = schemeId,
                RangeLegendData = legendIds.Select(id => new RangeLegendData { RangeLegendUniqueId = id }).ToList()
            };
        }

        public static void Store(Document doc, params AnalysisRecord[] records)
        {
            using (var t = new Transaction(doc, "store"))
            {
                t.Start();
                IoCContainer.ResolveMain<IAnalysisRecordsJournal>().SaveRecords(doc, records);
                t.Commit();
            }
        }

        public static EnvRangeSchema Schema(IList<double> values, IList<bool> shown, params Color[] colors) =>
            new EnvRangeSchema("Test", AnalysType.Elevation, values, colors, new List<Color>(), shown, null, string.Empty, "land", colors.Length, 1, SchemaCreationRule.NumberOfRanges);
    }

    [Collection("Colour analysis services")] // the analysis services are single instances of one container
    public class ColorAnalyseCommonSchemasTests
    {
        private static readonly Color A = new Color(255, 0, 0), B = new Color(0, 255, 0), C = new Color(0, 0, 255);

        private static (byte, byte, byte)? Rgb(Color color) => color == null ? ((byte, byte, byte)?)null : (color.Red, color.Green, color.Blue);

        [Fact]
        public void MultilangExportTestExternalCommand_TheSharedTranslatorWritesItsDefaultTexts()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var translator = (Translator)IoCContainer.ResolveMain<IMultilangProvider>();

            translator.ExportDefaults(path);

            var lines = File.ReadAllLines(path);
            File.Delete(path);
            Assert.Contains("BtnOk=OK", lines);
            Assert.Contains("DefaultSlopeSchemaName=Default slope", lines);
        }

        [Fact]
        public void Test2_MakesElement2901TheActiveView()
        {
            var doc = new Document();
            while (doc.AddElement(new Element()).Id.Value < 2900) { }
            var view = doc.AddElement(new View());
            string message = string.Empty;

            var result = new Test2().Execute(new ExternalCommandData(new UIApplication(new Application()) { ActiveUIDocument = new UIDocument(doc) }), ref message, new ElementSet());

            Assert.Equal(Result.Succeeded, result);
            Assert.Equal(2901, view.Id.Value);
            Assert.Same(view, doc.ActiveView);
        }

        [Fact]
        public void TestingWindowTestExternalCommand_LoadsTheBasesAndPreparesADefaultSchemeOfEachType()
        {
            var doc = StandInColorAnalysis.Project();
            StandInColorAnalysis.Load(doc);
            var ranges = IoCContainer.ResolveMain<IRangeService>();

            ranges.Prepare(doc);

            var bases = IoCContainer.ResolveMain<ITopoExporter>().GetPoints();
            Assert.Equal(new[] { 5.0, 6.0, 0.0, 3.0 }, bases.Select(b => b.GetElevation()));
            var slope = ranges.GetRanges(AnalysType.Slope).Single();
            Assert.Equal(8, slope.Values.Count);
            Assert.Equal(9, slope.GetEnvRangeElements().Count);
            // The land palette, from cream to brown, spread over the nine ranges.
            Assert.Equal(((byte, byte, byte)?)(255, 248, 220), Rgb(slope.Colors[0]));
            Assert.Equal(((byte, byte, byte)?)(139, 69, 19), Rgb(slope.Colors[8]));
            // The project's length unit is feet, so the elevation ranges start at -50 ft and step 20 ft.
            Assert.Equal(new[] { -50.0, -30, -10, 10, 30, 50 }, ranges.GetRanges(AnalysType.Elevation).Single().Values);
        }

        [Fact]
        public void Prepare_TakesTheSchemesStoredInTheDocument_AndAddsDefaultsOnlyForTypesWithNone()
        {
            var doc = StandInColorAnalysis.Project();
            StandInColorAnalysis.Load(doc);
            var baseId = BasePoint.GetProjectBasePoint(doc).UniqueId;
            var stored = new EnvRangeSchema("Steep", AnalysType.Slope, new List<double> { 0.5 }, new[] { A, B }, new[] { A, B }, new List<bool> { true, false },
                null, baseId, "reds", 2, 1, SchemaCreationRule.RangeInterval);
            using (var t = new Transaction(doc, "save"))
            {
                t.Start();
                IoCContainer.ResolveMain<IRangeStore>().SaveRanges(doc, new[] { stored });
                t.Commit();
            }
            var ranges = IoCContainer.ResolveMain<IRangeService>();

            ranges.Prepare(doc);

            var slope = ranges.GetRanges(AnalysType.Slope).Single();
            Assert.Equal(("Steep", stored.Guid, baseId, 5.0), (slope.Name, slope.Guid, slope.ElevationBaseElementGuid, slope.GetBaseElevation()));
            Assert.Equal(new[] { true, false }, slope.ValidList);
            Assert.Equal(Rgb(B), Rgb(slope.Colors[1]));
            Assert.Equal("Steep", ranges.GetNameOfCurrentSchema(stored.Guid));
            Assert.Single(ranges.GetRanges(AnalysType.Elevation));
        }

        [Fact]
        public void Journal_DropsRecordsOfDeletedShapesAndLegends_AndSavesOnlyRecordsColouredByAScheme()
        {
            var doc = new Document();
            var legend = doc.AddElement(new View { ViewType = ViewType.Legend });
            var kept = StandInColorAnalysis.Analysis(doc, null, 10, "scheme", legend.UniqueId, "deleted legend");
            var shapeGone = StandInColorAnalysis.Analysis(doc, null, 10);
            var uncoloured = StandInColorAnalysis.Analysis(doc, null, 10, schemeId: string.Empty);
            StandInColorAnalysis.Store(doc, kept, shapeGone, uncoloured);
            doc.Delete(doc.GetElement(shapeGone.ColorAnalyseElementUniqueId).Id);
            var journal = IoCContainer.ResolveMain<IAnalysisRecordsJournal>();

            journal.InitFromDocument(doc);

            Assert.Equal(new[] { kept.UniqueId, uncoloured.UniqueId }, journal.GetAllRecordsIds());
            Assert.Equal(new[] { legend.UniqueId }, journal.GetRangeLegendData(kept.UniqueId).Select(d => d.RangeLegendUniqueId));
            Assert.Equal(kept.UniqueId, journal.GetRecordByColorAnalysUniqueId(kept.ColorAnalyseElementUniqueId));
            Assert.Equal(10.0, journal.GetArea(kept.UniqueId));
            using (var t = new Transaction(doc, "save"))
            {
                t.Start();
                journal.SaveToDocument();
                t.Commit();
            }
            Assert.Equal(new[] { kept.UniqueId }, journal.GetAllSavedRecords(doc).Select(r => r.UniqueId));
        }

        [Fact]
        public void LevelCatalog_FindsABaseByItsUniqueId_AndAnUnknownIdReadsAsZero()
        {
            var doc = StandInColorAnalysis.Project();
            var catalog = new LevelCatalog();

            catalog.Load(doc);

            var survey = BasePoint.GetSurveyPoint(doc);
            Assert.Equal(6.0, catalog.GetElevation(survey.UniqueId));
            Assert.Equal(catalog.GetLevels()[1].Name, catalog.GetLevelName(survey.UniqueId));
            Assert.Equal(0.0, catalog.GetElevation("no such element"));
            Assert.Equal(string.Empty, catalog.GetLevelName("no such element"));
        }

        [Fact]
        public void ApplyPalette_KeepsBothEndsAndBlendsBetweenTheNodes()
        {
            var palette = new ColorSchemeProvider(new Translator());
            var five = new[] { new Color(0, 0, 0), new Color(100, 0, 0), new Color(200, 0, 0), new Color(200, 100, 0), new Color(200, 200, 0) };

            Assert.Equal(new[] { (0, 0), (200, 0), (200, 200) }, palette.ApplyPalette(five, 3).Select(c => ((int)c.Red, (int)c.Green)));
            // Nine colours put one between each pair of nodes, halfway.
            Assert.Equal(new[] { 0, 50, 100, 150, 200, 200, 200, 200, 200 }, palette.ApplyPalette(five, 9).Select(c => (int)c.Red));
            Assert.Equal(new[] { 0, 0, 0, 0, 0, 50, 100, 150, 200 }, palette.ApplyPalette(five, 9).Select(c => (int)c.Green));
            Assert.Same(five[0], palette.ApplyPalette(five, 1).Single());
            Assert.Empty(palette.ApplyPalette(five, 0));
        }

        [Fact]
        public void GetColor_GivesABoundaryToTheRangeBelow_AndNoColourInAHiddenRange()
        {
            StandInColorAnalysis.Load(StandInColorAnalysis.Project());
            var schema = StandInColorAnalysis.Schema(new List<double> { 0, 10 }, new[] { true, true, true }, A, B, C);
            var hidden = StandInColorAnalysis.Schema(new List<double> { 0, 10 }, new[] { true, false, true }, A, B, C);

            Assert.Equal(Rgb(A), Rgb(schema.GetColor(-1000)));
            Assert.Equal(Rgb(B), Rgb(schema.GetColor(10)));
            Assert.Equal(Rgb(C), Rgb(schema.GetColor(10.01)));
            Assert.Null(hidden.GetColor(5));
        }

        [Fact]
        public void MergeRanges_GivesTheStoredSchemeOfTheSameIdThatTheEditChanged()
        {
            StandInColorAnalysis.Load(StandInColorAnalysis.Project());
            var edited = StandInColorAnalysis.Schema(new List<double> { 0 }, new[] { true, true }, A, B);
            var stored = new EnvRangeSchema("Test", AnalysType.Elevation, new List<double> { 5 }, new[] { A, B }, new List<Color>(), new[] { true, true }, edited.Guid, string.Empty, "land", 2, 1, SchemaCreationRule.NumberOfRanges);
            var unchanged = StandInColorAnalysis.Schema(new List<double> { 0 }, new[] { true, true }, A, B);

            var changed = new RangeSchemaDiffer().MergeRanges(new[] { edited, unchanged }, new[] { stored, unchanged });

            Assert.Same(stored, Assert.Single(changed));
        }

        [Fact]
        public void RangeLimit_TouchingRangesMeet_OpenEndsReachEverything_AndSeparateRangesDoNot()
        {
            Assert.True(new RangeLimit(0, 10).Intersects(new RangeLimit(10, 20)));
            Assert.True(new RangeLimit(null, null).Intersects(new RangeLimit(5, 6)));
            Assert.True(new RangeLimit(1, 2).Intersects(new RangeLimit(0, 10)));
            Assert.False(new RangeLimit(0, 10).Intersects(new RangeLimit(20, 30)));
            Assert.False(new RangeLimit(20, 30).Intersects(new RangeLimit(0, 10)));
        }

        [Fact]
        public void GetPointsWithColor_CutsATriangleAtTheBoundary_IntoPiecesOfEachRange()
        {
            StandInColorAnalysis.Load(StandInColorAnalysis.Project());
            var schema = StandInColorAnalysis.Schema(new List<double> { 5 }, new[] { true, true }, A, B);
            var triangle = new List<XYZ> { new XYZ(0, 0, 0), new XYZ(10, 0, 0), new XYZ(0, 10, 10) };
            double Area(IList<XYZ> p) => (p[1] - p[0]).CrossProduct(p[2] - p[0]).GetLength() / 2;

            var pieces = schema.GetPointsWithColor(triangle);

            Assert.Equal(new[] { Rgb(A), Rgb(A), Rgb(B) }, pieces.Select(p => Rgb(p.Color)));
            Assert.Equal(Area(triangle), pieces.Sum(p => Area(p.Points)), 9);
            Assert.All(pieces.Take(2).SelectMany(p => p.Points), p => Assert.True(p.Z <= 5 + 1e-9));
            Assert.All(pieces[2].Points, p => Assert.True(p.Z >= 5 - 1e-9));
        }

        // A range whose start and end both cut the triangle gets the part between them: 0.4 of this triangle, between 3 and 7.
        [Fact]
        public void GetPointsWithColor_ARangeCutAtBothEnds_GetsOnlyThePartBetweenThem()
        {
            StandInColorAnalysis.Load(StandInColorAnalysis.Project());
            var schema = StandInColorAnalysis.Schema(new List<double> { 3, 7 }, new[] { true, true, true }, A, B, C);
            var triangle = new List<XYZ> { new XYZ(0, 0, 0), new XYZ(10, 0, 0), new XYZ(0, 10, 10) };
            double Area(IList<XYZ> p) => (p[1] - p[0]).CrossProduct(p[2] - p[0]).GetLength() / 2;

            var middle = schema.GetPointsWithColor(triangle).Where(p => Rgb(p.Color).Equals(Rgb(B))).ToList();

            Assert.Equal(0.4 * Area(triangle), middle.Sum(p => Area(p.Points)), 9);
            Assert.All(middle.SelectMany(p => p.Points), p => Assert.InRange(p.Z, 3 - 1e-9, 7 + 1e-9));
        }

        // A link whose model is not loaded holds no topography: the pick's filter refuses it, and selected it starts no analysis.
        [Fact]
        public void UnloadedLink_IsRefusedByThePickFilter_AndSelectedGivesNoSurface()
        {
            var doc = StandInColorAnalysis.Project();
            var link = doc.AddElement(new RevitLinkInstance(null, Transform.Identity));
            var uiApp = new UIApplication(new Application()) { ActiveUIDocument = new UIDocument(doc) };
            uiApp.ActiveUIDocument.Selection.SetElementIds(new List<ElementId> { link.Id });
            IoCContainer.ResolveMain<IAnalysisRecordsJournal>().InitFromDocument(doc);
            var filter = IoCContainer.ResolveMain<ColorAnalyseCommonSchemas.Entities.SelectionFiltersNS.ISelectionFilterProvider>()
                .CreateSelectionFilter(uiApp, SelectionFilterKind.TopoElemSelectionFilter);

            Assert.False(filter.AllowReference(new Reference(link), XYZ.Zero));
            Assert.Null(IoCContainer.ResolveMain<IItemProvider>().ProvideItem(uiApp));
        }
    }
}
