// Stand-in for the host (Revit API): builds a schema of extensible storage.
using System;
using System.Collections.Generic;
namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class SchemaBuilder
    {
        private readonly Guid _guid;
        private readonly List<Field> _fields = new List<Field>();
        private string _name;
        public SchemaBuilder(Guid guid)
        {
            _guid = guid;
        }
        public FieldBuilder AddSimpleField(string fieldName, Type fieldType)
        {
            var field = new Field(fieldName, fieldType);
            _fields.Add(field);
            return new FieldBuilder(field);
        }
        public Schema Finish() => new Schema(_guid, _name, _fields);
        public void SetReadAccessLevel(AccessLevel accessLevel) { }
        public void SetSchemaName(string schemaName) => _name = schemaName;
    }
}
