// Stand-in for the host (Revit API): builds a schema field by field and registers it for the session.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class SchemaBuilder
    {
        private readonly List<FieldBuilder> _fields = new List<FieldBuilder>();
        private readonly Guid _guid;
        private AccessLevel _readAccessLevel = AccessLevel.Public;
        private string _schemaName;

        public SchemaBuilder(Guid guid)
        {
            _guid = guid;
        }

        private FieldBuilder Add(FieldBuilder field)
        {
            _fields.Add(field);
            return field;
        }

        public FieldBuilder AddArrayField(string fieldName, Type fieldType) => Add(new FieldBuilder(fieldName, ContainerType.Array, null, fieldType));

        public FieldBuilder AddMapField(string fieldName, Type keyType, Type valueType) => Add(new FieldBuilder(fieldName, ContainerType.Map, keyType, valueType));

        public FieldBuilder AddSimpleField(string fieldName, Type fieldType) => Add(new FieldBuilder(fieldName, ContainerType.Simple, null, fieldType));

        public Schema Finish()
        {
            var schema = new Schema(_guid, _schemaName, _readAccessLevel, _fields.Select(f => f.Finish()));
            // The host hands back the schema it holds when the same one is built again; only a different one under the GUID is refused.
            var existing = Schema.Lookup(_guid);
            if (existing != null && existing.SchemaName == schema.SchemaName && existing.ListFields().Select(f => f.FieldName).SequenceEqual(schema.ListFields().Select(f => f.FieldName)))
                return existing;
            Schema.Register(schema);
            return schema;
        }

        public SchemaBuilder SetReadAccessLevel(AccessLevel readAccessLevel)
        {
            _readAccessLevel = readAccessLevel;
            return this;
        }

        public SchemaBuilder SetSchemaName(string schemaName)
        {
            _schemaName = schemaName;
            return this;
        }

        public SchemaBuilder SetVendorId(string vendorId) => this;

        public SchemaBuilder SetWriteAccessLevel(AccessLevel writeAccessLevel) => this;
    }
}
