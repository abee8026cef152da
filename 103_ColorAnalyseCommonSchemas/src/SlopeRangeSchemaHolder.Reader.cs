using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using ColorAnalyseCommonSchemas.Entities.ExtensibleStorages.InitialSchemaStorageNS;
using ColorAnalyseCommonSchemas.Misc;

/// <summary>
/// One range of the first storage: its start and end values and its colour. The first commit holds
/// no field names for it: they stand for what they hold.
/// </summary>
internal sealed partial class SlopeRangeSchemaHolder
{
    public RangeElement ReadRange(Entity entity, AnalysType analysType)
    {
        var color = new Color((byte)entity.Get<int>("Red"), (byte)entity.Get<int>("Green"), (byte)entity.Get<int>("Blue"));
        return new RangeElement(entity.Get<double>("StartValue", UnitTypeId.Feet), entity.Get<double>("EndValue", UnitTypeId.Feet), color, analysType);
    }

    /// <summary>
    /// The schema, looked up or built.
    /// </summary>
    public Schema GetSchema()
    {
        _schema = Schema.Lookup(_schemaGuid);
        if (_schema != null && _schema.IsValidObject)
        {
            return _schema;
        }

        var builder = new SchemaBuilder(_schemaGuid);
        builder.SetReadAccessLevel(AccessLevel.Public);
        builder.SetWriteAccessLevel(AccessLevel.Public);
        builder.SetSchemaName("SimpleSlopeRangeStorage");
        builder.AddSimpleField("StartValue", typeof(double)).SetSpec(SpecTypeId.Length);
        builder.AddSimpleField("EndValue", typeof(double)).SetSpec(SpecTypeId.Length);
        builder.AddSimpleField("Red", typeof(int));
        builder.AddSimpleField("Green", typeof(int));
        builder.AddSimpleField("Blue", typeof(int));
        _schema = builder.Finish();
        return _schema;
    }
}
