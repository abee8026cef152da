using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using CreateFilledRegionFromSurface_2019.Command;
using FilledRegionMy.Common;
using Xunit;
using static EnvLoader.Tests.FilledRegionMyTests;

namespace EnvLoader.Tests
{
    [Collection("Host idle events and cut/fill")] // ExternalEvent.ExecutePending runs every raised event; the filled-region tools keep static state
    public class FilledRegionMy111Tests
    {
        private static readonly AddInId AddIn = new AddInId(new System.Guid("6d1f1c2a-0000-4000-8000-000000000111"));

        // A project with a floor drawn as a filled region in the given views.
        private static (Document doc, Floor floor) DrawnFloor(int views)
        {
            var (doc, view) = Project();
            var ids = new List<ElementId> { view.Id };
            for (int i = 1; i < views; i++)
                ids.Add(doc.AddElement(new ViewPlan { ViewType = ViewType.FloorPlan }).Id);
            var floor = NewFloor(doc, "Slab 200", NewMaterial(doc, "Concrete", ElementId.InvalidElementId));
            CreateFilledRegionFromSurface_2019Command.CreateFilledRegion(doc, ids, floor.Id);
            return (doc, floor);
        }

        private static void Run(IUpdater updater, Document doc, ICollection<ElementId> added, ICollection<ElementId> modified, ICollection<ElementId> deleted)
        {
            using (var t = new Transaction(doc))
            {
                t.Start();
                updater.Execute(new UpdaterData(doc, added, modified, deleted));
                t.Commit();
            }
        }

        [Fact]
        public void ModifyAll_RecordsOfASurfaceOnlyItsRegionsInTheActiveView()
        {
            var (doc, floor) = DrawnFloor(2);
            Assert.Equal(2, IdentityStorage.GetHostedElements(floor).Count);

            using (var t = new Transaction(doc))
            {
                t.Start();
                IdentityStorage.RecordFilledRegionsInView(floor, doc.ActiveView);
                t.Commit();
            }

            Assert.Equal(doc.ActiveView.Id, IdentityStorage.GetHostedElements(floor).Single().OwnerViewId);
        }

        [Fact]
        public void ModifiedRegions_AreUnlinkedFromTheirHost()
        {
            var (doc, floor) = DrawnFloor(1);
            var region = doc.Elements.OfType<FilledRegion>().Single();

            Run(new OrphanedElementsUpdater(AddIn), doc, new List<ElementId>(), new List<ElementId> { region.Id }, new List<ElementId>());

            Assert.Empty(IdentityStorage.GetHostedElements(region));
        }

        // Only the regions of the deleted host are unlinked; another floor's region keeps its link.
        [Fact]
        public void DeletedHost_ItsRegionsStay_WhenTheQuestionIsAnsweredNo()
        {
            var (doc, floor) = DrawnFloor(1);
            var region = doc.Elements.OfType<FilledRegion>().Single();
            var other = NewFloor(doc, "Slab 300", NewMaterial(doc, "Stone", ElementId.InvalidElementId));
            CreateFilledRegionFromSurface_2019Command.CreateFilledRegion(doc, new List<ElementId> { doc.ActiveView.Id }, other.Id);
            var otherRegion = doc.Elements.OfType<FilledRegion>().Single(r => r.Id != region.Id);
            using (var t = new Transaction(doc))
            {
                t.Start();
                doc.Delete(floor.Id);
                t.Commit();
            }

            Run(new ElementDeleteUpdater(AddIn), doc, new List<ElementId>(), new List<ElementId>(), new List<ElementId> { floor.Id });

            Assert.True(region.IsValidObject);
            Assert.Null(region.GetEntity(IdentityStorage.GetIdentitySchema()).Schema);
            Assert.Same(other, IdentityStorage.GetHostedElements(otherRegion).Single());
        }

        [Fact]
        public void FloorTypeChange_MovesTheFloorsRegionsToATypeNamedAfterTheNewFloorType()
        {
            var (doc, floor) = DrawnFloor(1);
            var other = doc.AddElement(new FloorType { Name = "Slab 300" });
            other.SetCompoundStructure(CompoundStructure.CreateSimpleCompoundStructure(new List<CompoundStructureLayer> { new CompoundStructureLayer(0.3, MaterialFunctionAssignment.Structure, NewMaterial(doc, "Screed", ElementId.InvalidElementId).Id) }));
            floor.TypeId = other.Id;

            Run(new FloorTypeChangeUpdater(AddIn), doc, new List<ElementId>(), new List<ElementId> { floor.Id }, new List<ElementId>());

            var region = doc.Elements.OfType<FilledRegion>().Single();
            Assert.Equal("Slab 300", doc.GetElement(region.GetTypeId()).Name);
        }

        [Fact]
        public void DisabledDocument_UpdatersDoNothing()
        {
            var (doc, floor) = DrawnFloor(1);
            var region = doc.Elements.OfType<FilledRegion>().Single();
            var builder = new SchemaBuilder(DocumentGuard.storageGuid);
            builder.SetSchemaName("DocumentTracker");
            builder.AddSimpleField(Data.TraversedByAppName, typeof(string));
            var schema = Schema.Lookup(DocumentGuard.storageGuid) ?? builder.Finish();
            var tracker = DataStorage.Create(doc);
            var entity = new Entity(schema);
            entity.Set(Data.TraversedByAppName, "True");
            tracker.SetEntity(entity);

            Run(new OrphanedElementsUpdater(AddIn), doc, new List<ElementId>(), new List<ElementId> { region.Id }, new List<ElementId>());

            Assert.True(DocumentGuard.IsDocumentDisabled(doc));
            Assert.Equal(floor.Id, IdentityStorage.GetHostedElements(region).Single().Id);
        }

