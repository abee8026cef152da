/*
 * Tags a contour model curve with its source floor id and step in an extensible-storage entity,
 * and stores the elevation base id separately through CurveSchemaStore.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

using AI.RevitFloorIsogypsumGenerator.Properties;


namespace AI.RevitFloorIsogypsumGenerator.Entities.Model;

public class RevitIsogypsumSource : IIsogypsumSource
{
    readonly IIsogypsumSourceSchemaBuilder SchemaBuilder;

    public RevitIsogypsumSource(IIsogypsumSourceSchemaBuilder schemaBuilder)
    {
        SchemaBuilder = schemaBuilder;
    }

    public void Write(ModelCurve isogypsum, HostObject floor, double step, string elevationBaseId)
    {
        // Builds the schema only when no schema with this GUID is registered yet.
        Schema schema = Schema.Lookup(new(Resources.IsogypsumSchemaId)) ?? SchemaBuilder.Build();
        
        var entity = new Entity(schema);

        // The field names must match those defined in RevitIsogypsumSourceSchemaBuilder, and
        // IsogypsumsCreationDefaults reads "Step" back in feet.
        entity.Set(IsogypsumSchemaFieldsName.ElementIdName, floor.Id);
        entity.Set(IsogypsumSchemaFieldsName.StepName, step, UnitTypeId.Feet); // Internal unit is Feet

        CurveSchemaStore.StoreValue(isogypsum, elevationBaseId, true);

        isogypsum.SetEntity(entity);
    }
}
