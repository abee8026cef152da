// Stand-in for the host (Revit API): a schema of extensible storage; the host keeps every schema built in the session.
using System;
using System.Collections.Generic;
using System.Linq;
namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class Schema
    {
        private static readonly Dictionary<Guid, Schema> _schemas = new Dictionary<Guid, Schema>();
        private readonly List<Field> _fields;
        internal Schema(Guid guid, string name, IEnumerable<Field> fields)
        {
            GUID = guid;
            SchemaName = name;
            _fields = fields.ToList();
            _schemas[guid] = this;
        }
        public Field GetField(string fieldName) => _fields.FirstOrDefault(f => f.FieldName == fieldName);
        public Guid GUID { get; }
        public static Schema Lookup(Guid guid) => _schemas.TryGetValue(guid, out var schema) ? schema : null;
        public string SchemaName { get; }
    }
}
