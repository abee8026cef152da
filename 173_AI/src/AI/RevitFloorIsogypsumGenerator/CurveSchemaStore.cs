using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace AI.RevitFloorIsogypsumGenerator
{
    /// <summary>
    /// The elevation base a contour was made from, kept on the contour in its own schema beside the
    /// source schema; the first commit holds no id for it, so this is the program's own.
    /// </summary>
    public static class CurveSchemaStore
    {
        private static readonly Guid SchemaGuid = new Guid("de0bcfd1-c2c3-44e9-b33c-fde06a4e0f8e");
        private const string FieldName = "ElevationBaseId";

        /// <summary>
        /// Writes the value; the schema is made on the first write when createSchema is set.
        /// </summary>
        public static void StoreValue(Element element, string value, bool createSchema)
        {
            var schema = Schema.Lookup(SchemaGuid) ?? (createSchema ? Build() : null);
            if (schema == null)
                return;
            var entity = new Entity(schema);
            entity.Set(FieldName, value ?? string.Empty);
            element.SetEntity(entity);
        }

        /// <summary>
        /// The value written, or an empty text when the contour holds none.
        /// </summary>
        public static string LoadValue(Element element)
        {
            var schema = Schema.Lookup(SchemaGuid);
            var entity = schema == null ? null : element.GetEntity(schema);
            return entity == null || !entity.IsValid() ? string.Empty : entity.Get<string>(FieldName);
        }

        private static Schema Build()
        {
            var builder = new SchemaBuilder(SchemaGuid);
            builder.SetSchemaName("IsogypsumElevationBase");
            builder.AddSimpleField(FieldName, typeof(string));
            return builder.Finish();
        }
    }
}
