/*
 * Stores two integer settings, a coordinate system and a display style, in a Revit
 * extensible-storage entity on a DataStorage element, and reads them back. The constructor fixes
 * the schema GUID and name once from the version given by IVersionChecker, so every later call
 * uses that one schema. Set and Get both resolve the schema first, then look for a DataStorage
 * element already holding a valid entity of it. Set creates that element when none exists, while
 * Get falls back to default settings.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using InsertCivilData.Common;
using InsertCivilData.Entities.VersionCheckerNS;
using System;
using System.Linq;

namespace InsertCivilData.Entities.InitialSettingsStorageNS
{
    internal class InitialSettingsStorage : IInitialSettingsStorage
    {
        /// <summary>
        /// Member names are used through ToString as the schema field names, so renaming a member
        /// changes the stored field name and breaks reading existing data.
        /// </summary>
        private enum Field
        {
            CoordinateSystem,
            DisplayStyle
        }
        private const string BaseName = "EnvironmentInsertCivilDataInitialSettings";
        private readonly Guid _guid;
        private readonly string _schemaName;
        private readonly Guid _guid2024 = new Guid("BAA13801-CF35-4DDE-97DC-CA2CB46ACB7A");
        private readonly Guid _guid2023 = new Guid("BAA13801-CF35-4DDE-97DC-CA2CB46ACB1C");

        public InitialSettingsStorage(IVersionChecker versionChecker)
        {
            int? version = versionChecker.GetVersion();
            _guid = GetGuid(version);
            _schemaName = GetSchemaName(version);
        }

        /// <summary>
        /// A null version or one up to 2023 keeps the bare base name, matching _guid2023 in
        /// GetGuid; for example 2024 gives "EnvironmentInsertCivilDataInitialSettings_2024" with
        /// _guid2024.
        /// </summary>
        private string GetSchemaName(int? version)
        {
            if (version == null)
            {
                return BaseName;
            }
            if (version <= 2023)
            {
                return BaseName;
            }
            return $"{BaseName}_{version}";
        }

        private Guid GetGuid(int? version)
        {
            if (version == null)
            {
                return _guid2023;
            }
            if (version <= 2023)
            {
                return _guid2023;
            }
            return _guid2024;
        }

        private Schema GetOrCreateSchema()
        {
            // Lookup finds only schemas already registered in the session; when none is found or
            // it is no longer valid, a new one is built with the same GUID and name.
            Schema schema = Schema.Lookup(_guid);
            if (schema == null || !schema.IsValidObject)
            {
                schema = CreateSchema();
            }
            return schema;
        }

        private Schema CreateSchema()
        {
            SchemaBuilder builder = new SchemaBuilder(_guid);
            builder.SetReadAccessLevel(AccessLevel.Public);
            builder.SetWriteAccessLevel(AccessLevel.Public);
            builder.SetSchemaName(_schemaName);
            builder.AddSimpleField(Field.CoordinateSystem.ToString(), typeof(int));
            builder.AddSimpleField(Field.DisplayStyle.ToString(), typeof(int));
            return builder.Finish();
        }

        public void Set(Document doc, InitialSettings settings)
        {
            Schema schema = GetOrCreateSchema();
            Element element = GetOrCreateDataStorage(doc, schema);
            // A fresh entity replaces any entity of this schema on the element, so both fields are
            // always written together; changing the element needs an open transaction in the
            // caller.
            Entity entity = new Entity(schema);
            entity.Set(Field.CoordinateSystem.ToString(), (int)settings.CoordinateSystem);
            entity.Set(Field.DisplayStyle.ToString(), (int)settings.DisplayStyle);
            element.SetEntity(entity);
        }

        private Element GetOrCreateDataStorage(Document doc, Schema schema)
        {
            return GetDataStorage(doc, schema) ?? CreateDataStorage(doc, schema);
        }

        private Element GetDataStorage(Document doc, Schema schema)
        {
            return new FilteredElementCollector(doc)
                .OfClass(typeof(DataStorage))
                .FirstOrDefault(x => x.GetEntity(schema).IsValid());
        }

        private Element CreateDataStorage(Document doc, Schema schema)
        {
            Element storage = DataStorage.Create(doc) as Element;
            Entity entity = new Entity(schema);
            storage.SetEntity(entity);
            return storage;
        }

        public InitialSettings Get(Document doc)
        {
            Schema schema = GetOrCreateSchema();
            Element element = GetDataStorage(doc, schema);
            if (element == null)
            {
                return InitialSettings.CreateDefault();
            }
            Entity entity = element.GetEntity(schema);
            // Stored ints are cast straight back to the enums, so enum members must keep their
            // numeric values for saved data to read correctly.
            CoordinateSystem coordinateSystem =
                (CoordinateSystem)entity.Get<int>(Field.CoordinateSystem.ToString());
            DisplayStyle displayStyle =
                (DisplayStyle)entity.Get<int>(Field.DisplayStyle.ToString());
            return new InitialSettings
            {
                CoordinateSystem = coordinateSystem,
                DisplayStyle = displayStyle
            };
        }
    }
}
