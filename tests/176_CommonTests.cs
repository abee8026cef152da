using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using DisperseElementsNew.Common;
using DisperseElementsNew.Common.Entities.Data.Mix.SerializationClasses;
using DisperseElementsNew.Common.Entities.Data.MultipleFamilies;
using Xunit;

namespace EnvLoader.Tests
{
    // 176's pieces of the scatter tool: the filters of hosts and placed groups, the families a tool can scatter, and
    // the family mix with its JSON form.
    public class DisperseCommonTests
    {
        public DisperseCommonTests()
        {
            ScatterState.Reset();
        }

        [Fact]
        public void Hosts_AreFloorsRoomsAndPlantingAreaShapes_PlacedGroupsNeedTheirStorage()
        {
            var doc = new Document();
            var room = doc.AddElement(new Room { Category = new Category(BuiltInCategory.OST_Rooms) });
            var floor = doc.AddElement(new Floor());
            var wall = doc.AddElement(new Wall());
            Autodesk.Revit.DB.DirectShape plantingArea, other;
            Group placed, plain;
            using (var t = new Transaction(doc))
            {
                t.Start("hosts");
                plantingArea = Autodesk.Revit.DB.DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
                plantingArea.AddParameter(new Parameter(new InternalDefinition("Comments", BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS), StorageType.String)).Set(ScatterState.captionText);
                other = Autodesk.Revit.DB.DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
                placed = doc.AddElement(new Group());
                var schema = new SchemaBuilder(StorageGuids.scatterGroupGuid2024);
                schema.SetSchemaName("ScatterGroup24");
                schema.AddSimpleField("Settings", typeof(string));
                placed.SetEntity(new Entity(schema.Finish()));
                plain = doc.AddElement(new Group());
                t.Commit();
            }

            Assert.True(Data.HostElementFilter.PassesFilter(room) && Data.HostElementFilter.PassesFilter(floor) && Data.HostElementFilter.PassesFilter(plantingArea));
            Assert.False(Data.HostElementFilter.PassesFilter(wall) || Data.HostElementFilter.PassesFilter(other));
            Assert.True(Data.ScatterGroupOrAssemblyFilter.PassesFilter(placed)); // either schema, the older or the 2024 one
            Assert.False(Data.ScatterGroupOrAssemblyFilter.PassesFilter(plain));
        }

        [Fact]
        public void AFamilyCanBeScattered_WhenItsTypeIsOfAToolCategory_OneLevelBased_AndEditable()
        {
            var doc = new Document();
            ScatterState.categories = new List<Category> { new Category(BuiltInCategory.OST_Planting) };
            FamilySymbol Type(BuiltInCategory category, FamilyPlacementType placement, bool inPlace = false) =>
                doc.AddElement(new FamilySymbol { Category = new Category(category), Family = doc.AddElement(new Family { FamilyPlacementType = placement, IsEditable = !inPlace, IsInPlace = inPlace }) });

            Assert.True(Data.IsElementProperForScatter(Type(BuiltInCategory.OST_Planting, FamilyPlacementType.OneLevelBased)));
            Assert.True(Data.IsElementProperForScatter(Type(BuiltInCategory.OST_Planting, FamilyPlacementType.OneLevelBased, inPlace: true)));
            Assert.False(Data.IsElementProperForScatter(Type(BuiltInCategory.OST_Planting, FamilyPlacementType.WorkPlaneBased)));
            Assert.False(Data.IsElementProperForScatter(Type(BuiltInCategory.OST_Walls, FamilyPlacementType.OneLevelBased)));
            Assert.False(Data.IsElementProperForScatter(doc.AddElement(new Family())));
        }

        [Fact]
        public void AMix_GoesToJsonAndBack_AType_ByItsId_BadJsonGivesNull()
        {
            var mix = new MultipleFamiliesCollection(new[] { new MultipleFamiliesElement(new ElementId(42), 1.5, 2, 0.3) }, true, "G-1", false);

            var back = MultipleFamiliesCollection.Deserialize(mix.Serialize());

            var element = Assert.Single(back.Elements);
            Assert.Equal((new ElementId(42), 1.5, 2.0, (double?)0.3), (element.FamilySymbolId, element.NoOverlap, element.Amount, element.Percent));
            Assert.Equal(("G-1", true, false), (back.PlantingGroupGuid, back.IsMultipleFamilies, back.AutomaticallyUpdateByPlantingGroup));
            Assert.Contains("\"familySymbolId\":42", mix.Serialize());
            Assert.Null(MultipleFamiliesCollection.Deserialize("{ not json"));
            back.Elements = null;
            Assert.Empty(back.Elements);
        }

        [Fact]
        public void ATypeOfAMix_TakesItsSpacingFromTheTypesWidth_OrAMetre_AndShowsItsShare()
        {
            var doc = new Document();
            var oak = DisperseElementsNewTests.Plant(doc, "Oak");
            oak.Geometry.Add(GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { CurveLoop.Create(DisperseElementsNewTests.Square(0, 0, 3)) }, XYZ.BasisZ, 1));

            Assert.Equal(3, new MultipleFamiliesElement(doc, oak.Id).NoOverlap, 9);
            Assert.Equal(UnitConstants.MetersToFeet, new MultipleFamiliesElement(doc, new ElementId(999)).NoOverlap);

            var type = new JsonType { TypeId = oak.Id.ToString(), RatioPercent = 0.125 };
            type.Update(doc);
            Assert.Equal(("Oak", "12.5%"), (type.Name, type.RatioPercentString));
            var gone = new JsonType { TypeId = "999" };
            gone.Update(doc);
            Assert.Equal(string.Empty, gone.Name);
        }
    }
}
