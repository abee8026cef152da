using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using DisperseElementsNew.Common;
using GroupNameLogicType = DisperseElementsNew.Common.Entities.Data.Mix.SerializationClasses.GroupNameLogicType;
using Newtonsoft.Json;
using PlantingFamilyManager;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using PlantingFamilyManager.Entities;
using PlantingFamilyManager.Entities.EnvFamilyElements;
using PlantingFamilyManager.Handlers;
using PlantingFamilyManager.Main;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewModels;
using PlantingFamilyManager.Entities.EnvParameters;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.JsonEntities;
using Xunit;

namespace EnvLoader.Tests
{
    // 106_PlantingFamilyManager (with 008 and 063, other versions of it): the manager's application and command, its start,
    // its spacing handler, the stored groups that its updaters and the scatter tool share, the group export, and the
    // document store they are kept in.
    public class PlantingFamilyManagerTests
    {
        [Fact]
        public void Command_StopsAtTheLicenceRefusal_BeforeTheManagerStarts()
        {
            var doc = new Document();
            var data = new ExternalCommandData(new UIApplication(new Application()) { ActiveUIDocument = new UIDocument(doc) });
            string message = string.Empty;

            Assert.Throws<UnauthorizedAccessException>(() => new Command().Execute(data, ref message, new ElementSet()));
            Assert.Empty(doc.Elements);
        }

        [Fact]
        public void App_HooksTheDialogAndSyncEvents_ItsUpdatersStopAtAFailureId_AHiddenStringThatIsNoGuid()
        {
            var host = new UIControlledApplication();
            var app = new App();

            Assert.Equal(Result.Succeeded, app.OnStartup(host));
            Assert.Equal(1, host.SubscriberCount(nameof(host.DialogBoxShowing)));
            Assert.DoesNotContain(UpdaterRegistry.GetRegisteredUpdaters(), u => u is SoftscapeUpdater2 || u is FamilySymbolUpdater);

            app.OnShutdown(host);
            Assert.Equal(0, host.SubscriberCount(nameof(host.DialogBoxShowing)));
        }

        [Fact]
        public void TheManagersStart_FromANonModelView_SwitchesToThePrintable3DView_AndQueuesItsRequest()
        {
            var doc = new Document();
            var sheet = doc.AddElement(new ViewSheet());
            var view3D = doc.AddElement(new View3D());
            var uiDoc = new UIDocument(doc) { ActiveView = sheet };

            ApplicationFacade.Start(new UIApplication(new Application()) { ActiveUIDocument = uiDoc });

            Assert.Same(view3D, uiDoc.ActiveView);
            ApplicationFacade.CloseHandlers();
        }

        [Fact]
        public void TheSpacingHandler_PassesOverPinnedFloors_AndForAPlantingAreaEndsAtTheStoresSchemaId_AHiddenStringThatIsNoGuid()
        {
            var doc = new Document();
            var mixType = doc.AddElement(new FloorType { Name = "Mix" });
            mixType.AddParameter(new Parameter(new InternalDefinition("Spacing"), StorageType.String) { GUID = SoftscapeParametersBL.GetSpacingParameterGUID() });
            doc.AddElement(new Floor { Pinned = true }).ChangeTypeId(mixType.Id);
            var uiapp = new UIApplication(new Application()) { ActiveUIDocument = new UIDocument(doc) };

            new ParameterUpdaterExternalEvent().Execute(uiapp);
            doc.AddElement(new Floor()).ChangeTypeId(mixType.Id);
            var failure = Record.Exception(() => new ParameterUpdaterExternalEvent().Execute(uiapp));

            Assert.IsType<TypeInitializationException>(failure);
            Assert.Null(mixType.get_Parameter(SoftscapeParametersBL.GetSpacingParameterGUID()).AsString());
        }

        [Fact]
        public void TheDialogHook_AfterItsOwnDialog_RunsTheSpacingHandlerAtTheNextIdleMoment()
        {
            var doc = new Document();
            var mixType = doc.AddElement(new FloorType { Name = "Mix" });
            mixType.AddParameter(new Parameter(new InternalDefinition("Spacing"), StorageType.String) { GUID = SoftscapeParametersBL.GetSpacingParameterGUID() });
            doc.AddElement(new Floor()).ChangeTypeId(mixType.Id);
            var uiapp = new UIApplication(new Application()) { ActiveUIDocument = new UIDocument(doc) };
            Record.Exception(() => ExternalEvent.ExecutePending(uiapp)); // events other tests left raised

            DialogIdlingHook.OnDialogBoxShowing(uiapp, new Autodesk.Revit.UI.Events.DialogBoxShowingEventArgs(StringLookup.ke(726360828)));
            uiapp.RaiseIdling();
            var failure = Record.Exception(() => ExternalEvent.ExecutePending(uiapp));

            // The handler reached the planting area's group store, whose schema id is a hidden string.
            Assert.IsType<TypeInitializationException>(failure);
        }

