/*
 * Saves and reads railing options (a join flag and two length offsets) on a Revit element through
 * extensible storage. Set and Get both obtain the schema from GetSchema, which finds it by its
 * fixed GUID or builds it, so both use the same three-field layout. Set attaches a new entity,
 * replacing any earlier one of this schema on the element. Get returns null when the element has
 * no valid entity. Otherwise it rebuilds the options and adds the element's document and its
 * type's UniqueId.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using PasteRailing.MainLogic;

namespace PasteRailing.Storages {
  public class RailingOptionsStorage {
    public static readonly string Guid = RailingGuids.OptionsStorage;
    private static readonly System.Guid _schemaId = new System.Guid(Guid);

    private static Schema GetSchema() {
      var schema = Schema.Lookup(_schemaId);
      // A null or invalid lookup means the schema is not registered in this session yet, so it is
      // built here once.
      if (schema == null || !schema.IsValidObject) {
        schema = CreateSchema();
      }

      return schema;
    }

    private static Schema CreateSchema() {
      var schemaBuilder = new SchemaBuilder(_schemaId);
      schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
      schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);

      schemaBuilder.SetSchemaName(RailingFieldNames.OptionsStorageName);

      schemaBuilder.AddSimpleField(RailingFieldNames.OptionsStorageJoinRailingFieldName, typeof(bool));

      // A Length spec makes Revit require a unit on every Set and Get of these fields, which is
      // why the feet unit is passed below while the bool field takes none.
      schemaBuilder.AddSimpleField(RailingFieldNames.OptionsStorageOffsetPathFieldName, typeof(double))
        .SetSpec(SpecTypeId.Length);
      schemaBuilder.AddSimpleField(RailingFieldNames.OptionsStorageOffsetEndFieldName, typeof(double))
        .SetSpec(SpecTypeId.Length);

      var result = schemaBuilder.Finish();
      return result;
    }

    public static void Set(Element elem, WallRailingOptions options) {
      var schema = GetSchema();
      var entity = GetEntity(schema);
      entity.Set(RailingFieldNames.OptionsStorageJoinRailingFieldName, options.JoinRailing);
      entity.Set(RailingFieldNames.OptionsStorageOffsetPathFieldName, options.OffsetPath, UnitTypeId.Feet);
      entity.Set(RailingFieldNames.OptionsStorageOffsetEndFieldName, options.OffsetEnd, UnitTypeId.Feet);
      elem.SetEntity(entity);
    }

    public static WallRailingOptions Get(Element elem) {
      var schema = GetSchema();
      var storedData = GetStoredData(elem, schema);
      // A missing entity yields null rather than options with default values.
      if (!IsValid(storedData)) return null;

      var offsetPath = storedData.Get<double>(RailingFieldNames.OptionsStorageOffsetPathFieldName, UnitTypeId.Feet);
      var offsetEnd = storedData.Get<double>(RailingFieldNames.OptionsStorageOffsetEndFieldName, UnitTypeId.Feet);
      var joinRailing = storedData.Get<bool>(RailingFieldNames.OptionsStorageJoinRailingFieldName);
      var wallRailingOptions
        = new WallRailingOptions(offsetPath, offsetEnd, joinRailing, false) {
        Document = elem.Document, 
        RailingTypeUniqueId = elem.Document.GetElement(elem.GetTypeId()).UniqueId
      };

      return wallRailingOptions;
    }

    private static Entity GetStoredData(Element elem, Schema schema) {
      var storedData = elem.GetEntity(schema);
      return IsValid(storedData) ? storedData : null;
    }

    /// <summary>
    /// All four checks must pass; a null entity stops the chain before any member is read.
    /// </summary>
    private static bool IsValid(Entity entity) {
      var result = entity != null
                   && entity.IsValidObject
                   && entity.IsValid()
                   && entity.Schema != null;

      return result;
    }

    private static Entity GetEntity(Schema schema) {
      return new Entity(schema);
    }
  }
}
