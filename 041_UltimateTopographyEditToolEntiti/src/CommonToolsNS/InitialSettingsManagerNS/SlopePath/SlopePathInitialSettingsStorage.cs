/*
 * Persists slope-path settings in Revit extensible storage as two integer fields of a schema keyed
 * by a fixed GUID, attached to a DataStorage element. Get finds that element, reads the fields and
 * casts them back to the enums, returning GetDefault when no element or valid entity exists. Save
 * sets a new entity on an existing or newly created element.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.SlopePath
{
    internal class SlopePathInitialSettingsStorage
    {
        /// <summary>
        /// The GUID ties saved data to this schema. If it changes, Get no longer finds earlier
        /// saved settings and returns defaults.
        /// </summary>
        private Guid _guid = new Guid("6FB742C0-8EA8-455E-B34A-9F4C45150C2B");

        /// <summary>
        /// Member names become the schema field names through nameof and ToString, which yield the
        /// same text. Renaming a member therefore breaks reading of data already stored.
        /// </summary>
        private enum Field
        {
            SlopePathFromPointOption,
            ElevationType
        }

        public SlopePathInitialSettings Get(Document doc)
        {
            var dataStorage = GetDataStorage(doc);

            if (dataStorage == null) return SlopePathInitialSettings.GetDefault();

            var schema = GetOrCreateSchema();
            var entity = dataStorage.GetEntity(schema);

            if (!IsValid(entity)) return SlopePathInitialSettings.GetDefault();

            // The enums are stored as their int values, so renumbering or reordering either enum
            // changes what previously stored numbers mean.
            var slopePathFromPointOption = entity.Get<int>(Field.SlopePathFromPointOption.ToString());
            var elevationType = (ElevationType)entity.Get<int>(Field.ElevationType.ToString());

            return new SlopePathInitialSettings((SlopePathFromPointOption)slopePathFromPointOption, elevationType);
        }

        private bool IsValid(Entity entity)
        {
            return entity != null && entity.IsValid() && entity.IsValidObject;
        }

        private Schema GetOrCreateSchema()
        {
            var schema = GetSchema();

            if (schema == null) schema = CreateSchema();

            return schema;
        }

        private Schema CreateSchema()
        {
            var schemabuilder = new SchemaBuilder(_guid);
            schemabuilder.SetReadAccessLevel(AccessLevel.Public);
            schemabuilder.SetWriteAccessLevel(AccessLevel.Public);
            schemabuilder.SetSchemaName("SlopePathInitialSettings");
            schemabuilder.AddSimpleField(nameof(Field.SlopePathFromPointOption), typeof(int));
            schemabuilder.AddSimpleField(nameof(Field.ElevationType), typeof(int));

            return schemabuilder.Finish();
        }

        private Schema GetSchema()
        {
            return Schema.Lookup(_guid);
        }

        /// <summary>
        /// FirstElement returns null when no DataStorage carries an entity of this schema, and Get
        /// treats that as nothing saved.
        /// </summary>
        private Element GetDataStorage(Document document)
        {
            return new FilteredElementCollector(document).OfClass(typeof(DataStorage))
                .WherePasses(new ExtensibleStorageFilter(_guid)).FirstElement();
        }

        public void Save(Document doc, SlopePathInitialSettings settings)
        {
            var entity = new Entity(GetOrCreateSchema());
            entity.Set(nameof(Field.SlopePathFromPointOption), (int)settings.SlopePathFromPointOption);
            entity.Set(nameof(Field.ElevationType), (int)settings.ElevationType);

            var dataStorage = GetOrCreateDataStorage(doc);

            // SetEntity replaces any entity of the same schema already on the element, so repeated
            // saves keep a single record.
            dataStorage.SetEntity(entity);
        }

        private Element GetOrCreateDataStorage(Document doc)
        {
            var dataStorage = GetDataStorage(doc);
            if (dataStorage == null) dataStorage = CreateDataStorage(doc);

            return dataStorage;
        }

        private Element CreateDataStorage(Document doc)
        {
            return DataStorage.Create(doc);
        }
    }
}
