// Stand-in for the host (Revit API): a schema of extensible storage: its guid, name and fields; schemas are found by guid once built.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class Schema
    {
        private static readonly Dictionary<Guid, Schema> _schemas = new Dictionary<Guid, Schema>();

        internal Schema(Guid guid, string name, IList<Field> fields)
        {
            GUID = guid;
            SchemaName = name;
            _fields = fields.ToList();
            foreach (var field in _fields)
                field.Schema = this;
            _schemas[guid] = this;
        }

        private readonly List<Field> _fields;

        public Guid GUID { get; }

        public Field GetField(string fieldName) => _fields.FirstOrDefault(f => f.FieldName == fieldName);

        public IList<Field> ListFields() => _fields.ToList();

        public static Schema Lookup(Guid guid) => _schemas.TryGetValue(guid, out var schema) ? schema : null;

        public string SchemaName { get; }
    }
}
