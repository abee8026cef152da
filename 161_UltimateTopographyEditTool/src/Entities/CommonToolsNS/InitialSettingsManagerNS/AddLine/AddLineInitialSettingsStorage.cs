/*
 * Reads and writes add-line settings in a Revit document through extensible storage, where one
 * DataStorage element found by the schema GUID carries an entity with five fields. Get returns
 * defaults when no such element exists or when IsValid rejects its entity, and otherwise reads the
 * fields back into an AddLineInitialSettings. Save builds a fresh entity, finds or creates the
 * DataStorage element and replaces its entity for this schema. Creating an element and setting an
 * entity both change the document, so Save must run inside an open transaction.
 */
using System;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.AddLine;
using Autodesk.Revit.DB.ExtensibleStorage;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.AddLine
{
    internal class AddLineInitialSettingsStorage
    {
        /// <summary>
        /// This GUID names both the schema and, through ExtensibleStorageFilter, the element that
        /// holds it, so changing it leaves settings already saved in documents unreachable.
        /// </summary>
        private Guid _guid = new Guid("CBD7C55C-737F-4DF0-B721-4112EC60399F");

        /// <summary>
        /// Stored field names come from nameof on these members, so renaming a member would no
        /// longer match the field names of a schema that is already registered.
        /// </summary>
        private enum Field
        {
            Mode,
            TesCurveOption,
            SegmentsCountValue,
            DistanceBetweenPoints,
            UseLinesFromLinks
        }
        public AddLineInitialSettings Get(Document doc)
        {
            var dataStorage = GetDataStorage(doc);
            if (dataStorage is null)
            {
                return AddLineInitialSettings.GetDefault();
            }
            var schema = GetOrCreateSchema();

            var entity = dataStorage.GetEntity(schema);
            if (!IsValid(entity))
            {
                return AddLineInitialSettings.GetDefault();
            }

            var modeValue = entity.Get<int>(nameof(Field.Mode));
            // Integer-to-enum casts accept any stored int, so a value outside the enum's range
            // passes through unchanged.
            var tesCurveOptionValue = (AddLinesTesCurveOption)entity.Get<int>(nameof(Field.TesCurveOption));
            // The field has a Length spec, so Revit requires a unit here; feet matches the unit
            // Save writes with.
            var distanceBetweenPointsValue = entity.Get<double>(nameof(Field.DistanceBetweenPoints), UnitTypeId.Feet);
            var segmentsCountValue = entity.Get<int>(nameof(Field.SegmentsCountValue));

            return new AddLineInitialSettings((AddLinesMainMode)modeValue, tesCurveOptionValue, segmentsCountValue, distanceBetweenPointsValue);
        }

        private Element GetDataStorage(Document document)
        {
            // FirstElement gives the first matching element, or null when the document has none,
            // which Get and GetOrCreateDataStorage both test for.
            return new FilteredElementCollector(document)
                .OfClass(typeof(DataStorage))
                .WherePasses(new ExtensibleStorageFilter(_guid))
                .FirstElement();
        }

        private Schema GetOrCreateSchema()
        {
            var schema = GetSchema();
            if (schema is null)
            {
                schema = CreateSchema();
            }

            return schema;
        }

        private Schema CreateSchema()
        {
            var sb = new SchemaBuilder(_guid);

            sb.SetReadAccessLevel(AccessLevel.Public);
            sb.SetWriteAccessLevel(AccessLevel.Public);
            sb.SetSchemaName("AddLineInitialSettings");

            sb.AddSimpleField(nameof(Field.Mode), typeof(int));
            sb.AddSimpleField(nameof(Field.TesCurveOption), typeof(int));
            sb.AddSimpleField(nameof(Field.SegmentsCountValue), typeof(int));
            sb.AddSimpleField(nameof(Field.DistanceBetweenPoints), typeof(double)).SetSpec(SpecTypeId.Length);
            sb.AddSimpleField(nameof(Field.UseLinesFromLinks), typeof(bool));

            var schema = sb.Finish();

            return schema;
        }

        private Schema GetSchema()
        {
            // Lookup returns null until the schema has been built in the current session, which
            // sends GetOrCreateSchema to CreateSchema.
            var schema = Schema.Lookup(_guid);
            return schema;
        }

        /// <summary>
        /// Returns IsValidObject only for a non-null entity whose IsValid() is true; for every
        /// other entity, including null, the result is true.
        /// </summary>
        private bool IsValid(Entity entity)
        {
            if (!(entity is null)
                && entity.IsValid() is true)
            {
                return entity.IsValidObject;
            }

            return true;
        }

        public void Save(Document doc, AddLineInitialSettings settings)
        {
            // A new entity replaces any existing one for this schema as a whole, so every field is
            // written on each save.
            var entity = new Entity(GetOrCreateSchema());
            var dataStorage = GetOrCreateDataStorage(doc);

            entity.Set<int>(nameof(Field.Mode), (int)settings.Mode);
            entity.Set<int>(nameof(Field.TesCurveOption), (int)settings.TesCurveOptions);
            entity.Set<double>(nameof(Field.DistanceBetweenPoints), settings.DistanceBetweenPoints, UnitTypeId.Feet);
            entity.Set<int>(nameof(Field.SegmentsCountValue), settings.SegmentsCountValue);
            entity.Set<bool>(nameof(Field.UseLinesFromLinks), settings.UseLinesFromLinks);

            dataStorage.SetEntity(entity);
        }

        private Element GetOrCreateDataStorage(Document doc)
        {
            var dataStorage = GetDataStorage(doc);
            if (dataStorage is null)
            {
                dataStorage = CreateDataStorage(doc);
            }

            return dataStorage;
        }

        private Element CreateDataStorage(Document doc)
        {
            return DataStorage.Create(doc);
        }
    }
}
