/*
 * Links a projection element to the sketch line it came from by storing that line's ElementId in
 * an extensible-storage entity on the projection. SetEntity builds the schema when Lookup finds
 * none, while GetPropertyLineSketchLine only looks it up and returns InvalidElementId when the
 * schema, or a valid entity on the element, is missing.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace RevitSectionPropertyLines.Entities.Storage
{
    public class RevitSectionPropertyProjectionLineStorage : ISectionPropertyProjectionLineStorage
    {
        private readonly Guid _guid =
            new Guid("63d64ecd-7b3b-42f5-9888-39aff848725a");

        public RevitSectionPropertyProjectionLineStorage()
        {
        }

        public void SetEntity(Element projection, ElementId sourceProjectionSketchLineId)
        {
            var schema = Schema.Lookup(_guid) ?? CreateSchema();

            var entity = new Entity(schema);
            entity.Set<ElementId>(SspLineIdKey, sourceProjectionSketchLineId);

            projection.SetEntity(entity);
        }

        public ElementId GetPropertyLineSketchLine(Element projectionLine)
        {
            // Reading never builds the schema; when Lookup finds none, no element can hold data
            // for it, so the invalid id is returned.
            var schema = Schema.Lookup(_guid);

            if (schema is null)
            {
                return ElementId.InvalidElementId;
            }

            var entity = projectionLine.GetEntity(schema);

            if (entity is null || !entity.IsValid())
            {
                return ElementId.InvalidElementId;
            }

            return entity.Get<ElementId>(SspLineIdKey);
        }

        private Schema CreateSchema()
        {
            var schemaBuilder = new SchemaBuilder(_guid);
            schemaBuilder.SetSchemaName("PropertyLinesSchema");
            schemaBuilder.AddSimpleField(SspLineIdKey, typeof(ElementId));

            return schemaBuilder.Finish();
        }

        private static string SspLineIdKey => "sspLineSketchId";
    }
}
