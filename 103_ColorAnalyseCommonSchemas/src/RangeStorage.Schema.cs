using Autodesk.Revit.DB.ExtensibleStorage;
using ColorAnalyseCommonSchemas.Entities.ExtensibleStorages.InitialSchemaStorageNS;

/// <summary>
/// The schema of the first storage: a list of one entity per analysis type (FullSlopeRangeStorage's
/// schema).
/// </summary>
internal sealed partial class RangeStorage
{
    private Schema CreateSchema()
    {
        var schema = Schema.Lookup(m_SchemaGuid);
        if (schema != null && schema.IsValidObject)
        {
            return schema;
        }

        var builder = new SchemaBuilder(m_SchemaGuid);
        builder.SetReadAccessLevel(AccessLevel.Public);
        builder.SetWriteAccessLevel(AccessLevel.Public);
        builder.SetSchemaName("MultiTypesRangeStorage");
        builder.AddArrayField(ProjectFields.TypesOfEnvelopes, typeof(Entity)).SetSubSchemaGUID(new FullSlopeRangeStorage().GetSchema().GUID);
        return builder.Finish();
    }

    private bool IsValidEntity(Entity entity)
    {
        return entity != null && entity.IsValidObject && entity.IsValid();
    }
}
