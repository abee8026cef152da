/*
 * Reads and writes wall-railing options in an extensible-storage schema kept on a DataStorage
 * element, and moves them to the V2 storage. Get looks up the schema, finds the first DataStorage
 * that carries it and turns the stored integer type id into a UniqueId; Save does the reverse.
 * SubstituteStorage runs Get, then OptionsStorageV2.Save, then removes every old entity. It
 * changes the document, so it needs an open transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using ObsoleteStoragesManager.Model;
using PasteRailing.MainLogic;

namespace PasteRailing.Storages.Obsolete
{
    [Obsolete("Not used anymore. Was substituted by OptionsStorageV2", false)]
    public class OptionsStorage : IObsoleteStorage
    {
        public OptionsStorage()
        {
        }

        public static readonly string Guid = "ee0e7743-17dd-4047-9f92-2cad7d96b811";

        /// <summary>
        /// This one schema id is shared by lookup, creation, the filters in IsSubstitutionNeeded
        /// and GetSchemaElements, and entity deletion.
        /// </summary>
        private static readonly Guid ServiceId = new Guid(Guid);

        private static Schema GetOrCreateSchema()
        {
            var schema = Schema.Lookup(ServiceId);
            // If the schema is missing from memory or no longer valid, it is rebuilt with the same
            // id and fields, so readers and writers always get a usable schema.
            if (schema == null || !schema.IsValidObject) schema = CreateSchema();
            return schema;
        }

        public static Schema CreateSchema()
        {
            var sb = new SchemaBuilder(ServiceId);
            sb.SetReadAccessLevel(AccessLevel.Public);
            sb.SetWriteAccessLevel(AccessLevel.Public);
            sb.SetSchemaName("WallRailingOptions");
            sb.AddSimpleField("railingTypeUniqueId", typeof(int));
            // The offsets are length-typed, so every Get and Set on them must name a length
            // display unit. This class uses decimal feet throughout.
            sb.AddSimpleField("offsetEnd", typeof(double)).SetUnitType(UnitType.UT_Length);
            sb.AddSimpleField("offsetPath", typeof(double)).SetUnitType(UnitType.UT_Length);
            sb.AddSimpleField("joinRailing", typeof(bool));
            sb.AddSimpleField("deleteExisting", typeof(bool));
            var schema = sb.Finish();
            return schema;
        }

        public static WallRailingOptions Get(Document doc)
        {
            var schema = GetOrCreateSchema();
            var dataStorage = GetFirstDataStorage(doc, schema);
            // If no DataStorage carries the schema, the document's default options are returned
            // and nothing is read.
            if (dataStorage == null) return WallRailingOptions.CreateDefault(doc);
            var entity = dataStorage.GetEntity(schema);
            return Get(doc, entity);
        }

        private static WallRailingOptions Get(Document doc, Entity entity)
        {
            var railingTypeInt = entity.Get<int>("railingTypeUniqueId");
            var offsetEnd = entity.Get<double>("offsetEnd", DisplayUnitType.DUT_DECIMAL_FEET);
            var offsetBegin = entity.Get<double>("offsetPath", DisplayUnitType.DUT_DECIMAL_FEET);
            var joinRailing = entity.Get<bool>("joinRailing");
            var deleteExisting = entity.Get<bool>("deleteExisting");

            var wallRailingOptions = new WallRailingOptions(offsetBegin, offsetEnd, joinRailing, deleteExisting);
            // The type is stored as an integer element id even though the field name says
            // UniqueId. It is resolved here, and an id with no valid element gives an empty
            // UniqueId.
            var railingType = doc.GetElement(new ElementId(railingTypeInt));
            wallRailingOptions.RailingTypeUniqueId = railingType?.IsValidObject == true
                ? railingType.UniqueId
                : string.Empty;
            wallRailingOptions.Document = doc;

            return wallRailingOptions;
        }

        public static void Save(WallRailingOptions options)
        {
            var schema = GetOrCreateSchema();
            var dataStorage = GetOrCreateFirstDataStorage(options.Document, schema);
            var entity = new Entity(schema);
            var railingType = options.Document.GetElement(options.RailingTypeUniqueId);
            // If the UniqueId resolves to nothing valid, the invalid element id's integer value is
            // stored instead. Get cannot resolve that value to an element, so it reads back as an
            // empty UniqueId.
            var railingTypeInt = railingType?.IsValidObject == true ? railingType.Id.IntegerValue : ElementId.InvalidElementId.IntegerValue;
            entity.Set("railingTypeUniqueId", railingTypeInt);
            entity.Set("offsetEnd", options.OffsetEnd, DisplayUnitType.DUT_DECIMAL_FEET);
            entity.Set("offsetPath", options.OffsetPath, DisplayUnitType.DUT_DECIMAL_FEET);
            entity.Set("joinRailing", options.JoinRailing);
            entity.Set("deleteExisting", options.DeleteExisting);

            // SetEntity replaces any earlier entity of this schema on the element, so repeated
            // saves keep only one record.
            dataStorage.SetEntity(entity);
        }

        private static Element GetOrCreateFirstDataStorage(Document doc, Schema schema)
        {
            var result = GetFirstDataStorage(doc, schema) ?? CreateDataStorage(doc, schema);
            return result;
        }

        private static Element GetFirstDataStorage(Document doc, Schema schema)
        {
            var result = new FilteredElementCollector(doc)
                .OfClass(typeof(DataStorage))
                .FirstOrDefault(x => x.GetEntity(schema).Schema == schema);
            return result;
        }

        private static Element CreateDataStorage(Document doc, Schema schema)
        {
            var dataStorage = DataStorage.Create(doc);
            // A new DataStorage gets an empty entity so that later searches by GetFirstDataStorage
            // can find it.
            var entity = new Entity(schema);
            dataStorage.SetEntity(entity);

            return dataStorage;
        }

        public bool IsSubstitutionNeeded(Document doc)
        {
            // Any element holding an entity of this schema counts here, not only DataStorage
            // elements.
            var extensibleStorageFilter = new ExtensibleStorageFilter(ServiceId);
            var isSubstitutionNeeded = new FilteredElementCollector(doc)
                .WherePasses(extensibleStorageFilter)
                .Any();

            return isSubstitutionNeeded;
        }

        public void SubstituteStorage(Document doc)
        {
            // If the old entity sits only on elements that are not DataStorage, Get finds no
            // DataStorage and the defaults are what gets saved to V2.
            var wallRailingOptions = Get(doc);
            OptionsStorageV2.Save(wallRailingOptions);
            // Old entities are removed only after the V2 save. The elements themselves stay;
            // DeleteEntity removes only this schema's data from them.
            DeleteOldEntities(doc);
        }

        private void DeleteOldEntities(Document doc)
        {
            var dataStoragesWithOldEntities = GetSchemaElements(doc);
            var schema = GetOrCreateSchema();

            foreach (var element in dataStoragesWithOldEntities) element.DeleteEntity(schema);
        }

        private IList<Element> GetSchemaElements(Document doc)
        {
            var extensibleStorageFilter = new ExtensibleStorageFilter(ServiceId);

            var schemaElements = new FilteredElementCollector(doc)
                .WherePasses(extensibleStorageFilter)
                .ToList();

            return schemaElements;
        }
    }
}
