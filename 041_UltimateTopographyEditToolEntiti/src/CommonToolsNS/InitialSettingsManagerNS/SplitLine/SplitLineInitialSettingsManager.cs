/*
 * Persists split-line settings in Revit extensible storage as one JSON string. A schema with its
 * own GUID holds a single string field. Its entity sits on a DataStorage element found by an
 * ExtensibleStorageFilter for that GUID, so this tool's element is separate from the slope-path
 * one. Get returns GetDefault when no element or valid entity exists, and otherwise deserializes
 * the stored text. Save serializes the settings and sets a new entity on an existing or new
 * element.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.SplitLine
{
    internal class SplitLineInitialSettingsManager : ISplitLineInitialSettingsManager
    {
        private Guid _guid = new Guid("AE9B02EC-2A27-4DBE-8906-A223F9B097E3");

        private enum Field
        {
            StringData
        }

        public SplitLineInitialSettings Get(Document doc)
        {
            var dataStorage = GetDataStorage(doc);

            if (dataStorage == null) return SplitLineInitialSettings.GetDefault();

            var schema = GetOrCreateSchema();
            var entity = dataStorage.GetEntity(schema);

            if (!IsValid(entity)) return SplitLineInitialSettings.GetDefault();

            // This literal field name must match the one added in CreateSchema and the one written
            // in Save.
            var data = entity.Get<string>("SplitLineInitialSettings");

            return SplitLineInitialSettings.GetFromString(data);
        }

        private bool IsValid(Entity entity)
        {
            return entity != null && entity.IsValid() && entity.IsValidObject;
        }

        /// <summary>
        /// settings must be non-null, because it is serialized without a check. SetEntity
        /// overwrites any entity of this schema already on the element.
        /// </summary>
        public void Save(Document doc, SplitLineInitialSettings settings)
        {
            var dataStorage = GetOrCreateDataStorage(doc);
            var data = settings.Serilalise();
            var entity = new Entity(GetOrCreateSchema());
            entity.Set("SplitLineInitialSettings", data);
            dataStorage.SetEntity(entity);
        }

        private Schema GetOrCreateSchema()
        {
            var schema = GetSchema();

            if (schema == null) schema = CreateSchema();

            return schema;
        }

        /// <summary>
        /// Finish registers the schema for the session, and after that GetSchema finds it through
        /// Schema.Lookup.
        /// </summary>
        private Schema CreateSchema()
        {
            var schemabuilder = new SchemaBuilder(_guid);
            schemabuilder.SetReadAccessLevel(AccessLevel.Public);
            schemabuilder.SetWriteAccessLevel(AccessLevel.Public);
            schemabuilder.SetSchemaName("SplitLineInitialSettingsManager");
            schemabuilder.AddSimpleField("SplitLineInitialSettings", typeof(string));

            return schemabuilder.Finish();
        }

        private Schema GetSchema()
        {
            return Schema.Lookup(_guid);
        }

        private Element GetOrCreateDataStorage(Document doc)
        {
            var dataStorage = GetDataStorage(doc);
            if (dataStorage == null) dataStorage = CreateDataStorage(doc);

            return dataStorage;
        }

        private Element GetDataStorage(Document document)
        {
            return new FilteredElementCollector(document).OfClass(typeof(DataStorage))
                .WherePasses(new ExtensibleStorageFilter(_guid)).FirstElement();
        }

        private Element CreateDataStorage(Document doc)
        {
            return DataStorage.Create(doc);
        }
    }
}
