using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using ObsoleteStoragesManager.Attributes;
using ObsoleteStoragesManager.Interfaces;
using ObsoleteStoragesManager.ManagerNS;
using ObsoleteStoragesManager.TestExternalAppNS;
using Xunit;

namespace EnvLoader.Tests
{
    // The plug-ins that Manager finds in this test assembly through their attributes.
    [GuidUpdaterFor24Revit]
    public class PairsPlugIn : IGuidUpdaterFor24Revit
    {
        public static List<(Guid oldGuid, Guid newGuid)> Pairs = new List<(Guid, Guid)>();

        public List<(Guid oldGuid, Guid newGuid)> GetGuidsForAllStorages() => Pairs;
    }

    [CleanerForObsoleteStorages]
    public class CleanerPlugIn : ICleanerForObsoleteStorages
    {
        public static List<Guid> Guids = new List<Guid>();

        public List<Guid> GetGuidsForCleaner() => Guids;
    }

    [ObsoleteStorageManager]
    public class StoragePlugIn : IObsoleteStorageManager
    {
        public static bool Fails;
        public static List<Document> Substituted = new List<Document>();

        public bool DoObsoleteStoragesExist(Document doc) => doc.Title == "Old project";

        public void SubstituteObsoleteStoragesWithNewOnes(Document doc)
        {
            if (Fails)
                throw new InvalidOperationException();
            Substituted.Add(doc);
        }
    }

    [Collection("Host idle events and cut/fill")] // ExternalEvent.ExecutePending runs every raised event, and CutFillProcessing keeps its variable type in a static field
    public class ObsoleteStoragesManagerTests
    {
        private static readonly string[] PlugIns = { "missing.dll", typeof(PairsPlugIn).Assembly.Location };

        private static Schema Build(Guid guid, string name, Action<SchemaBuilder> addFields)
        {
            var builder = new SchemaBuilder(guid);
            addFields(builder);
            builder.SetSchemaName(name);
            return builder.Finish();
        }

        [Fact]
        public void Opening_a_document_moves_each_entity_to_the_2024_schema_and_erases_the_old_one()
        {
            Guid oldGuid = Guid.NewGuid(), newGuid = Guid.NewGuid();
            var old = Build(oldGuid, "WallData", b =>
            {
                b.AddSimpleField("Name", typeof(string));
                b.AddSimpleField("Height", typeof(double)).SetSpec(new ForgeTypeId("autodesk.spec.aec:length-2.0.0"));
                b.AddArrayField("Ids", typeof(int));
            });
            var doc = new Document();
            var wall = doc.AddElement(new Element());
            var entity = new Entity(old);
            entity.Set("Name", "W1");
            entity.Set("Height", 3.5, UnitTypeId.Feet);
            entity.Set<IList<int>>("Ids", new List<int> { 4, 5 });
            wall.SetEntity(entity);
            PairsPlugIn.Pairs = new List<(Guid, Guid)> { (oldGuid, newGuid) };
            var app = new UIControlledApplication();
            new Manager(PlugIns).Register_24(app);

            app.ControlledApplication.RaiseDocumentOpened(doc);

            Assert.Null(Schema.Lookup(oldGuid));
            var moved = wall.GetEntity(Schema.Lookup(newGuid));
            Assert.Equal("WallData24", moved.Schema.SchemaName);
            Assert.Equal("W1", moved.Get<string>("Name"));
            Assert.Equal(3.5, moved.Get<double>("Height", UnitTypeId.Feet));
            Assert.Equal(new[] { 4, 5 }, moved.Get<IList<int>>("Ids"));
            Assert.Equal(new[] { newGuid }, wall.GetEntitySchemaGuids());
        }

        [Fact]
        public void A_nested_entity_moves_to_its_mapped_sub_schema_and_a_suffixed_name_is_kept()
        {
            Guid oldParent = Guid.NewGuid(), newParent = Guid.NewGuid(), oldChild = Guid.NewGuid(), newChild = Guid.NewGuid();
            var childSchema = Build(oldChild, "Child", b => b.AddSimpleField("Value", typeof(int)));
            var parentSchema = Build(oldParent, "UpMey24", b => b.AddSimpleField("Child", typeof(Entity)).SetSubSchemaGUID(oldChild));
            var child = new Entity(childSchema);
            child.Set("Value", 7);
            var parent = new Entity(parentSchema);
            parent.Set("Child", child);
            var doc = new Document();
            var element = doc.AddElement(new Element());
            element.SetEntity(parent);
            PairsPlugIn.Pairs = new List<(Guid, Guid)> { (oldParent, newParent), (oldChild, newChild) };
            var app = new UIControlledApplication();
            new Manager(PlugIns).Register_24(app);

            app.ControlledApplication.RaiseDocumentOpened(doc);

            var moved = element.GetEntity(Schema.Lookup(newParent));
            Assert.Equal("UpMey24", moved.Schema.SchemaName);
            Assert.Equal(newChild, moved.Schema.GetField("Child").SubSchemaGUID);
            var movedChild = moved.Get<Entity>("Child");
            Assert.Equal(newChild, movedChild.Schema.GUID);
            Assert.Equal(7, movedChild.Get<int>("Value"));
        }

