using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Newtonsoft.Json;
using PlantMixParameterSettings.Common;
using PlantMixParameterSettings.Entities.JsonEntities;
using PlantMixParameterSettings.Handlers;
using PlantMixParameterSettings.MainBL;
using PlantMixParameterSettings.ParametersBL;
using Xunit;
using Parameter = Autodesk.Revit.DB.Parameter;

namespace EnvLoader.Tests
{
    [Collection("Host idle events and cut/fill")] // the facade raises an external event, which ExecutePending would run
    public class PlantMixParameterSettingsTests
    {
        /// <summary>
        /// A project with a floor type carrying the plant mix parameter and two plant types, and a
        /// mix of them (33.4 % at 0.5 plants/ft², 66.6 % at 2.3 plants/ft²) on that floor type.
        /// </summary>
        private sealed class Project
        {
            public readonly Document Doc = new Document();
            public readonly FloorType Floor;
            public readonly Parameter MixParameter;
            public const string MixGuid = "mix-1";

            public Project()
            {
                Floor = Doc.AddElement(new FloorType { Name = "Planting area" });
                var definition = new ExternalDefinition(new ExternalDefinitionCreationOptions("PlantMixParameter", SpecTypeId.String.MultilineText)
                {
                    GUID = ParameterUtils.GetPlantingMixParameterGUID()
                });
                MixParameter = Floor.AddParameter(new Parameter(definition, StorageType.String) { GUID = definition.GUID });
                var fern = Doc.AddElement(new FamilySymbol { Name = "Fern" });
                var grass = Doc.AddElement(new FamilySymbol { Name = "Grass" });
                var mix = new JsonGroup
                {
                    GuidValue = MixGuid,
                    Name = "Shade mix",
                    FloorId = Floor.UniqueId,
                    Types = new List<JsonType>
                    {
                        new JsonType { TypeId = fern.UniqueId, RatioPercent = 33.4, Density = 0.5 },
                        new JsonType { TypeId = grass.UniqueId, RatioPercent = 66.6, Density = 2.3 }
                    }
                };
                Store(EntityCommon.PlantingMixPlantsKey, JsonConvert.SerializeObject(new List<JsonGroup> { mix }));
            }

            public void Store(string field, string json)
            {
                using (var transaction = new Transaction(Doc, "store"))
                {
                    transaction.Start();
                    StorageUtils.SetToDocument(Doc, field, json, true);
                    transaction.Commit();
                }
            }

            /// <summary>What the window stores when the user picks the attributes and a separator.</summary>
            public void ChooseAttributes(string separator, params string[] attributes)
            {
                var all = ParameterUtils.GetAllParameters();
                Main.UpdateAssemblyParameterAttributes(Doc, attributes.Select(a => all.Single(p => p.Name == a)).ToList(), separator);
            }
        }

