using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using ColorAnalyseCommonSchemas.Entities.ExtensibleStorages.InitialSchemaStorageNS;
using ColorAnalyseCommonSchemas.Misc;

/// <summary>
/// Reads an entity of the first storage's analysis-type schema. The first commit holds no field
/// names for it: they stand for what they hold.
/// </summary>
internal sealed partial class FullSlopeRangeStorage
{
    public AnalysType ReadAnalysType(Entity entity)
    {
        return (AnalysType)entity.Get<int>("AnalysType");
    }

    public ElementId ReadElementId(Entity entity)
    {
        return entity.Get<ElementId>("ConnectedElementId");
    }

    public IList<RangeElement> ReadRanges(Entity entity)
    {
        var analysType = ReadAnalysType(entity);
        var rangeReader = new SlopeRangeSchemaHolder();
        return entity.Get<IList<Entity>>("Ranges").Select(range => rangeReader.ReadRange(range, analysType)).ToList();
    }

    public double ReadSavedArea(Entity entity)
    {
        return entity.Get<double>("SavedArea", UnitTypeId.SquareFeet);
    }

    /// <summary>
    /// The schema, looked up or built (its ranges are entities of SlopeRangeSchemaHolder's schema).
    /// </summary>
    public Schema GetSchema()
    {
        schema = Schema.Lookup(schemaGUID);
        if (schema != null && schema.IsValidObject)
        {
            return schema;
        }

        var builder = new SchemaBuilder(schemaGUID);
        builder.SetReadAccessLevel(AccessLevel.Public);
        builder.SetWriteAccessLevel(AccessLevel.Public);
        builder.SetSchemaName("FullSlopeRangeStorage");
        builder.AddSimpleField("AnalysType", typeof(int));
        builder.AddSimpleField("ConnectedElementId", typeof(ElementId));
        builder.AddSimpleField("SavedArea", typeof(double)).SetSpec(SpecTypeId.Area);
        builder.AddArrayField("Ranges", typeof(Entity)).SetSubSchemaGUID(new SlopeRangeSchemaHolder().GetSchema().GUID);
        schema = builder.Finish();
        return schema;
    }
}
