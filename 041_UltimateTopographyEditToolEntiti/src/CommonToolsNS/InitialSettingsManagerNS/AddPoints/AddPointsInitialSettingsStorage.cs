/*
 * Stores the add-points tool's elevation settings in the Revit document through extensible storage
 * under its own GUID, apart from the add-line data. Get finds the DataStorage element carrying
 * this schema, reads both elevations in feet and the elevation type, and returns defaults when the
 * element or a valid entity is missing. Save fills a new entity with one value per Field member
 * and sets it on the found or newly created element. The schema is created on first use and then
 * looked up by GUID.
 */
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SettingsManagers.AddPoints;
using UltimateTopographyEditTool.Entities.CommonToolsNS.VisualisationManagerNS;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.AddPoints
{
    internal class AddPointsInitialSettingsStorage
    {
        /// <summary>
        /// Identifies both the schema and, through the filter, the storage element; under a
        /// different GUID, previously saved values would not be seen.
        /// </summary>
        private readonly System.Guid _guid = new System.Guid("9F1D8B36-9A82-4C9A-A9B2-3D7D7B5A1C01");

        public AddPointsInitialSettings Get(Document doc)
        {
            Element dataStorage = GetDataStorage(doc);
            if (dataStorage == null)
                return AddPointsInitialSettings.GetDefault();

            Schema schema = GetOrCreateSchema();
            // An element without data for this schema yields an invalid entity rather than null,
            // and either case leads to defaults.
            Entity entity = dataStorage.GetEntity(schema);
            if (!IsValid(entity))
                return AddPointsInitialSettings.GetDefault();

            var absoluteElevation = entity.Get<double>(nameof(Field.AbsoluteElevation), UnitTypeId.Feet);
            var relativeElevation = entity.Get<double>(nameof(Field.RelativeElevation), UnitTypeId.Feet);
            // The stored int is cast directly to ElevationType; C# accepts values that match no
            // member, and no check is made here.
            var elevationType = (ElevationType)entity.Get<int>(nameof(Field.ElevationType));

            return new AddPointsInitialSettings(
                absoluteElevation,
                relativeElevation,
                elevationType
            );
        }

        private Element GetDataStorage(Document document)
        {
            var collector = new FilteredElementCollector(document);
            return collector.OfClass(typeof(DataStorage))
                .WherePasses(new ExtensibleStorageFilter(_guid))
                .FirstElement();
        }

        private Schema GetOrCreateSchema()
        {
            Schema schema = GetSchema();
            if (schema != null) return schema;
            schema = CreateSchema();

            return schema;
        }

        private Schema CreateSchema()
        {
            var schemaBuilder = new SchemaBuilder(_guid);
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
            schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
            schemaBuilder.SetSchemaName("AddPointsInitialSettings");

            // Both elevations use the Length spec, so every Get and Set on them must pass a unit,
            // and feet is used throughout.
            schemaBuilder.AddSimpleField(nameof(Field.AbsoluteElevation), typeof(double)).SetSpec(SpecTypeId.Length);
            schemaBuilder.AddSimpleField(nameof(Field.RelativeElevation), typeof(double)).SetSpec(SpecTypeId.Length);
            schemaBuilder.AddSimpleField(nameof(Field.ElevationType), typeof(int));

            return schemaBuilder.Finish();
        }

        private Schema GetSchema()
        {
            return Schema.Lookup(_guid);
        }

        private bool IsValid(Entity entity)
        {
            if (entity == null)
                return false;
            if (entity.IsValid())
                return entity.IsValidObject;
            return false;
        }

        /* ========================== SAVE ========================== */

        public void Save(Document doc, AddPointsInitialSettings settings)
        {
            var entity = new Entity(GetOrCreateSchema());
            // Runs once per Field member; a member added to Field needs a matching field in
            // CreateSchema and its own case here, because the default branch returns before
            // anything is saved.
            foreach (Field field in System.Enum.GetValues(typeof(Field)))
                switch (field)
                {
                    case Field.AbsoluteElevation:
                        entity.Set(nameof(Field.RelativeElevation), settings.RelativeElevation, UnitTypeId.Feet);
                        break;
                    case Field.RelativeElevation:
                        entity.Set(nameof(Field.AbsoluteElevation), settings.AbsoluteElevation, UnitTypeId.Feet);
                        break;
                    case Field.ElevationType:
                        entity.Set(nameof(Field.ElevationType), (int)settings.ElevationType);
                        break;
                    default:
                        return;
                }

            // Needs an open transaction, since this may create an element and always changes the
            // document.
            GetOrCreateDataStorage(doc).SetEntity(entity);
        }

        private Element GetOrCreateDataStorage(Document doc)
        {
            Element dataStorage = GetDataStorage(doc);
            if (dataStorage == null)
                dataStorage = CreateDataStorage(doc);

            return dataStorage;
        }

        private Element CreateDataStorage(Document doc)
        {
            return DataStorage.Create(doc);
        }


        enum Field
        {
            AbsoluteElevation,
            RelativeElevation,
            ElevationType
        }
    }
}
