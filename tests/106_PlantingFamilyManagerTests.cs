using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using DisperseElementsNew.Common;
using GroupNameLogicType = DisperseElementsNew.Common.Entities.Data.Mix.SerializationClasses.GroupNameLogicType;
using Newtonsoft.Json;
using PlantingFamilyManager;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.JsonEntities;
using Xunit;

namespace EnvLoader.Tests
{
    // 106_PlantingFamilyManager (with 008 and 063, other versions of it): the manager's application, command, windows and
    // updaters wait for classes that no part holds (see README); these tests cover the stored groups that its updaters and
    // the scatter tool share, and the document store they are kept in.
    public class PlantingFamilyManagerTests
    {
        [Fact]
        public void AStoredGroup_WritesItsAlignmentAndPlacingByName_AndReadsBackTheScatterToolsValues()
        {
            var group = new JsonGroup
            {
                GuidValue = "g1",
                AlignWith = GroupNameLogicType.CoreTop,
                PlacingMethod = PlacingMethod.Triangular,
                Types = new List<JsonType> { new JsonType { TypeId = "t1", RatioPercent = 100 } }
            };

            string json = JsonConvert.SerializeObject(new List<JsonGroup> { group });
            var back = Assert.Single(JsonConvert.DeserializeObject<List<JsonGroup>>(json));

            Assert.Contains("\"AlignWith\":\"CoreTop\"", json);
            Assert.Contains("\"PlacingMethod\":\"Triangular\"", json);
            Assert.Equal((GroupNameLogicType.CoreTop, PlacingMethod.Triangular, "t1"), (back.AlignWith, back.PlacingMethod, back.Types[0].TypeId));
        }

        [Fact]
        public void TheDocumentStore_EndsAtItsSchemaId_AHiddenStringThatIsNoGuid()
        {
            var failure = Record.Exception(() => DocumentStorageHelper.ReadString(new Document(), "GROUPS"));

            Assert.IsType<TypeInitializationException>(failure);
            Assert.IsType<FormatException>(failure.InnerException);
        }
    }
}
