/*
 * Persists the add-line tool's settings in the Revit document through extensible storage: a
 * DataStorage element carries an entity of a schema identified by a fixed GUID. Get finds that
 * element and returns defaults when it or a valid entity is missing; otherwise it rebuilds the
 * settings from the entity's fields. Save fills a new entity with one value per Field member and
 * sets it on the existing element or on a newly created one. The schema is looked up by GUID and
 * built on first use, so reads and writes share one field layout.
 */
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SettingsManagers.AddLine;
using UltimateTopographyEditTool.Entities.CommonToolsNS.VisualisationManagerNS;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.AddLine
{
    internal class AddLineInitialSettingsStorage
    {
        /// <summary>
        /// The GUID ties the schema and the storage element together; with a different value,
        /// settings saved earlier are not found and Get returns defaults.
        /// </summary>
        private readonly System.Guid _guid = new System.Guid("014C9F61-2695-4AD6-A041-BBD431B68D8C");

        /* ========================== GET ========================== */

        public AddLineInitialSettings Get(Document doc)
        {
            Element dataStorage = GetDataStorage(doc);
            if (dataStorage == null)
                return AddLineInitialSettings.GetDefault();

            Schema schema = GetOrCreateSchema();
            // Revit returns an invalid entity, not null, when the element has no data for this
            // schema, and IsValid turns that case into defaults.
            Entity entity = dataStorage.GetEntity(schema);
            if (!IsValid(entity))
                return AddLineInitialSettings.GetDefault();

            var mode = (AddLinesMainMode)entity.Get<int>(nameof(Field.Mode));
            var tes = (AddLinesTesCurveOption)entity.Get<int>(nameof(Field.TesCurveOption));
            // The distance field has the Length spec, so Revit requires a unit here; the value
            // comes back in feet, the unit Save writes it in.
            var dist = entity.Get<double>(nameof(Field.DistanceBetweenPoints), UnitTypeId.Feet);
            var seg = entity.Get<int>(nameof(Field.SegmentsCountValue));

            return new AddLineInitialSettings(
                mode,
                tes,
                seg,
                dist);
        }

        /* ========================== STORAGE ========================== */

        private Element GetDataStorage(Document document)
        {
            var collector = new FilteredElementCollector(document);
            // Only DataStorage elements that carry an entity of this schema pass the filter;
            // FirstElement gives null when there are none, and if there are several, one of them
            // is used.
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
            schemaBuilder.SetSchemaName("AddLineInitialSettings");

            schemaBuilder.AddSimpleField(nameof(Field.Mode), typeof(int));
            schemaBuilder.AddSimpleField(nameof(Field.TesCurveOption), typeof(int));
            schemaBuilder.AddSimpleField(nameof(Field.SegmentsCountValue), typeof(int));
            schemaBuilder.AddSimpleField(nameof(Field.DistanceBetweenPoints), typeof(double)).SetSpec(SpecTypeId.Length);
            schemaBuilder.AddSimpleField(nameof(Field.UseLinesFromLinks), typeof(bool));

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

        public void Save(Document doc, AddLineInitialSettings settings)
        {
            var entity = new Entity(GetOrCreateSchema());
            // Visits every Field member so each schema field gets a value; the names given to Set
            // come from nameof and must match those registered in CreateSchema.
            foreach (Field field in System.Enum.GetValues(typeof(Field)))
                switch (field)
                {
                    case Field.Mode:
                        entity.Set(nameof(Field.Mode), (int)settings.Mode);
                        break;
                    case Field.TesCurveOption:
                        entity.Set(nameof(Field.TesCurveOption), (int)settings.TesCurveOptions);
                        break;
                    case Field.SegmentsCountValue:
                        entity.Set(nameof(Field.SegmentsCountValue), settings.SegmentsCountValue);
                        break;
                    case Field.DistanceBetweenPoints:
                        entity.Set(nameof(Field.DistanceBetweenPoints), settings.DistanceBetweenPoints,
                            UnitTypeId.Feet);
                        break;
                    case Field.UseLinesFromLinks:
                        entity.Set(nameof(Field.UseLinesFromLinks), settings.UseLinesFromLinks);
                        break;
                    default:
                        return;
                }

            // Creating a DataStorage element and setting an entity both change the document, so
            // the caller must have an open transaction; SetEntity replaces any earlier entity of
            // this schema on that element.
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

        /// <summary>
        /// Member names become the schema's field names through nameof, both in CreateSchema and in
        /// Save.
        /// </summary>
        enum Field
        {
            Mode,
            TesCurveOption,
            SegmentsCountValue,
            DistanceBetweenPoints,
            UseLinesFromLinks
        }
    }
}
