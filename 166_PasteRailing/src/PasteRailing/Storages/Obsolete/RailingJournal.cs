/*
 * Keeps a per-document journal of railings placed along walls in Revit extensible storage. A
 * single DataStorage element carries an entity of the RailingJournal schema, and its "entities"
 * array holds one sub-entity per railing, built and read through RailingExtendedOptionsStorage.
 * Each public method resolves the schema, finds or creates that storage element and reads the
 * array. It then either filters the array or writes a changed copy back with SetEntity. As an
 * IObsoleteStorage it can detect old journal data, move it into RailingJournalV2 and delete the
 * old storage element.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using ObsoleteStoragesManager.Model;
using PasteRailing.Common.Comparers;
using PasteRailing.MainLogic;

namespace PasteRailing.Storages.Obsolete
{
    /// <summary>
    /// Static members do the journal work, and the two instance members serve the obsolete-storage
    /// migration, so the public parameterless constructor only needs to exist.
    /// </summary>
    [System.Obsolete("Not used anymore. Was substituted by RailingJournalV2")]
    public class RailingJournal : IObsoleteStorage
    {
        public RailingJournal()
        {
        }

        /// <summary>
        /// The string from Constants is parsed once into _guid; a malformed value would throw while
        /// the type initializes, before any member can run.
        /// </summary>
        public static readonly string Guid = Constants.RailingJournal;
        private static readonly System.Guid _guid = new System.Guid(Guid);

        /// <summary>
        /// Schema.Lookup finds a schema already registered in the session; the schema is rebuilt
        /// only when none is found or the one found is no longer valid.
        /// </summary>
        private static Schema GetSchema()
        {
            var schema = Schema.Lookup(_guid);
            if (schema == null || !schema.IsValidObject) schema = CreateSchema();

            return schema;
        }

        /// <summary>
        /// The array field's sub-schema is the one returned by
        /// RailingExtendedOptionsStorage.CreateSchema, so every element of "entities" must be an
        /// entity of that schema.
        /// </summary>
        private static Schema CreateSchema()
        {
            var schemaSnoop = RailingExtendedOptionsStorage.CreateSchema();
            var guidPoint = new System.Guid(_guid.ToString()); // registered guid
            var schemaBuilder = new SchemaBuilder(guidPoint);
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
            schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
            schemaBuilder.SetSchemaName("RailingJournal");
            schemaBuilder
                .AddArrayField("entities", typeof(Entity))
                .SetSubSchemaGUID(schemaSnoop.GUID);
            var schema = schemaBuilder.Finish();
            return schema;
        }

        /// <summary>
        /// Appends one sub-entity per tuple, using Item1 as the railing and Item3 as the wall ids;
        /// Item2 is not read. Entries already stored are kept, and the existing array is not
        /// checked for the same railing.
        /// </summary>
        public static void Add(List<(Railing, List<long>, List<long>)> railingInfo, WallRailingOptions options)
        {
            var schema = GetSchema();
            var storage = GetDataStorage(options.Document, schema);
            var entity = storage.GetEntity(schema);
            var elements =
                entity.Get<IList<Entity>>(
                    "entities");

            var newEntities = railingInfo
                .Select(info => RailingExtendedOptionsStorage.CreateEntity(info.Item1, info.Item3, options));

            // Concat followed by ToList yields a new list that holds both the old and the new
            // entries, which is then written back as the whole field.
            elements = elements.Concat(newEntities).ToList();

            entity.Set("entities", elements);
            storage.SetEntity(entity);
        }

        /// <summary>
        /// Returns false if the element is not a Railing, has no journal entry, or already stores
        /// the same type UniqueId. Otherwise it rebuilds the entry with the new type UniqueId and
        /// the same wall ids, and returns true.
        /// </summary>
        public static bool ResetRailingType(Element elem)
        {
            if (!(elem is Railing railing)) return false;

            var schema = GetSchema();
            var storage = GetDataStorage(elem.Document, schema);
            var entity = storage.GetEntity(schema);
            var railingEntities = entity.Get<IList<Entity>>("entities");
            var railingEntity = railingEntities.FirstOrDefault(e => RailingExtendedOptionsStorage.GetRailingId(e).Equals(elem.Id));
            if (railingEntity == null) return false;

            var railingTypeId = elem.GetTypeId();
            var railingType = elem.Document.GetElement(railingTypeId);
            var newUniqueId = railingType?.IsValidObject == true ? railingType.UniqueId : string.Empty; // if our type invalid, meens user put default (invlid) type

            var options = RailingExtendedOptionsStorage.GetOptions(elem.Document, railingEntity);
            if(options.RailingTypeUniqueId.Equals(newUniqueId)) return false; // nothing to change

            // delete current entity
            // create new entity with new railing type uniqueId
            // replace old with new
            options.RailingTypeUniqueId = newUniqueId;
            // The stored wall ids are turned into longs because CreateEntity takes the same
            // List<long> shape that Add passes in.
            var wallIds = RailingExtendedOptionsStorage.GetWallIds(railingEntity).Select(id => (long) id.IntegerValue).ToList();
            var newRailingEntity = RailingExtendedOptionsStorage.CreateEntity(railing, wallIds, options);
            // The rebuilt entry is added at the end, so the railing's position in the array
            // changes after a reset.
            railingEntities.Remove(railingEntity);
            railingEntities.Add(newRailingEntity);
            
            entity.Set("entities", railingEntities);
            storage.SetEntity(entity);
            return true;
        }

        /// <summary>
        /// Keeps only entries whose railing id is not in railingIds. Ids with no entry are ignored,
        /// and the array is written back even when nothing was removed.
        /// </summary>
        public static void Delete(Document doc, IList<ElementId> railingIds)
        {
            var schema = GetSchema();
            var storage = GetDataStorage(doc, schema);
            var entity = storage.GetEntity(schema);
            var railingEntities = entity.Get<IList<Entity>>("entities");
            railingEntities = railingEntities.Where(e => !railingIds.Contains(RailingExtendedOptionsStorage.GetRailingId(e))).ToList();
            entity.Set("entities", railingEntities);
            storage.SetEntity(entity);
        }

        /// <summary>
        /// A railing is returned when any of its stored walls is in wallIds. There is no Distinct,
        /// so each matching entry contributes one id.
        /// </summary>
        public static IList<ElementId> GeRailingsConnectedToWalls(Document doc, IList<ElementId> wallIds)
        {
            var schema = GetSchema();
            var dataStorage = GetDataStorage(doc, schema);
            var entity = dataStorage.GetEntity(schema);
            var railingEntities = entity.Get<IList<Entity>>("entities");

            var railingIds = railingEntities
                .Where(a =>
                    RailingExtendedOptionsStorage.GetWallIds(a)
                        .Any(id => wallIds.Contains(id)))
                .Select(RailingExtendedOptionsStorage.GetRailingId)
                .ToList();

            return railingIds;
        }

        /// <summary>
        /// Distinct makes a wall shared by several listed railings appear only once in the result.
        /// </summary>
        public static IList<ElementId> GetWallsConnectedToRailings(Document doc, IList<ElementId> railingIds)
        {
            var schema = GetSchema();
            var dataStorage = GetDataStorage(doc, schema);
            var entity = dataStorage.GetEntity(schema);
            var railingEntities = entity.Get<IList<Entity>>("entities");

            var wallIds = railingEntities
                .Where(a => railingIds.Contains(RailingExtendedOptionsStorage.GetRailingId(a)))
                .SelectMany(RailingExtendedOptionsStorage.GetWallIds)
                .Distinct()
                .ToList();

            return wallIds;
        }

        /// <summary>
        /// Works like GetWallsConnectedToRailings but matches on the host id stored in each entry
        /// instead of the railing id.
        /// </summary>
        public static IList<ElementId> GeWallsConnectedToHost(Document doc, IList<ElementId> hostIds)
        {
            var schema = GetSchema();
            var dataStorage = GetDataStorage(doc, schema);
            var entity = dataStorage.GetEntity(schema);
            var railingEntities = entity.Get<IList<Entity>>("entities");

            var wallIds = railingEntities
                .Where(a => hostIds.Contains(RailingExtendedOptionsStorage.GetHostId(a)))
                .SelectMany(RailingExtendedOptionsStorage.GetWallIds)
                .Distinct()
                .ToList();

            return wallIds;
        }

        /// <summary>
        /// Option sets that OptionsComparer treats as equal collapse to one. Document is then
        /// assigned on each survivor, so callers get options bound to doc.
        /// </summary>
        public static IList<WallRailingOptions> CollectAllOptions(Document doc, IList<ElementId> railingIds)
        {
            var schema = GetSchema();
            var dataStorage = GetDataStorage(doc, schema);
            var entity = dataStorage.GetEntity(schema);
            var railingEntities = entity.Get<IList<Entity>>("entities");
            var options = railingEntities
                .Where(a => railingIds.Contains(RailingExtendedOptionsStorage.GetRailingId(a)))
                .Select(e => RailingExtendedOptionsStorage.GetOptions(doc, e))
                .Distinct(new OptionsComparer())
                .ToList();

            options.ForEach(o => o.Document = doc);
            return options;
        }

        public static IList<ElementId> GetWallIdsByOptions(Document doc, IList<ElementId> wallIds, WallRailingOptions options)
        {
            var schema = GetSchema();
            var storage = GetDataStorage(doc, schema);

            var element = storage.GetEntity(schema);
            var entities = element.Get<IList<Entity>>("entities");

            // The "== true" test drops walls for which GetOptions returns null, as well as walls
            // whose options differ from the given ones.
            var result = wallIds.Where(w => RailingExtendedOptionsStorage.GetOptions(doc, entities, w)?.Equal(options) == true).ToList();
            return result;
        }

        /// <summary>
        /// Returns true only if the railing's current HostId is among the walls stored for it. For
        /// example, if the stored walls are {10, 12} and the host is 12, the result is true. If the
        /// id is not a Railing, railingHost is null and no wall id equals it, so the result is
        /// false.
        /// </summary>
        public static bool IsRailingHostValid(Document doc, ElementId railingId)
        {
            var wallsConnectedToRailing = GetWallsConnectedToRailings(doc, new List<ElementId>{railingId});
            var railingHost = (doc.GetElement(railingId) as Railing)?.HostId;
            var result = wallsConnectedToRailing.Any(wallId => wallId.Equals(railingHost));
            return result;
        }

        /// <summary>
        /// Falls back to creating a new DataStorage, so even the query methods can add an element
        /// to the document. That creation needs an open Revit transaction.
        /// </summary>
        private static Element GetDataStorage(Document d, Schema schema)
        {
            var ds = GetStorage(d, schema) 
                     ?? GetDefaultStorage(d, schema);
            return ds;
        }

        /// <summary>
        /// Takes the first DataStorage whose entity for this schema is valid; any further storage
        /// elements with the same schema are ignored.
        /// </summary>
        private static Element GetStorage(Document doc, Schema schema)
        {
            var storage = new FilteredElementCollector(doc)
                .OfClass(typeof(DataStorage))
                .FirstOrDefault(e => e.GetEntity(schema).IsValid());

            return storage;
        }

        /// <summary>
        /// The new element starts with an empty entity of the schema, so callers can read and set
        /// its "entities" field straight away.
        /// </summary>
        private static Element GetDefaultStorage(Document doc, Schema schema)
        {
            var data = DataStorage.Create(doc);

            var entity = new Entity(schema);

            data.SetEntity(entity);

            return data;
        }

        /// <summary>
        /// Returns the raw sub-entities rather than ids, for callers that decode them with
        /// RailingExtendedOptionsStorage themselves.
        /// </summary>
        public static IList<Entity> GetEntitiesWhereWallPresent(Document doc, IList<ElementId> wallsId)
        {
            var schema = GetSchema();
            var storage = GetDataStorage(doc, schema);

            var element = storage.GetEntity(schema);
            var entities = element.Get<IList<Entity>>("entities");

            var result = entities.Where(entity => RailingExtendedOptionsStorage.GetWallIds(entity).Any(wallId => wallsId.Contains(wallId)))
                .ToList();
            return result;
        }

        /// <summary>
        /// ExtensibleStorageFilter matches any element carrying an entity of the old schema guid,
        /// and one match is enough to require migration.
        /// </summary>
        public bool IsSubstitutionNeeded(Document doc)
        {
            var filter = new ExtensibleStorageFilter(_guid);
            var collector = new FilteredElementCollector(doc).WherePasses(filter);

            var hasEntityWhichIsObsolete = collector.Any();
            return hasEntityWhichIsObsolete;
        }

        /// <summary>
        /// Uses GetStorage rather than GetDataStorage, so nothing is created when there is no old
        /// data. The entries are handed to RailingJournalV2 before the storage element is deleted,
        /// so the old data is removed only after SetInfo has returned.
        /// </summary>
        public void SubstituteStorage(Document doc)
        {
            var schema = GetSchema();
            var storageElement = GetStorage(doc, schema);
            if(storageElement == null) return;
            var storageElementEntity = storageElement.GetEntity(schema);

            var obsoleteEntities = storageElementEntity.Get<IList<Entity>>("entities");

            // Each entry is decoded into a tuple of railing id, options, wall ids and host id, the
            // shape RailingJournalV2.SetInfo takes.
            var values = obsoleteEntities
                .Select(e => (
                    RailingExtendedOptionsStorage.GetRailingId(e), 
                    RailingExtendedOptionsStorage.GetOptions(doc, e), 
                    RailingExtendedOptionsStorage.GetWallIds(e), 
                    RailingExtendedOptionsStorage.GetHostId(e)))
                .ToList();

            RailingJournalV2.SetInfo(doc, values);

            doc.Delete(storageElement.Id);
        }
    }

}
