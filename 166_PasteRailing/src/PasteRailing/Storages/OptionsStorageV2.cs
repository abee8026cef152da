using PasteRailing.MainLogic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using System.Linq;

namespace PasteRailing.Storages
{
    /// <summary>
    /// Класс, который позволяет сохранить/получить настройки размещения в DataStorage
    /// </summary>
    public class OptionsStorageV2
    {
        /// <summary>
        /// GUID для хранилища настроек размещения
        /// </summary>
        public static readonly string Guid = "a0a49be1-6919-4fd0-9142-630e940c7930";
        /// <summary>
        /// GUID настроек для размещения
        /// </summary>
        private readonly static Guid _guid = new Guid(Guid);
        /// <summary>
        /// Первоначальная схема для сохранения данных
        /// </summary>
        private static Schema GetBaseOptionsSchema()
        {
            // Schema.Lookup returns null when this schema is not yet registered in the session; a
            // found schema may still be unusable, so both cases fall through to building it anew
            // with the same GUID.
            Schema schema = Schema.Lookup(_guid);
            if (schema == null || !schema.IsValidObject)
            {
                schema = CreateSchema();
            }
            return schema;
        }
        /// <summary>
        /// Создать схему для хранения настроек
        /// </summary>
        /// <returns>Схема настроек</returns>
        public static Schema CreateSchema()
        {
            // начинаем строить схему для хранения НАСТРОЕК пользователя
            SchemaBuilder schemaBuilder = new SchemaBuilder(_guid);

            // доступ на чтение
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
            // доступ на запись
            schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
            // имя схемы
            schemaBuilder.SetSchemaName("OptionsStorageForRailingPluginV2");

            // Field names are the keys used by Get and Save; renaming or retyping a field here
            // without changing the GUID makes the stored data unreadable under this schema.
            schemaBuilder.AddSimpleField("RailingTypeUniqueId", typeof(string));
            // Length spec is required for double fields that are read and written with a unit
            // (UnitTypeId.Feet) below.
            schemaBuilder.AddSimpleField("OffsetEnd", typeof(double)).SetSpec(SpecTypeId.Length);
            schemaBuilder.AddSimpleField("OffsetPath", typeof(double)).SetSpec(SpecTypeId.Length);
            schemaBuilder.AddSimpleField("JoinRailing", typeof(bool));
            schemaBuilder.AddSimpleField("DeleteExisting", typeof(bool));
            // заканчиваем построение схемы и возвращаем построенную схему
            Schema sc = schemaBuilder.Finish();
            return sc;
        }
        /// <summary>
        /// Получение глобальных настроек
        /// </summary>
        /// <returns>Глобальные настройки для плагина</returns>
        public static WallRailingOptions Get(Document doc)
        {
            // Missing storage is not an error: the caller gets defaults built for this document
            // instead.
            Schema schema = GetBaseOptionsSchema();
            var element = GetFromStorage(doc, schema);
            if (element == null)
            {
                return WallRailingOptions.CreateDefault(doc);
            }
            else
            {
                var entity = element.GetEntity(schema);
                var railingTypeUniqueId = entity.Get<string>("RailingTypeUniqueId");
                // Length fields are read in feet, the API's internal unit, so the values match
                // what Save wrote and what the model geometry uses.
                var offsetEnd = entity.Get<double>("OffsetEnd", UnitTypeId.Feet);
                var offsetpath = entity.Get<double>("OffsetPath", UnitTypeId.Feet);
                var joinRailing = entity.Get<bool>("JoinRailing");
                var deleteExisting = entity.Get<bool>("DeleteExisting");
                // The constructor takes the path offset before the end offset, the reverse of the
                // schema field order; swapping them here would silently exchange the two values.
                var options = new WallRailingOptions(offsetpath, offsetEnd, joinRailing, deleteExisting);
                options.RailingTypeUniqueId = railingTypeUniqueId;
                // Save writes to options.Document, so options returned without a document could
                // not be saved back.
                options.Document = doc;
                return options;
            }
        }
        /// <summary>
        /// Сохранить глобальные настройки
        /// </summary>
        /// <param name="options">Глобальные настройки для плагина</param>
        public static void Save(WallRailingOptions options)
        {
            Schema schema = GetBaseOptionsSchema();
            // Only the first storage holding this schema is reused, so repeated saves overwrite
            // one entity rather than adding new storage elements.
            var element = GetOrCreateDataStorage(options.Document, schema);
            // A fresh entity replaces the stored one completely; every field has to be set here or
            // it reverts to its default value.
            Entity entity = new Entity(schema);
            entity.Set<string>("RailingTypeUniqueId", options.RailingTypeUniqueId);
            entity.Set<double>("OffsetEnd", options.OffsetEnd, UnitTypeId.Feet);
            entity.Set<double>("OffsetPath", options.OffsetPath, UnitTypeId.Feet);
            entity.Set<bool>("JoinRailing", options.JoinRailing);
            entity.Set<bool>("DeleteExisting", options.DeleteExisting);
            element.SetEntity(entity);
        }
        // PRIVATE
        /// <summary>
        /// Получить хранилище по схеме. Если для схемы 
        /// хранилища не нашлось - создаем новое
        /// </summary>
        /// <param name="doc">Текущий документ</param>
        /// <param name="schema">Схема-лого</param>
        /// <returns>Хранилище со схемой/ Существующее/ Новое</returns>
        private static Element GetOrCreateDataStorage(Document doc, Schema schema)
        {
            var dataStorage = GetFromStorage(doc, schema);
            return (dataStorage == null) ? CreateDataStorage(doc, schema) : dataStorage;
        }
        /// <summary>
        /// Получить существующее хранилище по схеме
        /// </summary>
        /// <param name="doc">Текущий документ</param>
        /// <param name="schema">Схема-лого</param>
        /// <returns>Хранилище по схеме | Null</returns>
        private static Element GetFromStorage(Document doc, Schema schema)
        {
            // Every DataStorage in the document is scanned; the first one carrying a valid entity
            // of this schema wins, and null is returned when none has it.
            return new FilteredElementCollector(doc)
                .OfClass(typeof(DataStorage))
                .FirstOrDefault(e =>
                {
                    var entity = e.GetEntity(schema);
                    // An element without this schema yields an entity that fails IsValid, which is
                    // how unrelated storage elements are skipped.
                    return entity != null && entity.IsValid() && entity.Schema != null;
                });
        }
        /// <summary>
        /// Создать хранилище со схемой
        /// </summary>
        /// <param name="doc">Текущий документ</param>
        /// <param name="schema">Схема-лого</param>
        /// <returns>Хранилище со схемой</returns>
        private static Element CreateDataStorage(Document doc, Schema schema)
        {
            // Creating a DataStorage changes the document, so Save needs an open transaction on
            // the first call.
            var element = DataStorage.Create(doc);
            Entity censusEntity = new Entity(schema);
            // An empty entity marks the new storage with the schema so that GetFromStorage finds
            // it on later calls.
            element.SetEntity(censusEntity);
            return element;
        }
    }
}
