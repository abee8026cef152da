/*
 * Three static classes keep plugin data in Revit Extensible Storage, each under its own schema
 * GUID. OptionsStorageV2 keeps one set of railing options for the whole document on a DataStorage
 * element. RailingExtendedOptionsStorageV2 builds and reads entities that record a placed railing,
 * its options, parent walls and host, but leaves attaching them to elements to the caller.
 * RailingIdentityStorageV2 tags an element with a list of parent wall unique ids. Each class looks
 * up its schema by GUID on demand and builds it when the lookup fails. Save, Add and Remove change
 * the document, so they run inside a Revit transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using DB = Autodesk.Revit.DB;
using PasteRailing.MainLogic;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PasteRailing.Storages
{
    /// <summary>
    /// Reads and writes the document-wide options on whichever DataStorage element carries a valid
    /// entity of this schema.
    /// </summary>
    public class OptionsStorageV2
    {
        /// <summary>
        /// Schema.Lookup finds stored data by this GUID, so changing it hides every entity written
        /// under the old value.
        /// </summary>
        public static readonly string Guid = "ef18acd7-c896-4c3a-97bd-e94fcd9d8fca";
        private static System.Guid g_id = new System.Guid(Guid);

        /// <summary>
        /// Looked up on every access and built when the lookup returns nothing or an invalid
        /// object, so callers never create the schema themselves.
        /// </summary>
        private static Schema Schema
        {
            get
            {
                Schema s = Schema.Lookup(g_id);
                if (s == null || !s.IsValidObject)
                {
                    s = CreateSchema();
                }
                return s;
            }
        }

        /// <summary>
        /// The field names here are the exact keys that Get and Save read and write; renaming one
        /// on only one side breaks them.
        /// </summary>
        public static Schema CreateSchema()
        {

            SchemaBuilder sc = new SchemaBuilder(g_id);
            sc.SetReadAccessLevel(AccessLevel.Public);
            sc.SetWriteAccessLevel(AccessLevel.Public);
            sc.SetSchemaName("PasteRailingsOptionsBE");
            sc.AddSimpleField("Railing.Type.UniqueId", typeof(string));
            // A length field needs a DisplayUnitType on every Get and Set; decimal feet are
            // Revit's internal units, so the value needs no conversion.
            sc.AddSimpleField("Railing.Offset.End", typeof(double)).SetUnitType(UnitType.UT_Length);
            sc.AddSimpleField("Railing.Offset.Path", typeof(double)).SetUnitType(UnitType.UT_Length);
            sc.AddSimpleField("Railing.Join", typeof(bool));
            sc.AddSimpleField("Railing.DeleteExisting", typeof(bool));
            var s = sc.Finish();
            return s;
        }
        /// <summary>
        /// Returns defaults without writing anything when no DataStorage carries a valid entity, so
        /// this path needs no transaction.
        /// </summary>
        public static WallRailingOptions Get(DB.Document doc)
        {
            var s = Schema;
            // The read-only lookup is used here; GetDsElement would create a DataStorage element
            // as a side effect.
            var element = GetDsElement_New(doc, s);
            if (element == null)
            {
                return WallRailingOptions.CreateDefault(doc);
            }
            var entity = element.GetEntity(s);
            var uniqueId = entity.Get<string>("Railing.Type.UniqueId");
            var offsetEnd = entity.Get<double>("Railing.Offset.End", DisplayUnitType.DUT_DECIMAL_FEET);
            var offsetPath = entity.Get<double>("Railing.Offset.Path", DisplayUnitType.DUT_DECIMAL_FEET);
            var joinRailing = entity.Get<bool>("Railing.Join");
            var deleteExisting = entity.Get<bool>("Railing.DeleteExisting");            
            return new WallRailingOptions(offsetPath, offsetEnd, joinRailing, deleteExisting)
            {
                RailingTypeUniqueId = uniqueId,
                Document = doc,
            };
        }

        /// <summary>
        /// options.Document must be set, because it picks the document to write to. A new entity
        /// always replaces whatever entity of this schema the element held, and a DataStorage
        /// element is created first if none exists.
        /// </summary>
        public static void Save(WallRailingOptions options)
        {
            var schema = Schema;
            var element = GetDsElement(options.Document, schema);

            var entity = new Entity(schema);
            entity.Set<string>("Railing.Type.UniqueId", options.RailingTypeUniqueId);
            entity.Set<double>("Railing.Offset.End", options.OffsetEnd, DisplayUnitType.DUT_DECIMAL_FEET);
            entity.Set<double>("Railing.Offset.Path", options.OffsetPath, DisplayUnitType.DUT_DECIMAL_FEET);
            entity.Set<bool>("Railing.Join", options.JoinRailing);
            entity.Set<bool>("Railing.DeleteExisting", options.DeleteExisting);
            element.SetEntity(entity);
        }

        /// <summary>
        /// Reuses the first DataStorage element found and creates one only when none carries this
        /// schema.
        /// </summary>
        private static Element GetDsElement(Document doc, Schema schema)
        {
            var dsElement = GetDsElement_New(doc, schema);
            return dsElement ?? SetDsElement(doc, schema);
        }

        /// <summary>
        /// Scans every DataStorage element in the document and takes the first whose entity for
        /// this schema is valid. If several qualify, the collector's order decides which one is
        /// used.
        /// </summary>
        private static Element GetDsElement_New(Document doc, Schema schema)
        {
            var el = new FilteredElementCollector(doc)
                .OfClass(typeof(DataStorage))
                .FirstOrDefault(s => s.GetEntity(schema).IsValid());
            return el;
        }

        /// <summary>
        /// Attaches an empty entity so the element already carries the schema; Save then overwrites
        /// it.
        /// </summary>
        private static Element SetDsElement(Document doc, Schema schema)
        {
            var el = DataStorage.Create(doc);
            var entity = new Entity(schema);
            el.SetEntity(entity);
            return el;
        }
    }

    /// <summary>
    /// Converts railing records to and from entities of a wider schema that adds the railing, wall
    /// and host ids but has no DeleteExisting field.
    /// </summary>
    public class RailingExtendedOptionsStorageV2
    {
        public static readonly string Guid = "dd0e7afa-22be-4f02-97bb-78cdcf6a5d72";
        private static System.Guid g_id = new System.Guid(Guid);

        private static Schema Schema
        {
            get
            {
                Schema s = Schema.Lookup(g_id);
                if (s == null || !s.IsValidObject)
                {
                    s = CreateSchema();
                }
                return s;
            }
        }

        public static Schema CreateSchema()
        {

            SchemaBuilder sc = new SchemaBuilder(g_id);
            sc.SetReadAccessLevel(AccessLevel.Public);
            sc.SetWriteAccessLevel(AccessLevel.Public);
            sc.SetSchemaName("PasteRailingsOptionsExtendedV2BE");
            sc.AddSimpleField("Railing.Id.Unique", typeof(string));
            sc.AddSimpleField("Railing.Type.UniqueId", typeof(string));
            sc.AddSimpleField("Railing.Offset.End", typeof(double)).SetUnitType(UnitType.UT_Length);
            sc.AddSimpleField("Railing.Offset.Path", typeof(double)).SetUnitType(UnitType.UT_Length);
            sc.AddSimpleField("Railing.Join", typeof(bool));
            // An array field of strings, read and written as IList<string>.
            sc.AddArrayField("Walls.Id.Unique", typeof(string));
            sc.AddSimpleField("Host.Id.Unique", typeof(string));
            var s = sc.Finish();
            return s;
        }

        /// <summary>
        /// The railing's type and its host must both resolve to elements, because their UniqueId is
        /// read directly.
        /// </summary>
        public static Entity CreateEntity(Autodesk.Revit.DB.Architecture.Railing railing, IList<string> parentWalls, WallRailingOptions options)
        {
            var schema = Schema;
            var entity = new Entity(schema);
            entity.Set<string>("Railing.Id.Unique", railing.UniqueId);
            entity.Set<string>("Railing.Type.UniqueId", railing.Document.GetElement(railing.GetTypeId()).UniqueId);
            entity.Set<double>("Railing.Offset.End", options.OffsetEnd, DisplayUnitType.DUT_DECIMAL_FEET);
            entity.Set<double>("Railing.Offset.Path", options.OffsetPath, DisplayUnitType.DUT_DECIMAL_FEET);
            entity.Set<bool>("Railing.Join", options.JoinRailing);
            entity.Set<IList<string>>("Walls.Id.Unique", parentWalls);
            entity.Set<string>("Host.Id.Unique", railing.Document.GetElement(railing.HostId).UniqueId);
            return entity;
        }

        /// <summary>
        /// DeleteExisting is not stored in this schema, so it always comes back false. Document is
        /// left unset and must be assigned before the options are passed to OptionsStorageV2.Save.
        /// </summary>
        public static WallRailingOptions GetOptions(Entity entity)
        {
            var uniqueId = entity.Get<string>("Railing.Type.UniqueId");
            var offsetEnd = entity.Get<double>("Railing.Offset.End", DisplayUnitType.DUT_DECIMAL_FEET);
            var offsetPath = entity.Get<double>("Railing.Offset.Path", DisplayUnitType.DUT_DECIMAL_FEET);
            var joinRailing = entity.Get<bool>("Railing.Join");
            // The constructor takes the path offset first and then the end offset, the reverse of
            // the order in which they are read above.
            return new WallRailingOptions(offsetPath, offsetEnd, joinRailing, false)
            {
                RailingTypeUniqueId = uniqueId,
            };
        }

        public static string GetRailingId(Entity entity)
        {
            var id = entity.Get<string>("Railing.Id.Unique");
            return id;
        }

        public static IList<string> GetWallIds(Entity entity)
        {
            var idList = entity.Get<IList<string>>("Walls.Id.Unique");
            return idList;
        }

        public static string GetHostId(Entity entity)
        {
            var id = entity.Get<string>("Host.Id.Unique");
            return id;
        }

        /// <summary>
        /// Replaces the whole list on the entity only. The element keeps its old data until the
        /// caller sets the entity on it again.
        /// </summary>
        public static void SetWallIds(Entity entity, IList<string> validWallIds)
        {
            entity.Set<IList<string>>("Walls.Id.Unique", validWallIds);
        }

        /// <summary>
        /// A version of CreateEntity that accepts missing ids. When the railing or host no longer
        /// resolves to a valid element, its unique id is stored as an empty string instead of being
        /// dereferenced.
        /// </summary>
        public static Entity CreateEntityFromInfo(Document doc, (ElementId RailingId, WallRailingOptions Options, IList<ElementId> ParentWallIds, ElementId HostId) info)
        {
            var schema = Schema;
            var entity = new Entity(schema);
            var railing = doc.GetElement(info.RailingId);
            // GetElement gives null for a deleted id, and a stale reference reports IsValidObject
            // false; both cases count as missing.
            var railingExists = railing?.IsValidObject ?? false;
            var railingId = railingExists ? railing.UniqueId : string.Empty;
            entity.Set<string>("Railing.Id.Unique", railingId);
            // The type id is only looked up when the railing exists, so a deleted railing also
            // stores an empty type id.
            var railingTypeId = railingExists ? railing.Document.GetElement(railing.GetTypeId()).UniqueId : string.Empty;
            entity.Set<string>("Railing.Type.UniqueId", railingTypeId);
            entity.Set<double>("Railing.Offset.End", info.Options.OffsetEnd, DisplayUnitType.DUT_DECIMAL_FEET);
            entity.Set<double>("Railing.Offset.Path", info.Options.OffsetPath, DisplayUnitType.DUT_DECIMAL_FEET);
            entity.Set<bool>("Railing.Join", info.Options.JoinRailing);
            // Parent wall ids that no longer resolve to a valid element are left out of the list.
            IList<string> parentWallIds = info.ParentWallIds.Select(doc.GetElement).Where(p => p?.IsValidObject == true).Select(p => p.UniqueId).ToList();
            entity.Set<IList<string>>("Walls.Id.Unique", parentWallIds);
            var host = doc.GetElement(info.HostId);
            var hostId = host?.IsValidObject == true ? host.UniqueId : string.Empty;
            entity.Set<string>("Host.Id.Unique", hostId);
            return entity;
        }
    }
    

    /// <summary>
    /// Marks elements with the unique ids of the walls they were built from, using a schema with a
    /// single array field.
    /// </summary>
    public class RailingIdentityStorageV2
    {
        public static readonly string Guid = "ad906a90-ec68-4c79-9337-2b9cc57d6e64";
        private static System.Guid g_id = new System.Guid(Guid);
        private static Schema Schema
        {
            get
            {
                Schema s = Schema.Lookup(g_id);
                if (s == null || !s.IsValidObject)
                {
                    s = CreateSchema();
                }
                return s;
            }
        }

        private static Schema CreateSchema()
        {

            SchemaBuilder sc = new SchemaBuilder(g_id);
            sc.SetReadAccessLevel(AccessLevel.Public);
            sc.SetWriteAccessLevel(AccessLevel.Public);
            sc.SetSchemaName("RailingWallPluginIdentityId");
            sc.AddArrayField("Wall.UniqueIds.Parents", typeof(string));
            var s = sc.Finish();
            return s;
        }

        /// <summary>
        /// Appends only the ids not already stored, keeping the stored ones first. Ids are checked
        /// against the stored list only, so a stored [A, B] plus [B, C, C] becomes [A, B, C, C].
        /// </summary>
        public static void Add(Element elem, IEnumerable<string> uniqueIds)
        {
            var storedPrevSchemaEntity = Schema;
            // Starts from a new empty entity when the element has none, so the first Add also
            // creates the entity.
            var storedEntity = GetValidStoredEntity(elem, storedPrevSchemaEntity);
            var prevList = storedEntity.Get<IList<string>>("Wall.UniqueIds.Parents").ToList();
            IList<string> newList = prevList.Concat(uniqueIds.Where(id => !prevList.Contains(id))).ToList();
            storedEntity.Set("Wall.UniqueIds.Parents", newList);
            elem.SetEntity(storedEntity);
        }

        /// <summary>
        /// An element with no valid entity yields a new empty list instead of null.
        /// </summary>
        public static IList<string> Get(Element elem)
        {
            var storedNewSchema = Schema;
            var storedEntity = GetStoredEntity(elem, storedNewSchema);
            var isValid = IsValidEntity(storedEntity);
            if (!isValid)
            {
                return new List<string>();
            }
            return storedEntity.Get<IList<string>>("Wall.UniqueIds.Parents");
        }

        /// <summary>
        /// Never returns null, which Add relies on when it reads the list straight away.
        /// </summary>
        private static Entity GetValidStoredEntity(Element a, Schema schema)
        {
            return GetStoredEntity(a, schema) ?? GetNewEntity(schema);
        }

        /// <summary>
        /// Returns null when the element has no valid entity of this schema, so callers can tell an
        /// absent entity from an empty list.
        /// </summary>
        private static Entity GetStoredEntity(Element a, Schema schema)
        {
            var entity = a.GetEntity(schema);
            var isValid = IsValidEntity(entity);
            return isValid ? entity : null;
        }

        /// <summary>
        /// Removes this schema's entity from each element that carries one and skips the rest.
        /// </summary>
        public static void Remove(IList<Element> elems)
        {
            Schema schema = Schema;
            elems.ToList().ForEach(delegate (Element e)
            {
                Entity storedEntity = GetStoredEntity(e, schema);
                if (IsValidEntity(storedEntity))
                {
                    e.DeleteEntity(schema);
                }
            });
        }

        /// <summary>
        /// The filter matches on the schema GUID alone and returns true when the element has an
        /// entity of this schema.
        /// </summary>
        public static bool IsRailingWallPluginElement(Element elem)
        {
            var passes = new ExtensibleStorageFilter(g_id).PassesFilter(elem);
            return passes;
        }

        private static Entity GetNewEntity(Schema schema)
        {
            return new Entity(schema);
        }

        /// <summary>
        /// GetEntity returns an entity even when nothing is stored; IsValid() is false in that
        /// case, which is what separates absent data from stored data here.
        /// </summary>
        private static bool IsValidEntity(Entity storedEntity)
        {
            return storedEntity != null && storedEntity.IsValidObject && storedEntity.IsValid() && storedEntity.Schema != null;
        }
    }
}
