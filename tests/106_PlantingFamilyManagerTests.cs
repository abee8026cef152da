using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using DisperseElementsNew.Common;
using GroupNameLogicType = DisperseElementsNew.Common.Entities.Data.Mix.SerializationClasses.GroupNameLogicType;
using Newtonsoft.Json;
using PlantingFamilyManager;
using PlantingFamilyManager.Entities.EnvFamilyElements;
using PlantingFamilyManager.Entities.EnvParameters;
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

        [Fact]
        public void ADirectShape_KeepsAMoveAndATurnAboutAVerticalAxis_OnlyForATransformThatIsNoIdentity()
        {
            var unmoved = new EnvDirectShape();
            unmoved.CalculateAngle(Transform.Identity);

            var turned = new EnvDirectShape();
            turned.CalculateAngle(Transform.CreateRotationAtPoint(XYZ.BasisZ, Math.PI / 2, new XYZ(1, 2, 0)));

            Assert.Null(unmoved.Axis);
            Assert.Equal(Math.PI / 2, turned.Angle, 6);
            Assert.True(turned.Axis.Direction.IsAlmostEqualTo(XYZ.BasisZ) && turned.Axis.GetEndPoint(0).IsAlmostEqualTo(turned.MoveVector));
        }

        [Fact]
        public void TheMaterialParameters_HoldEachFamilyParameterOnce_FormsSharingOneGetTheSameEntry()
        {
            var parameters = new EnvFamilyAssociatedMaterialParameterCollection();
            var first = parameters.AddDistinctElement(new EnvFamilyAssociatedMaterialParameter { Id = new ElementId(7L), ParameterName = "Crown" });

            var again = parameters.AddDistinctElement(new EnvFamilyAssociatedMaterialParameter { Id = new ElementId(7L), ParameterName = "Crown" });

            Assert.Same(first, again);
            Assert.Single(parameters.Parameters);
        }

        [Fact]
        public void AFilledRegionsType_IsKeptByItsLooks_AndOneThatDrawsNoPatternIsDrawnAgainAsAMask()
        {
            var doc = new Document();
            var hatch = doc.AddElement(new FillPatternElement(new FillPattern("Hatch", FillPatternTarget.Drafting)));
            var hatched = doc.AddElement(new FilledRegionType { Name = "Hatched", ForegroundPatternId = hatch.Id, LineWeight = 3 });
            var blank = doc.AddElement(new FilledRegionType { Name = "Blank" });
            var region = doc.AddElement(new FilledRegion());
            region.ChangeTypeId(hatched.Id);
            var mask = doc.AddElement(new FilledRegion());
            mask.ChangeTypeId(blank.Id);

            var kept = new EnvFilledRegionType(region);

            Assert.Equal(("Hatched", "Hatch", 3, false), (kept.Name, kept.ForegroundFillPatternName, kept.LineWeight, kept.WithoutTypeMasking));
            Assert.True(new EnvFilledRegionType(mask).WithoutTypeMasking);
        }
    }
}
