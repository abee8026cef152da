/*
 * Keeps the slope path startup settings in Revit extensible storage, using one schema identified
 * by _guid with two integer fields on a DataStorage element of the document. Get finds the first
 * DataStorage carrying that schema and turns its two integers back into enum values. It falls back
 * to SlopePathInitialSettings.GetDefault when there is no such element or no valid entity. Save
 * writes a new entity onto the found element, or onto a newly created one, so repeated saves
 * overwrite the same element instead of adding more.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using UltimateTopographyEditTool.Common.EnumsNS;
using Document = Autodesk.Revit.DB.Document;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.SlopePath
{
    using UltimateTopographyEditTool.Common.EnumsNS; // here, not above: other parts hold global types of the same names

    internal class SlopePathInitialSettingsStorage
    {
        /// <summary>
        /// Identifies the schema both for Schema.Lookup and for the ExtensibleStorageFilter that
        /// finds the element; with a different value, earlier stored settings are no longer found
        /// and Get returns defaults.
        /// </summary>
        Guid _guid = new Guid("9127c446-f439-46b7-9020-f81372f17efd");

        /// <summary>
        /// Возвращает настройки
        /// </summary>
        /// <param name="doc"></param>
        public SlopePathInitialSettings Get(Document doc)
        {
            var element = GetDataStorage(doc);
            if (element == default) return SlopePathInitialSettings.GetDefault();

            var schema = GetOrCreateSchema();
            var entity = element.GetEntity(schema);
            if (!IsValid(entity)) return SlopePathInitialSettings.GetDefault();

            // The stored int is cast with no range check, so a number that is not a member of the
            // enum gives an undefined enum value rather than an error.
            int value0 = entity.Get<int>(Field.SlopePathFromPointOption.ToString());
            var fromPointOption = (SlopePathFromPointOption)value0;

            int value1 = entity.Get<int>(Field.ElevationType.ToString());
            var elevationType = (ElevationType)value1;

            var settings = new SlopePathInitialSettings(fromPointOption, elevationType);
            return settings;
        }

        private bool IsValid(Entity entity)
        {
            return entity != default && entity.IsValid() && entity.IsValidObject;
        }

        //--Расширяемое хранилище--

        /// <summary>
        /// Существует, если нет-создаёт. Возвращает схему
        /// </summary>
        private Schema GetOrCreateSchema()
        {
            var schema = GetSchema();
            // Schema.Lookup returns null when no schema with this GUID is registered in the
            // session, and only then is one built.
            if (schema == default) schema = CreateSchema();
            return schema;
        }

        private Schema CreateSchema()
        {
            var builder = new SchemaBuilder(_guid);
            builder.SetReadAccessLevel(AccessLevel.Public);
            builder.SetWriteAccessLevel(AccessLevel.Public);
            builder.SetSchemaName("SlopePathInitialSettings");

            // Field names come from the Field member names through ToString. Renaming a Field
            // member changes the name used to read and write, and that name would no longer match
            // a schema already registered under the same GUID.
            builder.AddSimpleField(Field.SlopePathFromPointOption.ToString(), typeof(int));
            builder.AddSimpleField(Field.ElevationType.ToString(), typeof(int));

            var schema = builder.Finish();
            return schema;
        }

        private Schema GetSchema()
        {
            return Schema.Lookup(_guid);
        }

        private Element GetDataStorage(Autodesk.Revit.DB.Document document)
        {
            var element = new FilteredElementCollector(document)
                .OfClass(typeof(DataStorage))
                .WherePasses(new ExtensibleStorageFilter(_guid))
                .FirstElement();

            return element;
        }

        /// <summary>
        /// Сохраняет настройки
        /// </summary>
        /// <param name="doc"></param> 
        /// <param name="settings"></param>
        public void Save(Document doc, SlopePathInitialSettings settings)
        {
            var entity = new Entity(GetOrCreateSchema());
            entity.Set<int>(Field.SlopePathFromPointOption.ToString(), (int)settings.SlopePathFromPointOption);
            entity.Set<int>(Field.ElevationType.ToString(), (int)settings.ElevationType);
            // Setting the entity replaces any entity of this schema already on the element.
            // Creating the DataStorage and setting the entity both change the document, so Revit
            // needs an open transaction here.
            GetOrCreateDataStorage(doc).SetEntity(entity);
        }

        private Element GetOrCreateDataStorage(Document doc)
        {
            var ds = GetDataStorage(doc);
            if (ds == default) ds = CreateDataStorage(doc);
            return ds;
        }

        private Element CreateDataStorage(Document doc)
        {
            var ds = DataStorage.Create(doc);
            return ds;
        }

        /// <summary>
        /// Поля в графах хранимого документа
        /// </summary>
        private enum Field
        {
            SlopePathFromPointOption,
            ElevationType
        }
    }
}