        [Fact]
        public void An_unset_nested_entity_field_is_skipped_and_the_rest_moves()
        {
            Guid oldParent = Guid.NewGuid(), newParent = Guid.NewGuid(), oldChild = Guid.NewGuid(), newChild = Guid.NewGuid();
            Build(oldChild, "Child", b => b.AddSimpleField("Value", typeof(int)));
            var parentSchema = Build(oldParent, "Parent", b =>
            {
                b.AddSimpleField("Name", typeof(string));
                b.AddSimpleField("Child", typeof(Entity)).SetSubSchemaGUID(oldChild);
            });
            var parent = new Entity(parentSchema);
            parent.Set("Name", "P1");
            var doc = new Document();
            var element = doc.AddElement(new Element());
            element.SetEntity(parent);
            PairsPlugIn.Pairs = new List<(Guid, Guid)> { (oldParent, newParent), (oldChild, newChild) };
            var app = new UIControlledApplication();
            new Manager(PlugIns).Register_24(app);

            app.ControlledApplication.RaiseDocumentOpened(doc);

            Assert.Equal("P1", element.GetEntity(Schema.Lookup(newParent)).Get<string>("Name"));
        }

        [Fact]
        public void Test_application_cleans_the_fixed_storages_on_open_until_it_shuts_down()
        {
            var fixedGuid = new Guid("291B9838-72C9-443D-8DB1-CE05128BFC75");
            Func<Schema> schema = () => Schema.Lookup(fixedGuid) ?? Build(fixedGuid, "Old", b => b.AddSimpleField("A", typeof(int)));
            var doc = new Document();
            var element = doc.AddElement(new Element());
            element.SetEntity(new Entity(schema()));
            var app = new UIControlledApplication();
            var testApp = new TestExternalApp();

            Assert.Equal(Result.Succeeded, testApp.OnStartup(app));
            app.ControlledApplication.RaiseDocumentOpened(doc);
            Assert.Empty(element.GetEntitySchemaGuids());
            Assert.Null(Schema.Lookup(fixedGuid));

            Assert.Equal(Result.Succeeded, testApp.OnShutdown(app));
            element.SetEntity(new Entity(schema()));
            app.ControlledApplication.RaiseDocumentOpened(doc);
            Assert.Equal(new[] { fixedGuid }, element.GetEntitySchemaGuids());
            doc.EraseSchemaAndAllEntities(schema());
        }

        [Fact]
        public void Cleaner_plug_in_storages_are_cleaned_besides_the_fixed_ones()
        {
            var guid = Guid.NewGuid();
            var schema = Build(guid, "Obsolete", b => b.AddSimpleField("A", typeof(string)));
            var doc = new Document();
            var element = doc.AddElement(new Element());
            element.SetEntity(new Entity(schema));
            CleanerPlugIn.Guids = new List<Guid> { guid };
            var app = new UIControlledApplication();
            new Manager(PlugIns).RegisterCleaner(app);

            app.ControlledApplication.RaiseDocumentOpened(doc);

            Assert.Empty(element.GetEntitySchemaGuids());
            Assert.Null(Schema.Lookup(guid));
        }

        [Fact]
        public void A_storage_manager_that_finds_obsolete_storages_substitutes_them_once_in_a_committed_transaction()
        {
            StoragePlugIn.Fails = false;
            StoragePlugIn.Substituted.Clear();
            var doc = new Document { Title = "Old project" };
            var app = new UIControlledApplication();
            new Manager(PlugIns).Register(app);

            app.ControlledApplication.RaiseDocumentOpened(doc);
            app.ControlledApplication.RaiseDocumentOpened(doc);
            ExternalEvent.ExecutePending(new UIApplication(new Application()) { ActiveUIDocument = new UIDocument(doc) });

            Assert.Equal(new[] { doc }, StoragePlugIn.Substituted);
            Assert.True(doc.IsModified);
        }

        [Fact]
        public void A_failing_storage_manager_rolls_back_and_warns_with_the_resource_texts()
        {
            StoragePlugIn.Fails = true;
            var doc = new Document { Title = "Old project" };
            var app = new UIControlledApplication();
            new Manager(PlugIns).Register(app);
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                app.ControlledApplication.RaiseDocumentOpened(doc);
                ExternalEvent.ExecutePending(new UIApplication(new Application()) { ActiveUIDocument = new UIDocument(doc) });
            }
            finally
            {
                Console.SetOut(console);
                StoragePlugIn.Fails = false;
            }

            Assert.False(doc.IsModified);
            Assert.Contains("TaskDialog [Obsolete storages]", output.ToString());
        }
    }
}
