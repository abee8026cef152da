/*
 * Persists LegendSettings in a Revit document as an extensible storage entity on a DataStorage
 * element, and reads them back. Both public methods first go through GetSchema, which looks the
 * schema up by guid, builds it when absent and stores it in the shared static field. SaveSettings
 * writes inside its own transaction and creates the DataStorage on first save. GetRangeSettings
 * only reads, and falls back to LegendSettings.GetDefault when the storage or its entity is
 * missing.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using ColorAnalyseCommonSchemas.Entities.ExtensibleStorages.InitialSchemaStorageNS;
using ColorAnalyseCommonSchemas.Entities.MultilangManagerNS;
using ColorAnalyseCommonSchemas.IoCContainerNS;
using System;
using System.Linq;
using ColorAnalyseCommonSchemas.Misc;

namespace ColorAnalyseCommonSchemas.Entities.ExtensibleStorages
{
    /// <summary>
    /// Содержит настройки легенда для Color Analyse и управляет их сохранением в файл Ревита.
    /// </summary>
    public class RangeLegendSettingsStorage
    {
        private static Schema schema;

        /// <summary>
        /// Parsed from the unsuffixed ProjectGuid value, the same GUID that ForStorageUpdate2024
        /// pairs with its _2024 counterpart.
        /// </summary>
        private static Guid guid = new Guid(ProjectGuid.RangeLegendSettingsStorageGuid);

        /// <summary>
        /// Возвращает схему сущности Color Analyse, ищет существующую или создает новую.
        /// </summary>
        /// <returns><see cref="Schema"/>Схема новой сущности.</returns>
        private static Schema GetSchema
        {
            get
            {
                // The lookup runs on every access, so the static field is refreshed each time and
                // a schema that has become invalid is rebuilt.
                schema = Schema.Lookup(guid);

                if (schema is null || !schema.IsValidObject)
                {
                    CreateSchema();
                }

                return schema;
            }
        }
        /// <summary>
        /// Создает новую схему.
        /// </summary>
        private static void CreateSchema()
        {
            SchemaBuilder schemaBuilder = new SchemaBuilder(guid);
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
            schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
            schemaBuilder.SetSchemaName("RangeLegendSettingsStorage");

            // Double fields carry UT_Length so the unit-taking Set and Get overloads can be used.
            // The field names must match the strings used in SaveSettings and GetRangeSettings.
            schemaBuilder.AddSimpleField("Width", typeof(double)).SetUnitType(UnitType.UT_Length);
            schemaBuilder.AddSimpleField("Height", typeof(double)).SetUnitType(UnitType.UT_Length);
            schemaBuilder.AddSimpleField("Gap", typeof(double)).SetUnitType(UnitType.UT_Length);
            schemaBuilder.AddSimpleField("DistToTag", typeof(double)).SetUnitType(UnitType.UT_Length);

            schemaBuilder.AddSimpleField("MaterialTag", typeof(ElementId));
            schemaBuilder.AddSimpleField("Style", typeof(int));

            schema = schemaBuilder.Finish();
        }

        /// <summary>
        /// Сохраняет данные о параметрах легенд в хранилище файла Ревита.
        /// </summary>
        public static void SaveSettings(Document doc, LegendSettings legend)
        {
            Transaction transaction = new Transaction(doc);
            try
            {
                // The transaction must be started before GetProjectInfoElementForExtStorage runs
                // below, because that method may create a new DataStorage element.
                transaction.Start(IoCContainer.ResolveMain<IMultilangProvider>().GetText(MultiLangKey.TransactSaveRangeLegendSettings));
                schema = GetSchema;

                Entity entity = new Entity(schema);
                // Lengths are written in DUT_DECIMAL_FEET and read back in the same unit, so a
                // Width saved as 20.0 comes back from GetRangeSettings as 20.0.
                entity.Set("Width", legend.Width, DisplayUnitType.DUT_DECIMAL_FEET);
                entity.Set("Height", legend.Height, DisplayUnitType.DUT_DECIMAL_FEET);
                entity.Set("Gap", legend.Gap, DisplayUnitType.DUT_DECIMAL_FEET);
                entity.Set("DistToTag", legend.DistToTag, DisplayUnitType.DUT_DECIMAL_FEET);

                // The UniqueId is turned into an ElementId for storage; a value that finds no
                // valid element is stored as InvalidElementId.
                Element el = doc.GetElement(legend.MatTagUniqueId);
                ElementId materialTag = IsElemValid(el) ? el.Id : ElementId.InvalidElementId;
                entity.Set("MaterialTag", materialTag);

                entity.Set("Style", (int)legend.Style);

                // SetEntity replaces any earlier entity of this schema on that DataStorage, so
                // each save overwrites the previous settings.
                GetProjectInfoElementForExtStorage(doc).SetEntity(entity);
                transaction.Commit();
            }
            finally
            {
                // Dispose runs even when a step throws before Commit, which leaves the transaction
                // uncommitted.
                transaction.Dispose();
            }
        }

        private static DataStorage GetProjectInfoElementForExtStorage(Document doc)
        {
            // Only the first DataStorage carrying an entity of this schema is used; a new one is
            // created only when none exists.
            DataStorage dataStorage = new FilteredElementCollector(doc).
                OfClass(typeof(DataStorage)).
                WherePasses(new ExtensibleStorageFilter(guid)).
                Cast<DataStorage>().
                FirstOrDefault();

            if (dataStorage != null)
                return dataStorage;

            return DataStorage.Create(doc);
        }

        /// <summary>
        /// Возвращает параметры легенд из хранилища файла Ревита.
        /// </summary>
        /// <param name="doc">Документ схема и сущность которой находится.</param>
        public static LegendSettings GetRangeSettings(Document doc)
        {
            // Если хранилище или сущность не найдены, возвращаются настройки по умолчанию.
            schema = GetSchema;
            DataStorage dataStorage = new FilteredElementCollector(doc).
                OfClass(typeof(DataStorage)).
                WherePasses(new ExtensibleStorageFilter(guid)).
                Cast<DataStorage>().
                FirstOrDefault();
            if (dataStorage is null)
                return LegendSettings.GetDefault(doc, string.Empty);

            Entity entity = dataStorage.GetEntity(schema);
            if (!IsEntityValid(entity))
                return LegendSettings.GetDefault(doc, string.Empty);

            double width = entity.Get<double>("Width", DisplayUnitType.DUT_DECIMAL_FEET);
            double height = entity.Get<double>("Height", DisplayUnitType.DUT_DECIMAL_FEET);
            double gap = entity.Get<double>("Gap", DisplayUnitType.DUT_DECIMAL_FEET);
            double distToTag = entity.Get<double>("DistToTag", DisplayUnitType.DUT_DECIMAL_FEET);
            ElementId materialTag = entity.Get<ElementId>("MaterialTag");
            int style = entity.Get<int>("Style");

            Element el = doc.GetElement(materialTag);
            string materialTagUniqueId = IsElemValid(el) ? el.UniqueId : string.Empty;

            return new LegendSettings((Style)style,
                width,
                height,
                gap,
                materialTagUniqueId,
                distToTag);
        }
        private static bool IsElemValid(Element elem)
        {
            return elem is object && elem.IsValidObject;
        }
        private static bool IsEntityValid(Entity entity)
        {
            // An element without an entity of this schema yields an Entity whose IsValid() is
            // false, and that is what sends GetRangeSettings to the defaults.
            return entity != null && entity.IsValidObject && entity.IsValid() && (entity.Schema is object);
        }
    }
}
