using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PlantingAreaSchedule;
using PlantingAreaSchedule.Common;
using PlantingAreaSchedule.Enums;
using PlantingAreaSchedule.ExternalAppNS;
using PlantingAreaSchedule.ExternalCommandNS;
using Xunit;

namespace EnvLoader.Tests
{
    // 163_part with 199_Entities: the planting area schedule. Its storages and its parameter map name their schema and
    // parameter ids by hidden strings (their keys come back as text, which is no GUID), so the tests hand the mix
    // schedule builder and the updater stand-ins of the parameter map and the stores, on the parameters a project binds.
    public class PlantingAreaScheduleTests
    {
        [Fact]
        public void TheLoadersStartAndTheCommand_ResolveTheApplication_AndStopAtItsFirstHiddenSchemaId()
        {
            var start = Record.Exception(() => new ExternalApp().OnStartup(new UIControlledApplication(new ControlledApplication())));
            var run = Record.Exception(() =>
            {
                string message = null;
                new ExternalCommand().Execute(new ExternalCommandData(Open(new Document())), ref message, new ElementSet());
            });

            foreach (var failure in new[] { start, run })
            {
                Assert.IsType<Unity.ResolutionFailedException>(failure);
                Assert.IsType<FormatException>(failure.GetBaseException());
                Assert.Contains(nameof(SettingsStorage), failure.GetBaseException().StackTrace);
            }
        }

        [Fact]
        public void TheCommand_EndsAtTheLicenceRefusal_WithNoScheduleAndNoMessage()
        {
            var doc = new Document();
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                new LicenseGuardedApplication(null, null, null, null, null, null, null, null).StartupWithLicenseCheck(Open(doc));
            }
            finally
            {
                Console.SetOut(console);
            }

            Assert.Empty(doc.Elements.OfType<ViewSchedule>());
            Assert.DoesNotContain("TaskDialog", output.ToString());
        }

        [Fact]
        public void AMixSchedule_ShowsTheMixsColumns_KeepsItsRows_AndRecordsItsTypes()
        {
            var project = new Project(2);
            var mix = project.Mix("Shade mix", "Fern", "Grass");
            project.Doc.AddElement(new ViewSchedule { Name = "Shade mix" });

            var schedule = Assert.Single(project.MixScheduleBuilder().CreateSchedules(Open(project.Doc), new List<string> { mix.GuidValue }));

            Assert.Equal("Shade mix (0)", schedule.Name);
            var fields = Fields(schedule);
            Assert.Equal(new[] { project.MixName, project.Area, project.Row(1), project.Row(2), project.Total }, fields.Select(f => f.ParameterId));
            Assert.True(fields[0].IsHidden);
            Assert.Equal(new[] { "Fern", "Grass" }, new[] { fields[2].ColumnHeading, fields[3].ColumnHeading });
            Assert.All(fields.Skip(1), f => Assert.Equal(ScheduleFieldDisplayType.Totals, f.DisplayType));
            var filter = Assert.Single(schedule.Definition.GetFilters());
            Assert.Equal((fields[0].FieldId, ScheduleFilterType.Equal), (filter.FieldId, filter.FilterType));
            Assert.Equal(1, schedule.GetTableData().GetSectionData(SectionType.Body).LastRowNumber); // only the mix's floor
            var record = project.Records[schedule.Id];
            Assert.Equal((mix.GuidValue, "Shade mix"), (record.UniqueId, record.MixName));
            Assert.Equal(new[] { "Fern", "Grass" }, record.ScheduleFieldHeaders);
        }

        [Fact]
        public void AMixWithADeletedType_StillGetsItsScheduleAndRecord()
        {
            var project = new Project(2);
            var mix = project.Mix("Shade mix", "Fern", "Grass");
            mix.Types[1].TypeId = "a type since deleted";

            var schedule = Assert.Single(project.MixScheduleBuilder().CreateSchedules(Open(project.Doc), new List<string> { mix.GuidValue }));

            Assert.Equal("Fern", project.Records[schedule.Id].ScheduleFieldHeaders[0]);
        }

        [Fact]
        public void NoMixSchedule_WhenAMixNeedsATypeParameterThatIsMissing_OrNoStoredMixIsListed()
        {
            var project = new Project(2);
            var large = project.Mix("Large mix", "Fern", "Grass", "Moss");
            var small = project.Mix("Small mix", "Fern");

            Assert.Empty(project.MixScheduleBuilder().CreateSchedules(Open(project.Doc), new List<string> { large.GuidValue, small.GuidValue }));
            Assert.Empty(project.MixScheduleBuilder().CreateSchedules(Open(project.Doc), new List<string> { "another mix" }));
            Assert.Single(project.MixScheduleBuilder().CreateSchedules(Open(project.Doc), new List<string> { small.GuidValue }));
        }