        [Fact]
        public void APlantingArea_IsAFloorOfATypeWithTheSpacingParameter_AndNoneOfTheManagersPreviewElements()
        {
            var doc = new Document();
            var mixType = doc.AddElement(new FloorType { Name = "Mix" });
            mixType.AddParameter(new Parameter(new InternalDefinition("Spacing"), StorageType.String) { GUID = SoftscapeParametersBL.GetSpacingParameterGUID() });
            var plainType = doc.AddElement(new FloorType { Name = "Plain" });
            var area = doc.AddElement(new Floor());
            var preview = doc.AddElement(new Floor());
            ApplicationSettings.LastPreviewElements = new Dictionary<ElementId, List<ElementId>> { [new ElementId(1L)] = new List<ElementId> { preview.Id } };

            var (areaIsPreview, previewIsPreview) = (area.IsTemporary(), preview.IsTemporary());
            ApplicationSettings.LastPreviewElements = new Dictionary<ElementId, List<ElementId>>();

            Assert.Equal((false, true), (areaIsPreview, previewIsPreview));
            Assert.True(SoftscapeParametersBL.HasSpacingCalcParameter(mixType));
            Assert.False(SoftscapeParametersBL.HasSpacingCalcParameter(plainType));
        }

        [Fact]
        public void AnExportedRow_NamesItsTypeAndFamily_AndAStoredFloorIsFoundByItsUniqueId_OrIsNone()
        {
            var doc = new Document();
            var family = doc.AddElement(new Family { Name = "Oak" });
            var symbol = doc.AddElement(new FamilySymbol { Name = "Small", Family = family });
            var floor = doc.AddElement(new FloorType { Name = "Meadow" });
            var row = new EnvTypeRatio(null, doc) { Type = new EnvPlantingFamilySymbol("Small") { Id = symbol.Id }, Spacing = 2 };

            var exported = PlantingGroupsVM_Extentions.ToJsonType(row);

            Assert.Equal(("Small", "Oak", symbol.UniqueId, 2.0), (exported.TypeName, exported.FamilyName, exported.TypeId, exported.NoOverlap));
            Assert.Equal(floor.Id, FloorRelationalConstants.GetFloorFromHelper(floor.UniqueId, doc).Id);
            Assert.True(FloorRelationalConstants.GetFloorFromHelper("gone", doc).IsNone);
        }

        [Fact]
        public void ARow_GivesTheValueOfItsKind_AndAnAddedGraphicIsNamedByItsFirstFamily()
        {
            var row = new EnvTypeRatio(null, new Document()) { Spacing = 1.5, Density = 0.25 };
            var byDensity = new EnvTypeRatio(null, new Document()) { Spacing = 1.5, Density = 0.25, SpacingOrDensity = (int)SpaceOrDensity.DensityPerHa };
            var graphic = new EnvAddedGraphics { FamilyName3D = "Crown", FamilyNameFilledRegion = "Shade" };

            Assert.Equal((1.5).ToString(), row.SpacingOrDensityText);
            Assert.Equal((0.25).ToString(), byDensity.SpacingOrDensityText);
            Assert.Equal("Crown", graphic.Name);
            Assert.Equal(new[] { "Crown", "Shade" }, graphic.NestedFamilyNames);
        }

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

        // A curve's stored line style that the family lacks leaves the curve's own style, instead of aborting the copy.
        [Fact]
        public void ALineStyleTheFamilyLacks_GivesNoStyle()
        {
            var style = new EnvLineStyle { Name = "Hidden Lines", LineStyleCategory = BuiltInCategory.OST_Lines };

            Assert.Null(CommonRevitBL.GetOrCreateLineStyle(new Document(), new PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ViewEntities.EnvPlantingGeometry(), style));
        }

        // A sweep's profile sketched on a plane facing down keeps its plan coordinates (a plane facing up keeps the world axes).
        [Fact]
        public void AProfileOnAPlaneFacingDown_KeepsItsPlanCoordinates()
        {
            var loop = new CurveArray();
            loop.Append(Line.CreateBound(new XYZ(1, 2, 5), new XYZ(3, 2, 5)));

            var moved = TransformBL.TransformToXYOrigin(new CurveArrArray { loop }, new XYZ(0, 0, 5), Plane.CreateByNormalAndOrigin(-XYZ.BasisZ, new XYZ(0, 0, 5)), null);

            var line = (Line)moved[0][0];
            Assert.True(line.GetEndPoint(0).IsAlmostEqualTo(new XYZ(1, 2, 0)) && line.GetEndPoint(1).IsAlmostEqualTo(new XYZ(3, 2, 0)));
        }

        // Selecting or copying a listed group edits a copy of it, which keeps the group's floor. (The groups' view model is
        // taken without its constructor, whose type list is a WPF CompositeCollection.)
        [Fact]
        public void AListedGroupsCopy_KeepsItsFloor()
        {
            var doc = new Document();
            var lawn = doc.AddElement(new FloorType { Name = "Lawn" });
            var groups = (PlantingGroupsViewModel)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(PlantingGroupsViewModel));
            var group = new EnvPlantingGroup(doc, groups) { FloorRepresentation = new EnvGroupFloor { Id = lawn.Id, Name = lawn.Name } };
            typeof(PlantingGroupsViewModel).GetProperty(nameof(groups.ListOfGroups)).SetValue(groups, new System.Collections.ObjectModel.ObservableCollection<EnvPlantingGroup> { group });

            Assert.Equal(lawn.Id, group.Clone().FloorRepresentation?.Id);
        }

        // A group whose name holds a path separator is still exported.
        [Fact]
        public void AGroupNamedWithASlash_IsExported()
        {
            var doc = new Document();
            var file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Oak and pine.zip");

            GroupExporter.ExportGroup(new EnvPlantingGroup(doc, null) { Name = "Oak/Pine" }, file, doc);

            Assert.True(System.IO.File.Exists(file));
            System.IO.File.Delete(file);
        }
    }
}
