/*
 * Keeps the split line settings in Revit extensible storage as one JSON string, stored in the
 * single string field of a schema identified by _guid on a DataStorage element. Get finds the
 * first DataStorage carrying that schema, reads the string and deserializes it. It returns
 * SplitLineInitialSettings.GetDefault when there is no element or no valid entity. Save serializes
 * the settings and puts a new entity on the found or newly created element. Unlike the slope path
 * storage, the whole settings object travels as one text value, so adding a property needs no
 * schema change.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using Document = Autodesk.Revit.DB.Document;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.SplitLine
{
    /// <summary>
    /// Хранит и управляет настройками для инструмента "Разрезать тополинии"
    /// </summary>
    internal class SplitLineInitialSettingsManager : ISplitLineInitialSettingsManager
    {
        private Guid _guid = new Guid("ff4bd682-3e3f-4362-9bc0-49e85325c7de");

        /// <summary>
        /// Возвращает настройки
        /// </summary>
        /// <param name="doc"></param>
        public SplitLineInitialSettings Get(Document doc)
        {
            var element = GetDataStorage(doc);
            if (element == default) return SplitLineInitialSettings.GetDefault();

            var schema = GetOrCreateSchema();
            var entity = element.GetEntity(schema);
            if (!IsValid(entity)) return SplitLineInitialSettings.GetDefault();

            // The same literal "StringData" is used in CreateSchema and Save, and all three uses
            // must match the field name of the registered schema.
            string data = entity.Get<string>("StringData");
            // The value is read as JSON, so a property missing from an older stored string comes
            // back as the C# default of its type rather than the GetDefault value.
            var settings = SplitLineInitialSettings.GetFromString(data);
            return settings;
        }

        private bool IsValid(Entity entity)
        {
            return entity != default && entity.IsValid() && entity.IsValidObject;
        }

        /// <summary>
        /// Сохраняет настройки
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="settings"></param>
        public void Save(Document doc, SplitLineInitialSettings settings)
        {
            var element = GetOrCreateDataStorage(doc);
            string data = settings.Serilalise();

            var schema = GetOrCreateSchema();
            var entity = new Entity(schema);
            entity.Set("StringData", data);
            // SetEntity replaces the previous entity of this schema on the element. Both this call
            // and DataStorage.Create change the document, so they need an open transaction.
            element.SetEntity(entity);
        }

        //--Расширяемое хранилище--------

        private Schema GetOrCreateSchema()
        {
            var schema = GetSchema();
            if (schema == default)
            {
                schema = CreateSchema();
            }
            return schema;
        }

        private Schema CreateSchema()
        {
            var builder = new SchemaBuilder(_guid);
            builder.SetReadAccessLevel(AccessLevel.Public);
            builder.SetWriteAccessLevel(AccessLevel.Public);
            builder.SetSchemaName("SplitLineInitialSettings");

            builder.AddSimpleField("StringData", typeof(string));

            var schema = builder.Finish();
            return schema;
        }

        private Schema GetSchema()
        {
            var schema = Schema.Lookup(_guid);
            return schema;
        }

        /// <summary>
        /// Возвращает или создаёт элемент хранения данных
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        private Element GetOrCreateDataStorage(Document doc)
        {
            var ds = GetDataStorage(doc);
            if (ds == default)
            {
                ds = CreateDataStorage(doc);
            }
            return ds;
        }

        private Element GetDataStorage(Autodesk.Revit.DB.Document document)
        {
            var element = new FilteredElementCollector(document)
            .OfClass(typeof(DataStorage))
            .WherePasses(new ExtensibleStorageFilter(_guid))
            .FirstElement();

            return element;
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
            StringData
        }
    }
}