        [Fact]
        public void AChangedMix_RenamesItsSchedule_AddsTheNewTypesColumn_RetitlesTheOthers_AndFiltersByTheNewName()
        {
            var project = new Project(3);
            var mix = project.Mix("Shade mix", "Fern", "Grass");
            var schedule = project.MixScheduleBuilder().CreateSchedules(Open(project.Doc), new List<string> { mix.GuidValue }).Single();
            Fields(schedule)[2].ColumnHeading = "Fern (front)";
            mix.Name = "Sun mix";
            mix.Types[0].TypeId = project.Type("Sedge").UniqueId;
            mix.Types.Add(new TypeRatio { TypeId = project.Type("Moss").UniqueId });

            Update(project, mix);

            Assert.Equal("Sun mix", schedule.Name);
            var fields = Fields(schedule);
            Assert.Equal(new[] { project.MixName, project.Area, project.Row(1), project.Row(2), project.Row(3), project.Total }, fields.Select(f => f.ParameterId));
            Assert.Equal(new[] { "Sedge (front)", "Grass", "Moss" }, fields.Skip(2).Take(3).Select(f => f.ColumnHeading));
            var filter = Assert.Single(schedule.Definition.GetFilters());
            Assert.Equal(ScheduleFilterType.Equal, filter.FilterType);
            Assert.Equal(0, schedule.GetTableData().GetSectionData(SectionType.Body).LastRowNumber); // the floor still holds the old name
        }

        [Fact]
        public void AMixWithFewerTypes_LosesTheSurplusColumns_AndOtherMixesSchedulesStay()
        {
            var project = new Project(3);
            var mix = project.Mix("Shade mix", "Fern", "Grass", "Moss");
            var other = project.Mix("Sun mix", "Fern", "Grass", "Moss");
            var schedule = project.MixScheduleBuilder().CreateSchedules(Open(project.Doc), new List<string> { mix.GuidValue }).Single();
            var otherSchedule = project.MixScheduleBuilder().CreateSchedules(Open(project.Doc), new List<string> { other.GuidValue }).Single();
            mix.Types.RemoveRange(1, 2);

            Update(project, mix);

            Assert.Equal(new[] { project.MixName, project.Area, project.Row(1), project.Total }, Fields(schedule).Select(f => f.ParameterId));
            Assert.Equal(6, Fields(otherSchedule).Count);
        }

        [Fact]
        public void ColumnsFitTheirWidestText_AndAColumnWithoutTextKeepsItsWidth()
        {
            var project = new Project(1);
            project.Mix("A mix with a long name for its floor", "Fern");
            var schedule = ViewSchedule.CreateSchedule(project.Doc, new ElementId(BuiltInCategory.OST_Floors));
            var fields = schedule.Definition.GetSchedulableFields();
            schedule.Definition.AddField(fields.Single(f => f.ParameterId == project.MixName)).ColumnHeading = "Mix";
            schedule.Definition.AddField(fields.Single(f => f.ParameterId == project.Area)).ColumnHeading = "Area";
            schedule.Definition.AddField(fields.Single(f => f.ParameterId == project.Total)).ColumnHeading = string.Empty;

            new ColumnWidthAdjuster().RefreshSchedule(schedule);

            var body = schedule.GetTableData().GetSectionData(SectionType.Body);
            Assert.True(body.GetColumnWidthInPixels(0) > body.GetColumnWidthInPixels(1) + 50);
            Assert.True(body.GetColumnWidthInPixels(1) < 100);
            Assert.Equal(100, body.GetColumnWidthInPixels(2));
        }

        [Fact]
        public void PointsWithinTheTolerance_OnEitherSideOfAWholeNumber_AreMerged()
        {
            var points = new[] { new XYZ(0.9999, 2, 0), new XYZ(1.0001, 2, 0) };

            Assert.Single(points.Distinct(new XyzToleranceComparer(0.001)));
        }

        [Fact]
        public void ALayerMaterialWhoseNameTheDefinitionDocumentHolds_AsksForAnUpdate()
        {
            var doc = new Document();
            var material = doc.AddElement(new Material { Name = "Soil" });
            var type = doc.AddElement(new FloorType { Name = "Bed" });
            type.SetCompoundStructure(CompoundStructure.CreateSimpleCompoundStructure(new List<CompoundStructureLayer> { new CompoundStructureLayer(0.5, MaterialFunctionAssignment.Structure, material.Id) }));
            var definitions = new Document();
            definitions.AddElement(new Material { Name = "Soil" });

            var operation = new MaterialOperation();
            operation.Initialize(doc, new ElementType[] { type }, definitions);

            Assert.True(operation.IsUpdateRequired());
        }

