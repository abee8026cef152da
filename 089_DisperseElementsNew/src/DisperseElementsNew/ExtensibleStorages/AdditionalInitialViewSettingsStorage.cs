using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using System.Linq;

namespace DisperseElementsNew.ExtensibleStorages
{
    public class AdditionalInitialViewSettingsStorage
    {
        private static Schema _schema;

        private static Guid _viewSettingsGuid = new Guid("B9E25DAD-4DF7-4865-8AFB-A2CA42B115C7");
        private static Guid _additionalInitialViewSettingsGuid = new Guid("988C90E1-6986-4285-93E2-9E1A971AE5B0");

        /// <summary>
        /// Reuses the schema already registered in the session if it is there. Otherwise it is
        /// built, because Schema.Lookup returns null the first time.
        /// </summary>
        private static Schema GetSchema()
        {
            _schema = Schema.Lookup(_additionalInitialViewSettingsGuid);
            if (_schema == null || !_schema.IsValidObject)
                TryGetSchema();

            return _schema;
        }

        private static void TryGetSchema()
        {
            // The field names and types must stay the same. Documents that already hold this
            // schema rely on them, and GetData reads them by name.
            var builder = new SchemaBuilder(_additionalInitialViewSettingsGuid);

            builder.SetReadAccessLevel(AccessLevel.Public);
            builder.SetWriteAccessLevel(AccessLevel.Public);
            builder.SetSchemaName("AdditionalInitialViewStorage");
            builder.AddSimpleField("_showHost", typeof(bool));

            builder.AddSimpleField("_showHostPosts", typeof(bool));

            _schema = builder.Finish();
        }

        /// <summary>
        /// Сохраняет настройки в документ (в хранилище AdditionalInitialViewSettings)
        /// </summary>
        /// <param name="doc">Документ, в который нужно сохранить данные</param>
        /// <param name="IsToggleButtonDown">Состояние чек-бокса ShowHost</param>
        /// <param name="isGroup">Состояние чек-бокса CreateGroupCheckBox</param>
        public static void SetToDocument(Document doc, bool IsToggleButtonDown, bool isGroup)
        {
            // Needs an open transaction, because it may create a DataStorage and it writes an
            // entity.
            var schema = GetSchema();
            var storage = GetOrCreateStorage(doc, schema);

            SetData(storage, IsToggleButtonDown, isGroup);
        }

        /// <summary>
        /// Принимает хранилище, если оно есть, или создает новое 
        /// </summary>
        /// <param name="doc">Документ, в котором создать хранилище</param>
        /// <param name="schema">Схема</param>
        /// <returns>Хранилище</returns>
        private static DataStorage GetOrCreateStorage(Document doc, Schema schema)
        {
            // A document keeps only one settings storage. An existing one is reused before a new
            // one is created.
            var storage = TryGetStorageFromDocument(doc, schema) ?? TryCreateStorage(doc);
            return storage;
        }

        /// <summary>
        /// Пытается получить DataStorage из документа по Guid схемы
        /// </summary>
        /// <param name="doc">Проверяемый документ</param>
        /// <param name="schema">Схема</param>
        /// <returns>Первый найденный DataStorage - иначе null</returns>
        private static DataStorage TryGetStorageFromDocument(Document doc, Schema schema)
        {
            // Only storages that already carry an entity of this schema are matched. A newly
            // created empty storage is not found until SetData writes to it.
            var storage = new FilteredElementCollector(doc).
                                    OfClass(typeof(DataStorage)).
                                    WherePasses(new ExtensibleStorageFilter(_additionalInitialViewSettingsGuid)).
                                    Cast<DataStorage>().
                                    FirstOrDefault();
            return storage;
        }

        /// <summary>
        /// Создает новый DataStorage в документе
        /// </summary>
        /// <param name="doc">Документ</param>
        /// <returns></returns>
        private static DataStorage TryCreateStorage(Document doc)
        {
            var storage = DataStorage.Create(doc);
            return storage;
        }

        /// <summary>
        /// Записывает данные в Element
        /// </summary>
        /// <param name="elem">Элемент в который записываются данные</param>
        public static void SetData(Element elem, bool isToggleButtonDown, bool isGroup)
        {
            _schema = GetSchema();
            var entity = new Entity(_schema);

            // The field name and the argument are crossed over: _showHost holds isGroup and
            // _showHostPosts holds the toggle state. GetData reads them back in the same crossed
            // order.
            entity.Set("_showHost", isGroup);

            entity.Set("_showHostPosts", isToggleButtonDown);

            elem.SetEntity(entity);
        }

        /// <summary>
        /// Получает момент сохранения настроек ToggleButton'а и CheckBox'а из свойств документа
        /// </summary>
        /// <param name="doc">Документ из которого данные нужно считать</param>
        /// <returns>(Состояние ToggleButton'а, состояние CheckBox)</returns>
        public static (bool IsToggleButtonDown, bool isCheckBoxTrue) GetFromDocument(Document doc)
        {
            var schema = GetSchema();

            var storage = TryGetStorageFromDocument(doc, schema);
            // With no stored settings, both options default to true.
            if (storage == null) return (true, true);

            var defaultTuple = GetData(storage);

            return defaultTuple;
        }

        /// <summary>
        /// Пытается считать данные из Element под схему хранилища
        /// </summary>
        /// <param name="elem">Элемент</param>
        /// <returns>(Состояние ToggleButton'а, состояние CheckBox) - если данные считались, (false, false) - иначе</returns>
        public static (bool IsToggleButtonDown, bool isCheckBoxTrue) GetData(Element elem)
        {
            var schema = GetSchema();

            var entity = elem.GetEntity(schema);

            // An element without this schema's entity gives (false, false). This differs from the
            // (true, true) default used when no storage exists.
            if (entity == null || !entity.IsValid())
                return (false, false);

            var IsToggleButtonDown = entity.Get<bool>("_showHostPosts");
            var isCheckBoxTrue = entity.Get<bool>("_showHost");
            return (IsToggleButtonDown, isCheckBoxTrue);
        }
    }
}
