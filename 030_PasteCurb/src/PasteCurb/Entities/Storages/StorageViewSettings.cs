/*
 * Keeps one set of view initial options per Revit document in extensible storage: an element id,
 * an integer option and a flag, held on a DataStorage element found by the schema guid. Get reads
 * the entity from the first matching DataStorage and returns ViewInitialOptions.Default when there
 * is none or it is not valid. Set writes a new entity to the existing storage, or to a newly
 * created one. Both get the schema first, building it when it is not registered. Field names come
 * from StringResolver.GetFunc at each use, so reads and writes resolve the same keys as schema
 * creation.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using PasteCurb.Common.DTOClasses;
using PasteCurb.Common.Enumerations;
using PasteCurb.Exceptions;
using PasteCurb.Models.RailingTypes;
using DataStorage = Autodesk.Revit.DB.ExtensibleStorage.DataStorage;
using Entity = Autodesk.Revit.DB.ExtensibleStorage.Entity;
using Schema = Autodesk.Revit.DB.ExtensibleStorage.Schema;
using SchemaBuilder = Autodesk.Revit.DB.ExtensibleStorage.SchemaBuilder;

namespace PasteCurb.Entities.Storages
{
    public class StorageViewSettings
    {
        private static readonly Guid _guid = new Guid(StringResolver.GetFunc("StorageRailingTypes"));

        public static Guid Guid => _guid;

        private static Schema GetSchema()
        {
            var schema = Schema.Lookup(_guid);

            // Lookup returns null when no schema with this guid is registered in the session, so
            // it is built again from the same guid and fields.
            if (schema == null || !schema.IsValidObject)
            {
                schema = CreateSchema();
            }
            return schema;
        }

        public static Schema CreateSchema()
        {
            var builder = new SchemaBuilder(_guid);
            builder.SetReadAccessLevel(Autodesk.Revit.DB.ExtensibleStorage.AccessLevel.Public);
            builder.SetWriteAccessLevel(Autodesk.Revit.DB.ExtensibleStorage.AccessLevel.Public);
            builder.SetSchemaName(StringResolver.GetFunc("RailingTypesStorage"));
            builder.AddSimpleField(StringResolver.GetFunc("RailingStorageId"), typeof(ElementId));
            builder.AddSimpleField(StringResolver.GetFunc("Option"), typeof(int));
            builder.AddSimpleField(StringResolver.GetFunc("Is_bounded"), typeof(bool));
            // Finish registers the schema with the guid, name and three fields declared above.
            return builder.Finish();
        }

        public static ViewInitialOptions Get(Document doc)
        {
            var schema = GetSchema();
            var entity = FindStorageFromDocument(doc)?.GetEntity(schema);
            if (!GetAssertEntity(entity))
            {
                return ViewInitialOptions.Default;
            }

            var railingTypeId = entity.Get<ElementId>(StringResolver.GetFunc("RailingStorageId"));
            // The stored integer is cast straight to Option with no range check, so any stored
            // number becomes an Option value.
            var option = (Option)entity.Get<int>(StringResolver.GetFunc("Option"));
            return new ViewInitialOptions(entity.Get<bool>(StringResolver.GetFunc("Is_bounded")), railingTypeId, option, true);
        }

        private static DataStorage FindStorageFromDocument(Document doc)
        {
            // FirstOrDefault picks only one storage even if several elements carry this schema,
            // and gives null when none do.
            return new FilteredElementCollector(doc)
                .OfClass(typeof(DataStorage))
                .WherePasses(new Autodesk.Revit.DB.ExtensibleStorage.ExtensibleStorageFilter(_guid))
                .Cast<DataStorage>()
                .FirstOrDefault();
        }

        private static DataStorage GetNewInstance(Document document)
        {
            return DataStorage.Create(document);
        }

        /// <summary>
        /// Creating a DataStorage and setting an entity change the document, so Revit requires an
        /// open transaction around this call.
        /// </summary>
        public static void Set(Document doc, ViewInitialOptions options)
        {
            var schema = GetSchema();
            var storage = GetOrCreateStorage(doc);
            var entity = new Entity(schema);
            entity.Set(StringResolver.GetFunc("RailingStorageId"), options.RailingTypeId);
            entity.Set(StringResolver.GetFunc("Is_bounded"), options.IsBound);
            entity.Set(StringResolver.GetFunc("Option"), (int)options.Option);
            // SetEntity replaces any entity of this schema already on the storage, so the document
            // keeps one set of options.
            storage.SetEntity(entity);
        }

        private static DataStorage GetOrCreateStorage(Document doc)
        {
            return FindStorageFromDocument(doc) ?? GetNewInstance(doc);
        }

        private static bool GetAssertEntity(Entity entity)
        {
            // A null, invalid or no-longer-valid entity makes Get fall back to the defaults.
            return entity != null && entity.IsValid() && entity.IsValidObject;
        }
    }
}