        [Fact]
        public void Command_StopsAtTheLicenceRefusal()
        {
            var doc = new Document();
            var uiapp = new UIApplication(doc.Application) { ActiveUIDocument = new UIDocument(doc) };
            var message = string.Empty;

            Assert.Throws<UnauthorizedAccessException>(() =>
                new PlantMixParameterSettings.Command().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
            Assert.Equal(RequestId.Main, ApplicationSettings.CurrentState);
        }

        [Fact]
        public void Start_QueuesTheMainModeForTheHandlerAndFindsTheLanguageFileBesideTheAddIn()
        {
            var doc = new Document();
            ApplicationSettings.CurrentState = RequestId.CreateFamily;
            ApplicationSettings.PathForFamily = "old.rfa";

            ApplicationFacade.Start(new UIApplication(doc.Application) { ActiveUIDocument = new UIDocument(doc) });
            ApplicationFacade.CloseHandlers(); // the raised request is dropped: the window does not open here

            Assert.Equal(RequestId.Main, ApplicationSettings.CurrentState);
            Assert.Null(ApplicationSettings.PathForFamily);
            Assert.EndsWith(System.IO.Path.Combine(PlantMixParameterSettings.Constants.AUXILIARIES, "EnvLoader" + PlantMixParameterSettings.Constants.MULTILANG_JSON_FILE), ApplicationSettings.MultiLangJsonFile);
            // With no request taken, the handler does nothing.
            new RequestHandler().Execute(new UIApplication(doc.Application));
        }

        [Fact]
        public void SetParameterValue_WritesOneLineForEachPlantTypeWithTheChosenValues()
        {
            var project = new Project();
            project.ChooseAttributes(null, EntityCommon.CoverageKey, EntityCommon.DensityKey);

            ParameterUtils.SetParameterValue(project.Doc, Project.MixGuid, false);

            // Coverage rounds the percent; density is per m² (10.764 ft²), kept to one significant digit.
            Assert.Equal("33%; 5/m²" + System.Environment.NewLine + "67%; 20/m²", project.MixParameter.AsString());
            Assert.False(project.Doc.IsModifiable);
        }

        [Theory]
        [InlineData("\"", "33%; \"; 5/m²")] // the comma entry stands between semicolons
        [InlineData("-", "33%-; 5/m²")] // the line entry is followed by one
        [InlineData("+", "33%+5/m²")] // a custom separator stands as it is
        public void SetParameterValue_JoinsTheValuesWithTheStoredSeparator(string separator, string firstLine)
        {
            var project = new Project();
            project.ChooseAttributes(separator, EntityCommon.CoverageKey, EntityCommon.DensityKey);

            ParameterUtils.SetParameterValue(project.Doc, Project.MixGuid, false);

            Assert.StartsWith(firstLine + System.Environment.NewLine, project.MixParameter.AsString());
        }

        [Fact]
        public void SetParameterValue_AMixWithNoChosenValueGetsThePlaceholder_AnUnknownMixIsLeftAlone()
        {
            var project = new Project();
            project.ChooseAttributes(null, "FamilyName");

            ParameterUtils.SetParameterValue(project.Doc, "no-such-mix", false);
            Assert.Null(project.MixParameter.AsString());

            ParameterUtils.SetParameterValue(project.Doc, Project.MixGuid, false);
            Assert.Equal("NoSpecificParameters", project.MixParameter.AsString());
        }

        [Fact]
        public void SetParameterValue_BeforeAnyValueIsChosen_LeavesTheMixParameterAlone()
        {
            var project = new Project();

            ParameterUtils.SetParameterValue(project.Doc, Project.MixGuid, false);

            Assert.Null(project.MixParameter.AsString());
        }

        [Fact]
        public void UpdateAssemblyParameterAttributes_MarksTypeParametersAndIsReadBackByTheMix()
        {
            var project = new Project();
            Assert.False(ParameterUtils.HasPlantMixParameter(project.Doc));
            var coverage = ParameterUtils.GetAllParameters().First();
            var custom = new FamlParameter { Name = "Height class", GlobalType = GlobalType.Custom, IsIntanceParameterForFamily = false };

            Main.UpdateAssemblyParameterAttributes(project.Doc, new List<FamlParameter> { coverage, custom }, "-");

            Assert.True(ParameterUtils.HasPlantMixParameter(project.Doc));
            var stored = JsonConvert.DeserializeObject<JsonPlantingMixParameter>(StorageUtils.GetFromDocument(project.Doc, CustomUIKeys.CustomMixParameterKey));
            Assert.Equal(new[] { "Coverage", "Height class" }, stored.Attributes);
            Assert.Equal(new[] { "General", "Custom (Т)" }, stored.Types);
            Assert.Equal("-", stored.Separator);
        }

        [Fact]
        public void GetAllParameters_TheMixValuesComeFirstThenTheModelParameters()
        {
            var all = ParameterUtils.GetAllParameters();

            Assert.Equal(new[] { GeneralParameters.Coverage, GeneralParameters.Density, GeneralParameters.Spacing, GeneralParameters.Family },
                all.Take(4).Select(p => p.GeneralParametersName).ToArray());
            Assert.All(all, p => Assert.Equal(GlobalType.General, p.GlobalType));
            Assert.Equal(BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM, all[3].BuiltInName);
        }
    }
}
