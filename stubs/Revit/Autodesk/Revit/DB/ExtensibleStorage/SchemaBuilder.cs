// Stand-in for the host (Revit API): builds a schema of extensible storage from its fields.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class SchemaBuilder
    {
        private readonly List<Field> _fields = new List<Field>();
        private readonly Guid _guid;
        private string _name = string.Empty;

        public SchemaBuilder(Guid guid)
        {
            _guid = guid;
        }

        public FieldBuilder AddArrayField(string fieldName, Type elementType) => Add(new Field(fieldName, elementType, true));

        private FieldBuilder Add(Field field)
        {
            if (_fields.Any(f => f.FieldName == field.FieldName))
                throw new Autodesk.Revit.Exceptions.ArgumentException($"A field named {field.FieldName} is already in the schema.");
            _fields.Add(field);
            return new FieldBuilder(field);
        }

        public FieldBuilder AddSimpleField(string fieldName, Type fieldType) => Add(new Field(fieldName, fieldType, false));

        public Schema Finish() => Schema.Lookup(_guid) ?? new Schema(_guid, _name, _fields);

        public SchemaBuilder SetReadAccessLevel(AccessLevel accessLevel) => this;

        public SchemaBuilder SetSchemaName(string schemaName)
        {
            _name = schemaName;
            return this;
        }

        public SchemaBuilder SetWriteAccessLevel(AccessLevel accessLevel) => this;
    }
}
