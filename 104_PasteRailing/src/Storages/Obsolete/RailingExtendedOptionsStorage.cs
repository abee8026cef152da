/*
 * Maps per-railing options to and from entities of an old extensible-storage schema: the railing,
 * its type, its host, the offsets, the join flag and the ids of its parent walls. CreateEntity
 * builds an entity from a railing but does not attach it to any element. The readers work on
 * entities the caller has already fetched. Element ids are written as long and cast back to int
 * when read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using PasteRailing.MainLogic;

namespace PasteRailing.Storages.Obsolete
{
    [Obsolete("Not used anymore. Was substituted by RailingExtendedOptionsStorageV2", false)]
    public class RailingExtendedOptionsStorage
    {
        public RailingExtendedOptionsStorage()
        {
        }

        public static readonly string Guid = "9bd1927a-62ec-4064-936b-f3f849535987";

        private static readonly Guid ServiceId = new Guid(Guid);

        private static Schema GetOrCreateSchema()
        {
            var schema = Schema.Lookup(ServiceId);
            if (schema == null || !schema.IsValidObject) schema = CreateSchema();
            return schema;
        }

        public static Schema CreateSchema()
        {
            var sb = new SchemaBuilder(ServiceId);
            sb.SetReadAccessLevel(AccessLevel.Public);
            sb.SetWriteAccessLevel(AccessLevel.Public);
            sb.SetSchemaName("RailingExtendedOptions");
            sb.AddSimpleField("railingId", typeof(long));
            // railingTypeUniqueId holds the type's integer element id as a long, not a UniqueId
            // string. GetOptions resolves it back to a UniqueId.
            sb.AddSimpleField("railingTypeUniqueId", typeof(long));
            sb.AddSimpleField("offsetEnd", typeof(double)).SetUnitType(UnitType.UT_Length);
            sb.AddSimpleField("offsetPath", typeof(double)).SetUnitType(UnitType.UT_Length);
            sb.AddSimpleField("joinRailing", typeof(bool));
            // parentWalls is an array field, and GetWallIds reads it back as IList<long>.
            sb.AddArrayField("parentWalls", typeof(long));
            sb.AddSimpleField("hostId", typeof(long));
            var schema = sb.Finish();
            return schema;
        }

        public static Entity CreateEntity(Railing railing, IList<long> parentWalls, WallRailingOptions options)
        {
            var schema = GetOrCreateSchema();
            var entity = new Entity(schema);
            entity.Set("railingId", (long)railing.Id.IntegerValue);
            entity.Set("railingTypeUniqueId", (long)railing.GetTypeId().IntegerValue);
            entity.Set("hostId", (long)railing.HostId.IntegerValue);
            entity.Set("offsetEnd", options.OffsetEnd, DisplayUnitType.DUT_DECIMAL_FEET);
            entity.Set("offsetPath", options.OffsetPath, DisplayUnitType.DUT_DECIMAL_FEET);
            entity.Set("joinRailing", options.JoinRailing);
            // The list is stored as given, so it must already hold the walls' integer ids as long
            // values.
            entity.Set("parentWalls", parentWalls);
            return entity;
        }

        public static WallRailingOptions GetOptions(Document doc, Entity entity)
        {
            var railingTypeInt = (int)entity.Get<long>("railingTypeUniqueId");
            var offsetEnd = entity.Get<double>("offsetEnd", DisplayUnitType.DUT_DECIMAL_FEET);
            var offsetBegin = entity.Get<double>("offsetPath", DisplayUnitType.DUT_DECIMAL_FEET);
            var joinRailing = entity.Get<bool>("joinRailing");
            var railingType = doc.GetElement(new ElementId(railingTypeInt));
            // If the type id no longer resolves to a valid element, the result is an empty
            // UniqueId rather than null.
            var railingTypeUniqueId = railingType?.IsValidObject == true ? railingType.UniqueId : string.Empty;

            // This schema stores no delete flag, so deleteExisting is always false for options
            // read here.
            var wallRailingOptions = new WallRailingOptions(offsetBegin, offsetEnd, joinRailing, false)
            {
                RailingTypeUniqueId = railingTypeUniqueId
            };

            return wallRailingOptions;
        }

        /// <summary>
        /// The options of the first record whose walls hold the wall; null when none does.
        /// </summary>
        public static WallRailingOptions GetOptions(Document doc, IList<Entity> entities, ElementId wallId)
        {
            // Each entity's parentWalls are decoded in turn. For example, walls stored as 101 and
            // 205 match a wallId of 205, and when several entities list the wall, the earliest one
            // wins.
            var entity = entities.FirstOrDefault(e => GetWallIds(e).Contains(wallId));
            return entity == null ? null : GetOptions(doc, entity);
        }

        public static ElementId GetRailingId(Entity entity)
        {
            // The cast narrows the stored long to int. Values written by CreateEntity came from
            // IntegerValue, so they fit.
            var railingId = new ElementId((int)entity.Get<long>("railingId"));
            return railingId;
        }

        public static IList<ElementId> GetWallIds(Entity entity)
        {
            var wallIds = entity.Get<IList<long>>("parentWalls")
                .Select(x => new ElementId((int)x))
                .ToList();
            return wallIds;
        }

        public static ElementId GetHostId(Entity entity)
        {
            var hostId = new ElementId((int)entity.Get<long>("hostId"));
            return hostId;
        }
    }
}
