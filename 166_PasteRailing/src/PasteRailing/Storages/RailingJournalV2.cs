/*
 * Keeps a per-document journal of pasted railings in Revit extensible storage. Each railing's
 * options, the walls it was built from and its host are stored as one entity in a single array
 * field on a DataStorage element. Every public method follows the same path: it gets or registers
 * the schema, finds or creates the storage element, and reads the entity array. Methods that
 * change the journal then write the whole array back with Set and SetEntity. The wall ids that Add
 * writes are UniqueIds, and every wall filter here compares against them.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using PasteRailing.Common.Comparers;
using PasteRailing.MainLogic;

namespace PasteRailing.Storages
{
    public class RailingJournalV2
    {
        /// <summary>
        /// Declared before SchemaGuid on purpose: static initializers run in textual order, so
        /// swapping the two lines would pass null to the System.Guid constructor and throw.
        /// </summary>
        public static readonly string Guid = StringTable.ik(1298264144);
        private static System.Guid SchemaGuid = new System.Guid(Guid);

        private static Schema GetSchema()
        {
            // Lookup returns null when the schema is not yet registered in the session, so the
            // first call creates it and later calls reuse it.
            var schema = Schema.Lookup(SchemaGuid);
            if (schema == null || !schema.IsValidObject)
                schema = CreateSchema();
            return schema;
        }

        private static Schema CreateSchema()
        {
            // The element sub-schema is built first so that its GUID can be attached to the array
            // field below.
            Schema subSchema = RailingExtendedOptionsStorageV2.CreateSchema();
            SchemaBuilder builder = new SchemaBuilder(SchemaGuid);
            builder.SetReadAccessLevel(AccessLevel.Public);
            builder.SetWriteAccessLevel(AccessLevel.Public);
            builder.SetSchemaName(StringTable.ik(1298264253));
            builder
                .AddArrayField(StringTable.ik(1298264320), typeof(Entity))
                .SetSubSchemaGUID(subSchema.GUID);
            var journalSchema = builder.Finish();
            return journalSchema;
        }

        public RailingJournalV2() { }


        /// <summary>
        /// Appends one entity per railing to the existing array and never replaces or dedupes, so
        /// adding a railing twice leaves two entries; FirstOrDefault lookups elsewhere then see
        /// only the earlier one.
        /// </summary>
        public static void Add(
            List<(
                Railing railing,
                List<long> wallWithoutPreferOpt,
                List<long> wallWithPreferOpt)> railingInfo,
            WallRailingOptions options)
        {
            Schema schema = GetSchema();

            Element elem = GetStorageElement(options.Document, schema);
            Entity entity = elem.GetEntity(schema);
            var entities =
                entity
                    .Get<IList<Entity>>(StringTable.ik(1298264320));

            IEnumerable<Entity> en = railingInfo
                .Select(t =>
                    RailingExtendedOptionsStorageV2.CreateEntity(
                        t.railing,
                        t.wallWithPreferOpt.Select(e => options.Document.GetElement(new ElementId((int)e)).UniqueId).ToList(),
                        options));

            entities = entities.Concat(en).ToList();

            entity.Set(StringTable.ik(1298264320), entities);
            elem.SetEntity(entity);
        }

        /// <summary>
        /// Returns false when elem is not a Railing, has no journal entry, or already matches the
        /// stored type. Otherwise it rebuilds the entry with the new type UniqueId, keeping its
        /// walls and other options.
        /// </summary>
        public static bool ResetRailingType(Element elem)
        {
            if (!(elem is Railing rail))
            {
                return false;
            }

            Schema schema = GetSchema();
            Element element = GetStorageElement(elem.Document, schema);
            Entity entity = element.GetEntity(schema);
            IList<Entity> entities = entity.Get<IList<Entity>>(StringTable.ik(1298264320));


            Entity railingEntity =
                entities.FirstOrDefault(e =>
                    RailingExtendedOptionsStorageV2
                        .GetRailingId(e)
                        .Equals(elem.UniqueId));

            if (railingEntity == null)
            {
                return false;
            }

            string typeId = elem.Document.GetElement(elem.GetTypeId()).UniqueId;


            WallRailingOptions socket =
                RailingExtendedOptionsStorageV2.GetOptions(railingEntity);

            // Comparing UniqueIds makes a repeat call after a successful reset return false,
            // because the stored type now matches.
            bool canChange = !socket.RailingTypeUniqueId.Equals(typeId);

            if (!canChange)
            {
                return false;
            }

            socket.RailingTypeUniqueId = typeId;

            List<string> wallIds = RailingExtendedOptionsStorageV2.GetWallIds(railingEntity).ToList();

            Entity railingEntityTest = RailingExtendedOptionsStorageV2.CreateEntity(
                rail, wallIds, socket);

            // The rebuilt entry is appended, so it moves to the end of the array rather than
            // keeping its old position.
            entities.Remove(railingEntity);
            entities.Add(railingEntityTest);
            entity.Set(StringTable.ik(1298264320), entities);
            element.SetEntity(entity);

            return true;
        }

        /// <summary>
        /// Keeps every entry whose railing id is not listed; ids with no entry are simply ignored.
        /// </summary>
        public static void Delete(Document doc, IList<string> railingIds)
        {
            Schema schema = GetSchema();

            Element element = GetStorageElement(doc, schema);
            Entity entity = element.GetEntity(schema);
            var entities =
                entity
                    .Get<IList<Entity>>(StringTable.ik(1298264320));

            entities = entities
                .Where(e => !railingIds.Contains(RailingExtendedOptionsStorageV2.GetRailingId(e)))
                .ToList();

            entity.Set(StringTable.ik(1298264320), entities);
            element.SetEntity(entity);
        }

        /// <summary>
        /// Matches on any overlap: an entry with walls {A, B} is returned for a query of {B}.
        /// Results are not deduplicated.
        /// </summary>
        public static IList<string> GetRailingsConnectedToWalls(Document doc, IList<string> wallIds)
        {
            Schema storageSchema = GetSchema();

            Element el = GetStorageElement(doc, storageSchema);
            Entity entity = el.GetEntity(storageSchema);
            IList<Entity> ents =
                entity
                    .Get<IList<Entity>>(StringTable.ik(1298264320));

            IList<string> railingIds =
                ents
                    .Where(e =>
                        RailingExtendedOptionsStorageV2.GetWallIds(e).Any(wallIds.Contains))
                    .Select(RailingExtendedOptionsStorageV2.GetRailingId)
                    .ToList();

            return railingIds;
        }

        /// <summary>
        /// Unions the wall lists of the matching entries, so two railings sharing wall A give A
        /// once.
        /// </summary>
        public static IList<string> GetWallsConnectedToRailings(Document doc, IList<string> railingIds)
        {
            Schema storageSchema = GetSchema();
            Element el = GetStorageElement(doc, storageSchema);
            Entity entity = el.GetEntity(storageSchema);
            IList<Entity> ents =
                entity
                    .Get<IList<Entity>>(StringTable.ik(1298264320));

            IList<string> wallIds =
                ents
                    .Where(e => railingIds.Contains(RailingExtendedOptionsStorageV2.GetRailingId(e)))
                    .SelectMany(RailingExtendedOptionsStorageV2.GetWallIds)
                    .Distinct()
                    .ToList();

            return wallIds;
        }

        /// <summary>
        /// Same as GetWallsConnectedToRailings, but it selects entries by their stored host id
        /// rather than their railing id.
        /// </summary>
        public static IList<string> GeWallsConnectedToHost(Document doc, IList<string> hostIds)
        {
            Schema storageSchema = GetSchema();

            Element el = GetStorageElement(doc, storageSchema);
            Entity entity = el.GetEntity(storageSchema);
            IList<Entity> ents =
                entity
                    .Get<IList<Entity>>(StringTable.ik(1298264320));

            IList<string> wallIds =
                ents
                    .Where(e => hostIds.Contains(RailingExtendedOptionsStorageV2.GetHostId(e)))
                    .SelectMany(RailingExtendedOptionsStorageV2.GetWallIds)
                    .Distinct()
                    .ToList();

            return wallIds;
        }

        public static IList<WallRailingOptions> CollectAllOptions(Document doc, IList<string> railingIds)
        {
            Schema storageSchema = GetSchema();
            Element el = GetStorageElement(doc, storageSchema);
            Entity entity = el.GetEntity(storageSchema);
            IList<Entity> ents =
                entity
                    .Get<IList<Entity>>(StringTable.ik(1298264320));

            // Which options count as duplicates is decided by OptionsComparer.
            List<WallRailingOptions> options =
                ents
                    .Where(e => railingIds.Contains(RailingExtendedOptionsStorageV2.GetRailingId(e)))
                    .Select(RailingExtendedOptionsStorageV2.GetOptions)
                    .Distinct(new OptionsComparer())
                    .ToList();

            // Assigned after Distinct, so every returned option refers to the queried document.
            options.ForEach(o => o.Document = doc);

            return options;
        }

        public static IList<string> GetWallIdsByOptions(Document doc, IList<string> wallIds, WallRailingOptions options)
        {
            Schema storageSchema = GetSchema();
            Element el = GetStorageElement(doc, storageSchema);
            Entity entity = el.GetEntity(storageSchema);
            IList<Entity> ents =
                entity
                    .Get<IList<Entity>>(StringTable.ik(1298264320));

            // Keeps the input order and any repeats in wallIds. A wall survives only if some
            // single entry both lists it and has options that Equal the given ones.
            IList<string> filteredWallIds = wallIds
                .Where(w =>
                    ents.Any(e =>
                        RailingExtendedOptionsStorageV2.GetWallIds(e).Contains(w) &&
                        RailingExtendedOptionsStorageV2.GetOptions(e).Equal(options)))
                .ToList();

            return filteredWallIds;
        }

        /// <summary>
        /// True only when the railing's current host is among the walls journaled for it. For
        /// example, with stored walls {W, X}, a railing hosted on W gives true, but one moved to
        /// host Y gives false.
        /// </summary>
        public static bool IsRailingHostValid(Document doc, string railingId)
        {
            IList<string> wallsId = GetWallsConnectedToRailings(doc, new List<string> { railingId });

            // A missing element or a railing with no host falls back to the empty string.
            ElementId railingHostId = (doc.GetElement(railingId) as Railing)?.HostId;
            string hostId = (railingHostId == null ? null : doc.GetElement(railingHostId))
                ?.UniqueId ?? string.Empty;

            bool isRailingHostValid = wallsId.Any(w => w.Equals(hostId));

            return isRailingHostValid;
        }

        private static Element GetStorageElement(Document doc, Schema schema)
        {
            // Read-only queries also pass through here, so on a document without a journal they
            // create a DataStorage element and need an open transaction.
            Element storageElement = FindStorageElement(doc, schema) ?? CreateStorageElement(doc, schema);
            return storageElement;
        }

        private static Element FindStorageElement(Document doc, Schema schema)
        {
            Element storageElement =
                new FilteredElementCollector(doc)
                    .OfClass(typeof(DataStorage))
                    .FirstOrDefault(e => e.GetEntity(schema).IsValid());
            return storageElement;
        }

        private static Element CreateStorageElement(Document doc, Schema schema)
        {
            var storage = DataStorage.Create(doc);
            var entity = new Entity(schema);
            storage.SetEntity(entity);
            Element storageElement = storage;
            return storageElement;
        }

        public static IList<Entity> GetEntitiesWhereWallPresent(Document doc, IList<string> wallsId)
        {
            Schema storageSchema = GetSchema();

            Element el = GetStorageElement(doc, storageSchema);
            Entity entity = el.GetEntity(storageSchema);
            IList<Entity> ents =
                entity
                    .Get<IList<Entity>>(StringTable.ik(1298264320));

            IList<Entity> currEnts =
                ents
                    .Where(e =>
                        RailingExtendedOptionsStorageV2.GetWallIds(e).Any(wallsId.Contains))
                    .ToList();

            return currEnts;
        }

        /// <summary>
        /// Drops entries whose railing UniqueId no longer resolves to a valid element; the
        /// remaining entries keep their order.
        /// </summary>
        public static void DeleteInvalidRailings(Document doc)
        {
            Schema schema = GetSchema();

            var element = GetStorageElement(doc, schema);
            Entity entity = element.GetEntity(schema);

            IList<Entity> entities = GetEntities(entity);

            IList<Entity> validRailingEntities =
                entities
                    .Where(e => doc.GetElement(RailingExtendedOptionsStorageV2.GetRailingId(e))?.IsValidObject ?? false)
                    .ToList();

            entity.Set(StringTable.ik(1298264320), validRailingEntities);
            element.SetEntity(entity);
        }

        private static IList<Entity> GetEntities(Entity journalEntity)
        {
            IList<Entity> entities = journalEntity.Get<IList<Entity>>(StringTable.ik(1298264320));
            return entities;
        }

        public static IList<string> GetInvalidWallIds(Document doc)
        {
            Entity entity = GetJournalEntity(doc);

            IList<Entity> entities = GetEntities(entity);

            // A wall listed in several entries appears once per entry, because no Distinct is
            // applied.
            IList<string> invalidWallIds =
                entities
                    .SelectMany(RailingExtendedOptionsStorageV2.GetWallIds)
                    .Where(w => doc.GetElement(w) == null || !doc.GetElement(w).IsValidObject)
                    .ToList();

            return invalidWallIds;
        }

        private static Entity GetJournalEntity(Document doc)
        {
            Schema schema = GetSchema();

            var element = GetStorageElement(doc, schema);
            Entity entity = element.GetEntity(schema);
            return entity;
        }

        public static void DeleteInvalidWalls(Document doc)
        {
            Schema schema = GetSchema();

            Element element = GetStorageElement(doc, schema);
            Entity enti = element.GetEntity(schema);

            IList<Entity> entities = GetEntities(enti);

            // RemoveInvalidWalls returns null for entries left with no walls, and those nulls are
            // filtered out, so such railings leave the journal entirely.
            IList<Entity> changedEntities = 
                entities
                    .Select(e => RemoveInvalidWalls(doc, e))
                    .Where(e => e != null)
                    .ToList();

            enti.Set(StringTable.ik(1298264320), changedEntities);
            element.SetEntity(enti);
        }

        private static Entity RemoveInvalidWalls(Document doc, Entity railingEntity)
        {
            IList<string> wallIds = RailingExtendedOptionsStorageV2.GetWallIds(railingEntity);

            // doc.GetElement binds to the string overload here; unresolved or invalid walls are
            // skipped, and the surviving ids are re-read from the elements.
            IList<string> validWallIds =
                wallIds
                    .Select(doc.GetElement)
                    .Where(e => e != null && e.IsValidObject)
                    .Select(e => e.UniqueId)
                    .ToList();

            bool hasNoValidWalls = !validWallIds.Any();

            if (hasNoValidWalls)
                return null;

            RailingExtendedOptionsStorageV2.SetWallIds(railingEntity, validWallIds);
            return railingEntity;
        }

        /// <summary>
        /// Replaces the whole array with entities built from info, discarding every entry stored
        /// before.
        /// </summary>
        public static void SetInfo(Document doc, IList<(ElementId railingId, WallRailingOptions options, IList<ElementId> wallIdsWithoutPreferOpt, ElementId hostId)> info)
        {
            Schema schema = GetSchema();

            Element elem = GetStorageElement(doc, schema);
            Entity ent = elem.GetEntity(schema);

            IList<Entity> entities = CreateEntities(doc, info);

            ent.Set(StringTable.ik(1298264320), entities);
            elem.SetEntity(ent);
        }

        private static IList<Entity> CreateEntities(Document doc, IList<(ElementId railingId, WallRailingOptions options, IList<ElementId> wallIdsWithoutPreferOpt, ElementId hostId)> info)
        {
            IList<Entity> entities = 
                info.Select(n => RailingExtendedOptionsStorageV2.CreateEntityFromInfo(doc, n))
                .ToList();

            return entities;
        }
    }
}
