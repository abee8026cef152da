using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using MatchSlope.Common;
using System;
using System.Linq;

namespace MatchSlope.ExtensibleStorage
{
    /// <summary>
    /// Класс для хранения настроек плагина в Extensible Storage Revit
    /// </summary>
    /// <remarks>
    /// Обеспечивает сохранение и загрузку настроек выравнивания в документ Revit
    /// с использованием технологии Extensible Storage. Настройки хранятся как
    /// часть данных проекта и доступны при следующих запусках плагина без
    /// необходимости ввода заново.
    /// </remarks>
    public class SettingsStorage
    {
        /// <summary>
        /// Схема данных для Extensible Storage.
        /// </summary>
        private static Schema _schema;

        /// <summary>
        /// Уникальный идентификатор схемы данных.
        /// </summary>
        private static readonly Guid _schemaId = new Guid("A1CDD0A9-6C68-4B00-9C33-FE34C4FECC99");

        /// <summary>
        /// Получает или создает схему данных для хранения настроек.
        /// </summary>
        /// <returns>Схема данных для Extensible Storage</returns>
        /// <remarks>
        /// Схема содержит следующие поля:
        /// - Type (int): Тип выравнивания (ShapeCopyType)
        /// - Offset (double): Значение смещения в футах
        /// - Accuracy (double): Точность выравнивания в футах
        /// - IsResetShape (bool): Флаг сброса измененной формы
        /// </remarks>
        private static Schema GetSchema()
        {
            // Looked up on every call; Schema.Lookup returns null if no schema with this id is
            // loaded in the session.
            _schema = Schema.Lookup(_schemaId);
            if (_schema == null || !_schema.IsValidObject)
            {
                CreateSchema();
            }

            return _schema;
        }

        /// <summary>
        /// Создает новую схему данных для Extensible Storage.
        /// </summary>
        /// <remarks>
        /// Устанавливает:
        /// - Уровень доступа для чтения и записи (Public)
        /// - Имя схемы "MatchSlopeSourceSettings"
        /// - Поля для хранения настроек выравнивания
        /// - Единицы измерения для числовых полей (футы)
        /// </remarks>
        private static void CreateSchema()
        {
            // The GUID identifies the stored data, so changing it or the field names orphans
            // settings already saved in projects.
            SchemaBuilder schemaBuilder = new SchemaBuilder(_schemaId);

            // Устанавливаем уровень доступа
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
            schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);

            // Устанавливаем имя схемы
            schemaBuilder.SetSchemaName("MatchSlopeSourceSettings");

            // Добавляем поля
            schemaBuilder.AddSimpleField("Type", typeof(int));
            // A Length spec requires a unit whenever the field is read or written; Save and Get
            // both use feet.
            schemaBuilder.AddSimpleField("Offset", typeof(double)).SetSpec(SpecTypeId.Length);
            schemaBuilder.AddSimpleField("Accuracy", typeof(double)).SetSpec(SpecTypeId.Length);
            schemaBuilder.AddSimpleField("IsResetShape", typeof(bool));

            _schema = schemaBuilder.Finish();
        }

        /// <summary>
        /// Сохраняет настройки выравнивания в Extensible Storage документа
        /// </summary>
        /// <param name="doc">Документ Revit для сохранения настроек</param>
        /// <param name="options">Настройки копирования по склону</param>
        /// <remarks>
        /// Настройки сохраняются в специальном DataStorage объекте документа.
        /// По умолчанию сохраняет следующие параметры:
        /// - Тип выравнивания (ShapeCopyType)
        /// - Значение смещения (Offset) в футах
        /// - Точность вычислений (Accuracy) в футах
        /// - Флаг сброса измененной формы (IsResetShape)
        /// </remarks>
        public static void Save(Document doc, SlopeCloneOptions options)
        {
            using (var transaction = new Transaction(doc))
            {
                transaction.Start("MatchSlope Sources");
                // Schema creation and DataStorage creation both need this open transaction.
                _schema = GetSchema();
                var dataStorage = GetDataStorageOrCreateNew(doc);
                var entity = new Entity(_schema);
                entity.Set("Type", (int)options.Type);
                entity.Set("Offset", options.Offset, UnitTypeId.Feet);
                entity.Set("Accuracy", options.Accuracy, UnitTypeId.Feet);
                entity.Set("IsResetShape", options.IsResetShape);
                // SetEntity replaces any earlier entity of this schema, so each project keeps one
                // settings record.
                dataStorage.SetEntity(entity);
                transaction.Commit();
            }
        }

        /// <summary>
        /// Получает существующий DataStorage или создает новый.
        /// </summary>
        /// <param name="doc">Документ Revit</param>
        /// <returns>DataStorage объект для хранения настроек</returns>
        private static DataStorage GetDataStorageOrCreateNew(Document doc)
        {
            // Reuses the first DataStorage that carries this schema, so saving again does not add
            // another element.
            return GetDataStorage(doc) ?? CreateNew(doc);
        }

        /// <summary>
        /// Создает новый DataStorage объект.
        /// </summary>
        /// <param name="doc">Документ Revit</param>
        /// <returns>Новый DataStorage объект</returns>
        private static DataStorage CreateNew(Document doc)
        {
            return DataStorage.Create(doc);
        }

        /// <summary>
        /// Получает существующий DataStorage объект для документа.
        /// </summary>
        /// <param name="doc">Документ Revit</param>
        /// <returns>Найденный DataStorage или null</returns>
        private static DataStorage GetDataStorage(Document doc)
        {
            // ExtensibleStorageFilter keeps only DataStorage elements holding an entity of this
            // schema id.
            return new FilteredElementCollector(doc).OfClass(typeof(DataStorage)).WherePasses(new ExtensibleStorageFilter(_schemaId)).Cast<DataStorage>()
                .FirstOrDefault();            
        }
       
        /// <summary>
        /// Загружает настройки выравнивания из Extensible Storage документа
        /// </summary>
        /// <param name="doc">Документ Revit для загрузки настроек</param>
        /// <returns>Объект настроек выравнивания</returns>
        /// <remarks>
        /// Если настройки не найдены, возвращает настройки по умолчанию.
        /// Выполняет поиск DataStorage объекта с соответствующей схемой данных.
        /// </remarks>
        public static SlopeCloneOptions Get(Document doc)
        {
            var dataStorage = GetDataStorage(doc);
            if (dataStorage == null)
                return SlopeCloneOptions.Default;

            // Lookup without creating: stored data exists, so the schema is expected to be loaded.
            _schema = Schema.Lookup(_schemaId);
            var entity = dataStorage.GetEntity(_schema);

            if (!EntityIsValid(entity))
                return SlopeCloneOptions.Default;

            // The int is cast back to the enum without a range check.
            var type = (ShapeCopyType)entity.Get<int>("Type");
            var offset = entity.Get<double>("Offset", UnitTypeId.Feet);
            var accuracy = entity.Get<double>("Accuracy", UnitTypeId.Feet);
            var isResetshape = entity.Get<bool>("IsResetShape");

            return new SlopeCloneOptions(type, offset, accuracy, isResetshape);
        }

        /// <summary>
        /// Проверяет корректность сущности данных.
        /// </summary>
        /// <param name="entity">Проверяемая сущность</param>
        /// <returns>True если сущность корректна</returns>
        private static bool EntityIsValid(Entity entity)
        {
            // Guards against a missing or invalid entity before any field is read.
            return entity != null && entity.IsValidObject && entity.IsValid() && entity.Schema != null;
        }
    }
}
