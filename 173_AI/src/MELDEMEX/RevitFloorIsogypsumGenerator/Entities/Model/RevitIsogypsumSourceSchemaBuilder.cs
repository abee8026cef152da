/*
 * Defines the isogypsum source schema with two fields: the source floor's ElementId and the Step
 * length.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

using AI.RevitFloorIsogypsumGenerator.Properties;

namespace AI.RevitFloorIsogypsumGenerator.Entities.Model;

public class RevitIsogypsumSourceSchemaBuilder : IIsogypsumSourceSchemaBuilder
{
    public Schema Build()
    {
        var builder = new SchemaBuilder(new(Resources.IsogypsumSchemaId));
        builder.SetSchemaName("IsogypsumSourceFloorIdSchema");

        builder.AddSimpleField("ElementId", typeof(Autodesk.Revit.DB.ElementId));
        // The Length spec makes Step a unit-aware double, so it is written and read with an
        // explicit unit, in this case feet.
        builder.AddSimpleField("Step", typeof(double)).SetSpec(SpecTypeId.Length);

        var schema = builder.Finish();

        return schema;
    }
}