        [Fact]
        public void FloorGeometryChange_RedrawsItsRegionsInTheirViews_OnceUpdatesAreAllowed()
        {
            var (doc, floor) = DrawnFloor(1);
            var old = doc.Elements.OfType<FilledRegion>().Single();
            Data.savedStatusModify = true;
            try
            {
                Run(new FloorGeometryUpdater(AddIn), doc, new List<ElementId>(), new List<ElementId> { floor.Id }, new List<ElementId>());
                ExternalEvent.ExecutePending(new UIApplication(doc.Application) { ActiveUIDocument = new UIDocument(doc) });
            }
            finally
            {
                Data.savedStatusModify = null;
            }

            var region = doc.Elements.OfType<FilledRegion>().Single();
            Assert.False(old.IsValidObject);
            Assert.Equal(doc.ActiveView.Id, region.OwnerViewId);
        }

        // A top-level transaction started with the default flag keeps the warnings posted in it for the host to show.
        [Fact]
        public void Transaction_WithTheDefaultFlag_KeepsItsWarnings()
        {
            var doc = new Document();
            var warning = new FailureDefinitionId(System.Guid.NewGuid());
            FailureDefinition.CreateFailureDefinition(warning, FailureSeverity.Warning, "warning");
            int left = -1;
            doc.Application.FailuresProcessing += (s, e) => left = e.GetFailuresAccessor().GetFailureMessages().Count;
            using (var t = new FilledRegionMy.Entities.Transactions.RevitTransactionFactory().StartTransaction(doc, "regions"))
            {
                doc.PostFailure(new FailureMessage(warning));
                t.Commit();
            }

            Assert.Equal(1, left);
        }

        [Fact]
        public void MaterialList_OfAHostTypeWithoutLayers_IsEmpty()
        {
            var (doc, _) = Project();

            Assert.Empty(GetLayer.MaterialList(doc, doc.AddElement(new WallType { Name = "Curtain Wall", Kind = WallKind.Curtain })));
        }

        [Fact]
        public void DuplicatedFloorType_LosesTheLinkItCopiedFromItsSource()
        {
            var (doc, _) = Project();
            var type = doc.AddElement(new FloorType { Name = "Slab 200" });
            ElementType copy;
            using (var t = new Transaction(doc))
            {
                t.Start();
                SchemaStore.SetStoredElementId(type, type.Id);
                copy = type.Duplicate("Slab 200 2");
                SchemaStore.SetStoredElementId(copy, type.Id); // the host copies the type's storage with it
                t.Commit();
            }

            Run(new FloorTypeDuplicateUpdater(AddIn), doc, new List<ElementId> { copy.Id }, new List<ElementId>(), new List<ElementId>());

            Assert.Equal((type.Id, ElementId.InvalidElementId), (SchemaStore.GetStoredElementId(type), SchemaStore.GetStoredElementId(copy)));
        }

        [Fact]
        public void DeletedMaterial_OnlyTheRegionTypesOfThatMaterialTakeAnother()
        {
            var (doc, view) = Project();
            var hatch = doc.AddElement(new FillPatternElement(new FillPattern("Hatch", FillPatternTarget.Drafting)));
            var dots = doc.AddElement(new FillPatternElement(new FillPattern("Dots", FillPatternTarget.Drafting)));
            var concrete = NewMaterial(doc, "Concrete", hatch.Id);
            doc.Settings.Categories[BuiltInCategory.OST_Floors].Material = NewMaterial(doc, "Floor default", dots.Id);
            var ids = new List<ElementId> { view.Id };
            CreateFilledRegionFromSurface_2019Command.CreateFilledRegion(doc, ids, NewFloor(doc, "Slab 200", concrete).Id);
            CreateFilledRegionFromSurface_2019Command.CreateFilledRegion(doc, ids, NewFloor(doc, "Slab 300", NewMaterial(doc, "Screed", hatch.Id)).Id);
            using (var t = new Transaction(doc))
            {
                t.Start();
                doc.Delete(concrete.Id);
                t.Commit();
            }

            Run(new MaterialUpdater(AddIn), doc, new List<ElementId>(), new List<ElementId>(), new List<ElementId> { concrete.Id });

            ElementId Pattern(string name) => doc.Elements.OfType<FilledRegionType>().Single(t => t.Name == name).ForegroundPatternId;
            Assert.Equal((dots.Id, hatch.Id), (Pattern("Slab 200"), Pattern("Slab 300")));
        }

        [Fact]
        public void TerrainMaterial_Changed_ItsRegionsTakeTheRegionTypeNamedAfterTheMaterial()
        {
            var (doc, view) = Project();
            var earthType = doc.AddElement(new FilledRegionType { Name = "Earth" });
            var terrain = Terrain(doc);
            CreateFilledRegionFromSurface_2019Command.CreateFilledRegion(doc, new List<ElementId> { view.Id }, terrain.Id);
            terrain.MaterialId = NewMaterial(doc, "Earth", ElementId.InvalidElementId).Id;

            Run(new TopoMaterialChangeUpdater(AddIn), doc, new List<ElementId>(), new List<ElementId> { terrain.Id }, new List<ElementId>());

            Assert.Single(doc.Elements.OfType<FilledRegionType>(), t => t.Name == "Earth");
            Assert.Equal(earthType.Id, doc.Elements.OfType<FilledRegion>().Single().GetTypeId());
        }
    }
}
