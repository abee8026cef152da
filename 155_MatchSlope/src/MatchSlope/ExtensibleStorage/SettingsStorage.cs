/*
 * Stores SlopeCloneOptions in the project through Revit extensible storage. One schema with four
 * fields holds them, as an entity on a DataStorage element found by the schema GUID. Save writes
 * inside its own transaction and creates the schema and the DataStorage when they are missing. Get
 * only reads, and returns SlopeCloneOptions.Default when there is no storage or no valid entity.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using MatchSlope.Common;

namespace MatchSlope.ExtensibleStorage;

public class SettingsStorage
{
    private static Schema schema;

    /// <summary>
    /// The fixed GUID lets later sessions find settings saved earlier; a different GUID would no
    /// longer match them.
    /// </summary>
    private static readonly Guid schemaGuid =
        new Guid("661E333B-6A89-4BE4-A8FE-A60520D8C4C1");

    private static Schema GetSchema()
    {
        schema = Schema.Lookup(schemaGuid);
        // Lookup returns null when the schema is not yet known in this session, and the schema is
        // then built.
        if (schema == null || !schema.IsValidObject)
            CreateSchema();
        return schema;
    }

    private static void CreateSchema()
    {
        SchemaBuilder schemaBuilder = new SchemaBuilder(schemaGuid);
        schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
        schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
        schemaBuilder.SetSchemaName("MatchSlopeSettings");

        // The copy type is stored as an int and cast back in Get, so the numeric values of
        // ShapeCopyType must stay stable.
        schemaBuilder.AddSimpleField("shape_option", typeof(int));
        // Length-spec fields must be set and read with a length unit, which is why Save and Get
        // both pass UnitTypeId.Feet.
        schemaBuilder.AddSimpleField("offset", typeof(double)).SetSpec(SpecTypeId.Length);
        schemaBuilder.AddSimpleField("accuracy", typeof(double)).SetSpec(SpecTypeId.Length);
        schemaBuilder.AddSimpleField("is_revert_slope", typeof(bool));
        schema = schemaBuilder.Finish();
    }

    /// <summary>
    /// Save options in project
    /// </summary>
    public static void Save(Document doc, SlopeCloneOptions options)
    {
        // Opens its own transaction; MatchSlopeCommand calls this inside a started
        // TransactionGroup, which allows nested transactions.
        using (Transaction t = new Transaction(doc))
        {
            t.Start("Сохранение параметров MatchSlope");

            schema = GetSchema();
            var storage = GetStorage(doc);
            Entity entity = new Entity(schema);
            entity.Set("shape_option", (int)options.Type);
            entity.Set("offset", options.Offset, UnitTypeId.Feet);
            entity.Set("accuracy", options.Accuracy, UnitTypeId.Feet);
            entity.Set("is_revert_slope", options.IsResetShape);
            
            // SetEntity replaces any entity of this schema already on the element, so the storage
            // keeps one settings record.
            storage.SetEntity(entity);
            
            t.Commit();
        }
    }

    private static DataStorage GetStorage(Document doc)
    {
        // Reuses the first DataStorage carrying this schema and creates one only when none is
        // found.
        return FindStorage(doc) ?? CreateStorage(doc);
    }

    private static DataStorage CreateStorage(Document doc)
    {
        return DataStorage.Create(doc);
    }

    private static DataStorage FindStorage(Document doc)
    {
        var collector = new FilteredElementCollector(doc)
            .OfClass(typeof(DataStorage))
            .WherePasses(new ExtensibleStorageFilter(schemaGuid));

        return collector.Cast<DataStorage>().FirstOrDefault();
    }

    /// <summary>
    /// Gets options from project properties
    /// </summary>
    public static SlopeCloneOptions Get(Document doc)
    {
        var storage = FindStorage(doc);
        if (storage == null)
            return SlopeCloneOptions.Default;
        schema = Schema.Lookup(schemaGuid);
        var entity = storage.GetEntity(schema);

        if (!IsValidEntity(entity))
            return SlopeCloneOptions.Default;

        var shapeOption = entity.Get<int>("shape_option");
        var offset = entity.Get<double>("offset", UnitTypeId.Feet);
        var accuracy = entity.Get<double>("accuracy", UnitTypeId.Feet);
        var isRevertSlope = entity.Get<bool>("is_revert_slope");

        return new SlopeCloneOptions((ShapeCopyType)shapeOption, offset, accuracy, isRevertSlope);
    }

    private static bool IsValidEntity(Entity entity)
    {
        // The null check comes first, so the later member accesses never run on a null entity.
        return entity != null && entity.IsValidObject && entity.IsValid() && entity.Schema != null;
    }
}
