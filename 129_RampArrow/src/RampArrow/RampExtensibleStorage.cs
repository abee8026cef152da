/*
 * Defines the extensible-storage schema that holds per-ramp arrow settings, looks it up, and
 * writes an ArrowInfo's settings onto an element. CreateSchema builds the schema under the GUID
 * from Data and caches it in the static field. GetSchema looks it up by the same GUID and
 * overwrites that cache, so the cache becomes null if the schema is not registered in the current
 * session. SetEntity builds its entity from the cached schema, so one of the other two must have
 * produced a non-null schema first.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace RampArrow
{
#region CLASS      
    public static class RampExtensibleStorage
    {
        private static Schema schema;

        public static Schema GetSchema()
        {
            schema = Schema.Lookup(new Guid(Data.RampSchemaGUID));
            return schema;
        }

        public static void CreateSchema()
        {
            SchemaBuilder schemaBldr = new SchemaBuilder(new Guid(Data.RampSchemaGUID));
            schemaBldr.SetReadAccessLevel(AccessLevel.Public);
            schemaBldr.SetSchemaName("RampSettings");
            _ = schemaBldr.AddSimpleField("LineType", typeof(string));
            _ = schemaBldr.AddSimpleField("IsArrowExtendedToBoundaries", typeof(bool));
            _ = schemaBldr.AddSimpleField("IsDirectShapeCommon", typeof(bool));
            // Length and angle carry specs, so SetEntity must pass units of matching kind, which
            // are feet and radians there.
            _ = schemaBldr.AddSimpleField("ArrowLength", typeof(double)).SetSpec(SpecTypeId.Length);
            _ = schemaBldr.AddSimpleField("ArrowAngle", typeof(double)).SetSpec(SpecTypeId.Angle);
            _ = schemaBldr.AddSimpleField("AreArrowsBeforeLandingNeeded", typeof(bool));
            schema = schemaBldr.Finish();
        }

        public static void SetEntity(Element elem, ArrowInfo arrowInfo)
        {
            // Each field is fetched by its name string, so these names must match the ones used in
            // CreateSchema exactly.
            Entity entity = new Entity(schema);
            Field fieldLineType = schema.GetField("LineType");
            entity.Set(fieldLineType, arrowInfo.LineTypeName);
            Field fieldExtend = schema.GetField("IsArrowExtendedToBoundaries");
            entity.Set(fieldExtend, arrowInfo.IsArrowExtendedToBoundaries);
            Field fieldArrowLength = schema.GetField("ArrowLength");
            entity.Set(fieldArrowLength, arrowInfo.ArrowLength, UnitTypeId.Feet);
            Field fieldArrowAngle = schema.GetField("ArrowAngle");
            entity.Set(fieldArrowAngle, arrowInfo.Angle, UnitTypeId.Radians);
            Field fieldIsAreneeded = schema.GetField("AreArrowsBeforeLandingNeeded");
            entity.Set(fieldIsAreneeded, arrowInfo.AreArrowsBeforeLandingNeeded);
            Field fieldDirectShape = schema.GetField("IsDirectShapeCommon");
            entity.Set(fieldDirectShape, arrowInfo.IsDirectShapeCommon);
            // All six fields are filled before this call, which replaces any entity of this schema
            // already stored on the element.
            elem.SetEntity(entity);
        }
    }
#endregion
}