        [Fact]
        public void UniqueNames_CountOnFromATrailingNumber_OrFromZero()
        {
            var names = new HashSet<string> { "Mix", "Mix (0)", "Mix 2" };
            var generator = new UniqueNameGenerator();

            Assert.Equal("Free", generator.GenerateUniqueName("Free", names));
            Assert.Equal("Mix (1)", generator.GenerateUniqueName("Mix", names));
            Assert.Equal("Mix 2 (3)", generator.GenerateUniqueName("Mix 2", names));
        }

        [Fact]
        public void TheSettingsWindow_ClearsGroupingWithoutItemising_AndBuildsOptionsOnlyOnOk()
        {
            var model = new ScheduleOptionsViewModel(new ScheduleSettings(new List<EnvScheduleFieldType> { EnvScheduleFieldType.Spacing }, true, true));
            model.IsItemiseEveryInstance = false;
            Assert.False(model.IsGroupByMixName);
            Assert.Null(model.BuildSettings());

            model.IsThumbnail = true;
            model.OkCommand.Execute(null);
            var options = model.BuildSettings();

            Assert.Equal(new[] { EnvScheduleFieldType.PlantMixName, EnvScheduleFieldType.PlantingArea, EnvScheduleFieldType.TotalPlantingCount, EnvScheduleFieldType.FamilyThumbnail, EnvScheduleFieldType.Spacing },
                options.GetSortedFieldTypes());
        }

        [Fact]
        public void AStoredImageChoice_AnswersWithoutAsking()
        {
            Microsoft.Win32.Registry.CurrentUser.CreateSubKey("SOFTWARE").Dispose(); // as on any user's machine
            var store = new RegistrySettingsStore();
            var prompt = new RecreateImagesPrompt(store);

            store.WriteStoredMode(PromptChoice.Yes);
            Assert.True(prompt.ShowRecreateImagesPrompt(null));
            store.WriteStoredMode(PromptChoice.No);
            Assert.False(prompt.ShowRecreateImagesPrompt(null));
            store.WriteStoredMode(PromptChoice.Undefined);
            Assert.Equal(PromptChoice.Undefined, store.ReadStoredMode());
        }

        [Fact]
        public void CopyingTypesToANewFile_ReportsTheCopiedTypes_WhenAnIdDoesNotResolve()
        {
            var doc = new Document();
            var fern = doc.AddElement(new FamilySymbol { Name = "Fern", Category = new Category(BuiltInCategory.OST_Floors) });
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".rvt");
            var copier = new ElementTypeCopier(new TextAccumulator(), new ElementTypeMapper(new MapStore()), new TypeScheduleCleaner(new VersionChecker()), new MaterialOperation());

            var result = copier.CopyTypesToNewDocument(doc, new List<string> { fern.UniqueId, "a type since deleted" }, path);

