/*
 * Builds and reads extensible-storage entities that record, for one railing, its unique id, its
 * type, the offsets and join flag it was placed with, its parent wall ids and its host id. Both
 * entity builders get the schema through a fixed GUID and build it on first use, and the getters
 * read back the same field names. Ids are stored as UniqueId strings, so they remain readable text
 * that callers resolve through the document. The builders return entities that are not attached to
 * any element, and the setter only changes an entity in memory, so a caller must set the entity on
 * an element for anything to be stored.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using PasteRailing.MainLogic;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PasteRailing.Storages
{
    /// <summary>
    /// Хранилище расширенных настроек, которые позволят отменить шаг
    /// </summary>
    public class RailingExtendedOptionsStorageV2
    {
        /// <summary>
        /// The schema GUID is public, which allows matching elements that carry this schema by the
        /// same identifier.
        /// </summary>
        public static readonly string Guid = "2515e255-12d4-40ea-bfb3-d58144bbd49c";

        private readonly static Guid _guid = new Guid(Guid);
        /// <summary>
        /// Первоначальная схема для сохранения данных отмены
        /// </summary>
        private static Schema GetExtendedOptionsSchema()
        {
            // Schema.Lookup returns null when no schema with this GUID is loaded, which is the
            // case on first use in a session; the schema is then built once.
            Schema schema = Schema.Lookup(_guid);
            if (schema == null || !schema.IsValidObject)
            {
                schema = CreateSchema();
            }
            return schema;
        }
        /// <summary>
        /// Создать схему для хранения расширенных настроек
        /// </summary>
        /// <returns>Схема расширенных настроек</returns>
        public static Schema CreateSchema()
        {
            // начинаем строить схему для хранения НАСТРОЕК пользователя
            SchemaBuilder schemaBuilder = new SchemaBuilder(_guid);

            // доступ на чтение
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
            // доступ на запись
            schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
            // имя схемы
            schemaBuilder.SetSchemaName("RailingExtendedOptionsStorageForRailingPluginV2");

            schemaBuilder.AddSimpleField("RailingUniqueId", typeof(string));
            schemaBuilder.AddSimpleField("RailingTypeUniqueId", typeof(string));
            // The Length spec means both doubles must be read and written with a unit; every Get
            // and Set here passes feet, so values round-trip unchanged.
            schemaBuilder.AddSimpleField("OffsetEnd", typeof(double)).SetSpec(SpecTypeId.Length);
            schemaBuilder.AddSimpleField("OffsetPath", typeof(double)).SetSpec(SpecTypeId.Length);
            schemaBuilder.AddSimpleField("JoinRailing", typeof(bool));
            // An array field of strings, read and written as IList<string>, holding the UniqueIds
            // of the parent walls.
            schemaBuilder.AddArrayField("HostsIds", typeof(string));
            schemaBuilder.AddSimpleField("HostId", typeof(string));
            // заканчиваем построение схемы и возвращаем построенную схему
            Schema sc = schemaBuilder.Finish();
            return sc;
        }

        /// <summary>
        /// Returns an unattached entity; it expects a railing with a valid type and host, since
        /// both are looked up and their UniqueId read without a null check.
        /// </summary>
        public static Entity CreateEntity(Railing railing, IList<string> parentWalls, WallRailingOptions options)
        {
            var schema = GetExtendedOptionsSchema();
            Entity entity = new Entity(schema);

            entity.Set<string>("RailingUniqueId", railing.UniqueId);
            entity.Set<string>("RailingTypeUniqueId", railing.Document.GetElement(railing.GetTypeId()).UniqueId);
            entity.Set<double>("OffsetEnd", options.OffsetEnd, UnitTypeId.Feet);
            entity.Set<double>("OffsetPath", options.OffsetPath, UnitTypeId.Feet);
            entity.Set<bool>("JoinRailing", options.JoinRailing);
            // The parent wall ids are stored as given, without checking that they still exist,
            // unlike CreateEntityFromInfo.
            entity.Set<IList<string>>("HostsIds", parentWalls);
            entity.Set<string>("HostId", railing.Document.GetElement(railing.HostId).UniqueId);
            return entity;
        }

        public static WallRailingOptions GetOptions(Entity entity)
        {
            var railingTypeUniqueId = entity.Get<string>("RailingTypeUniqueId");
            var offsetEnd = entity.Get<double>("OffsetEnd", UnitTypeId.Feet);
            var offsetpath = entity.Get<double>("OffsetPath", UnitTypeId.Feet);
            var joinRailing = entity.Get<bool>("JoinRailing");
            // The schema has no DeleteExisting field, so restored options always get false for it,
            // and their Document is left unset.
            var options = new WallRailingOptions(offsetpath, offsetEnd, joinRailing, false);
            options.RailingTypeUniqueId = railingTypeUniqueId;
            return options;
        }

        public static string GetRailingId(Entity entity)
        {
            var elementId = entity.Get<string>("RailingUniqueId");
            return elementId;
        }

        public static IList<string> GetWallIds(Entity entity)
        {
            var wallIds = entity.Get<IList<string>>("HostsIds");
            return wallIds;
        }

        public static string GetHostId(Entity entity)
        {
            var hostId = entity.Get<string>("HostId");
            return hostId;
        }

        /// <summary>
        /// Only replaces the list in the given entity; the element keeps its old value until the
        /// entity is set on it again.
        /// </summary>
        public static void SetWallIds(Entity entity, IList<string> validWallIds)
        {
            entity.Set<IList<string>>("HostsIds", validWallIds);
        }

        /// <summary>
        /// Unlike CreateEntity, this tolerates deleted elements: a railing or host that no longer
        /// resolves to a valid element is stored as an empty string, so it never throws on a stale
        /// id.
        /// </summary>
        public static Entity CreateEntityFromInfo(Document doc, (ElementId RailingId, WallRailingOptions Options, IList<ElementId> ParentWallIds, ElementId HostId) info)
        {
            var schema = GetExtendedOptionsSchema();
            var entity = new Entity(schema);
            var element = doc.GetElement(info.RailingId);
            var elementIsValid = element?.IsValidObject ?? false;
            // The type id is read only when the railing is valid, since a deleted railing has no
            // type to look up.
            var railingUniqueId = elementIsValid ? element.UniqueId : string.Empty;
            entity.Set<string>("RailingUniqueId", railingUniqueId);
            var railingTypeUniqueId = elementIsValid ?
                element.Document.GetElement(element.GetTypeId()).UniqueId :
                string.Empty;
            entity.Set<string>("RailingTypeUniqueId", railingTypeUniqueId);
            entity.Set<double>("OffsetEnd", info.Options.OffsetEnd, UnitTypeId.Feet);
            entity.Set<double>("OffsetPath", info.Options.OffsetPath, UnitTypeId.Feet);
            entity.Set<bool>("JoinRailing", info.Options.JoinRailing);
            // Parent wall ids that no longer resolve to a valid element are left out of the list.
            var wallIds = info.ParentWallIds
                .Select(doc.GetElement)
                .Where(e => e?.IsValidObject == true)
                .Select(e => e.UniqueId)
                .ToList();
            // For example, three parent wall ids of which one was deleted give a list of two
            // UniqueIds.
            entity.Set<IList<string>>("HostsIds", wallIds);
            var host = doc.GetElement(info.HostId);
            var hostUniqueId = host?.IsValidObject == true ? host.UniqueId : string.Empty;
            entity.Set<string>("HostId", hostUniqueId);
            return entity;
        }
    }
}