            Assert.Equal(new[] { "Fern" }, result.GetCopiedUniqueIds());
        }

        private static void Update(Project project, PlantingSettings mix)
        {
            using (var t = new Transaction(project.Doc))
            {
                t.Start("update");
                new PlantMixScheduleUpdater(project.Map, project.Store, project.Finder, new ColumnWidthAdjuster())
                    .UpdateSchedules(Open(project.Doc), new List<string> { mix.GuidValue });
                t.Commit();
            }
        }

        private static IList<ScheduleField> Fields(ViewSchedule schedule) =>
            schedule.Definition.GetFieldOrder().Select(schedule.Definition.GetField).ToList();

        private static UIApplication Open(Document doc) =>
            new UIApplication(doc.Application) { ActiveUIDocument = new UIDocument(doc) };

        // A project whose floors take the schedule's parameters: the mix name, the planting area, the total count and
        // the first numbered type parameters; a mix is stored with its floor, which holds the mix's name.
        private sealed class Project
        {
            public readonly Document Doc = new Document();
            public readonly ParameterMap Map = new ParameterMap();
            public readonly MixStore Store = new MixStore();
            public readonly MixRecords Finder = new MixRecords();
            public readonly ElementId MixName, Area, Total;
            private readonly Definition _mixName;

            public Project(int typeParameters)
            {
                using (var t = new Transaction(Doc))
                {
                    t.Start("bind");
                    _mixName = Bind("Plant Mix Name", SpecTypeId.String.Text);
                    MixName = Map.Ids[EnvScheduleFieldType.PlantMixName] = Lookup(_mixName);
                    Area = Map.Ids[EnvScheduleFieldType.PlantingArea] = Lookup(Bind("Planting Area", SpecTypeId.Area));
                    Total = Map.Ids[EnvScheduleFieldType.TotalPlantingCount] = Lookup(Bind("Total Plant Count", SpecTypeId.Number));
                    var numbered = typeof(EnvPlantingAreaSharedParameterGuids).GetFields().Take(typeParameters);
                    foreach (var guid in numbered.Select(f => new Guid((string)f.GetValue(null))))
                        Bind("Plant", SpecTypeId.Number, guid);
                    t.Commit();
                }
            }

            public ElementId Row(int number) => new SharedParameterRegistry(Doc).GetParameterId(number);

            public Records Records => Finder.Records;

            public IScheduleFinder MixScheduleBuilder() => new PlantingScheduleBuilder2(Map, Store, new ColumnWidthAdjuster(), Finder, new VersionChecker());

            public PlantingSettings Mix(string name, params string[] types)
            {
                var floor = Doc.AddElement(new Floor { Category = new Category(BuiltInCategory.OST_Floors) });
                floor.get_Parameter(_mixName).Set(name);
                var mix = new PlantingSettings
                {
                    GuidValue = Guid.NewGuid().ToString(),
                    Name = name,
                    FloorId = floor.UniqueId,
                    Types = types.Select(type => new TypeRatio { TypeId = Type(type).UniqueId }).ToList()
                };
                Store.Mixes.Add(mix);
                return mix;
            }

            public Element Type(string name) => Doc.Elements.OfType<FamilySymbol>().FirstOrDefault(s => s.Name == name) ?? Doc.AddElement(new FamilySymbol { Name = name });

            private Definition Bind(string name, ForgeTypeId spec, Guid guid = default)
            {
                var definition = new ExternalDefinition(new ExternalDefinitionCreationOptions(name, spec) { GUID = guid == default ? Guid.NewGuid() : guid });
                var floors = new CategorySet();
                floors.Insert(new Category(BuiltInCategory.OST_Floors));
                Doc.ParameterBindings.Insert(definition, new InstanceBinding(floors));
                return definition;
            }

            private ElementId Lookup(Definition definition) => SharedParameterElement.Lookup(Doc, ((ExternalDefinition)definition).GUID).Id;
        }

        private sealed class Records : Dictionary<ElementId, MixRecord>
        {
        }

        // The parameter map as PlantingFieldResolver keeps it once its shared parameters are found; the numbered type
        // parameters are read as it reads them, through SharedParameterRegistry.
        private sealed class ParameterMap : IElementProcessor
        {
            public readonly Dictionary<EnvScheduleFieldType, ElementId> Ids = new Dictionary<EnvScheduleFieldType, ElementId>();
            private SharedParameterRegistry _rows;

            public void Initialize(Document doc) => _rows = new SharedParameterRegistry(doc);
            public bool AreFieldsResolvable() => true;
            public bool AreThumbnailFieldsResolvable() => true;
            public ElementId GetParameterId(EnvScheduleFieldType option) => Ids.TryGetValue(option, out var id) ? id : ElementId.InvalidElementId;
            public bool HasScheduleRow(int seqNumber) => _rows.AreParametersAvailable(seqNumber);
            public ElementId GetScheduleRowId(int seqNumber) => _rows.GetParameterId(seqNumber);
            public bool HasPlantMix(Element element) => throw new NotSupportedException();
            public bool HasFamilyThumbnail(Element element) => throw new NotSupportedException();
            public void CopyParameters(Element source, Element target, IList<ElementId> elementIds) => throw new NotSupportedException();
            public void ResolveThumbnailParameter(Document doc) => throw new NotSupportedException();
        }

        // The type map, as SettingsMapStorage keeps it in the project.
        private sealed class MapStore : IKeyValueStore
        {
            private IDictionary<string, string> _map = new Dictionary<string, string>();

            public void SaveSettings(Document doc, IDictionary<string, string> settings) => _map = settings;
            public IDictionary<string, string> LoadSettings(Document doc) => _map;
        }

        // The stored mixes, as ExtensibleStorageRepository reads them from the project.
        private sealed class MixStore : IScheduleStore
        {
            public readonly List<PlantingSettings> Mixes = new List<PlantingSettings>();

            public IList<PlantingSettings> GetPlantingInformationsFromDataStorage(Document doc) => Mixes;
            public void Initialize(ControlledApplication application) => throw new NotSupportedException();
            public void SetPlantingInformationToDataStorage(Document doc, IList<PlantingSettings> records) => throw new NotSupportedException();
        }

        // The schedules' mix records, as ElementUidStore keeps them on the schedules.
        private sealed class MixRecords : IElementFinder
        {
            public readonly Records Records = new Records();

            public void Save(Element element, MixRecord info) => Records[element.Id] = MixRecord.Deserialize(info.Serialize());
            public MixRecord Load(Element element) => Records.TryGetValue(element.Id, out var record) ? record : null;
            public IList<Element> FindElements(Document doc, string name) =>
                Records.Where(r => r.Value.UniqueId == name).Select(r => doc.GetElement(r.Key)).ToList();
            public ElementFilter GetFilter() => throw new NotSupportedException();
        }
    }
}
