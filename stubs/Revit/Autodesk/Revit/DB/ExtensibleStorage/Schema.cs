// Stand-in for the host (Revit API): a data schema; the schemas built in this session are listed in memory.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class Schema
    {
        private static readonly Dictionary<Guid, Schema> Registered = new Dictionary<Guid, Schema>();
        private readonly List<Field> _fields;

        internal Schema(Guid guid, string schemaName, AccessLevel readAccessLevel, IEnumerable<Field> fields)
        {
            GUID = guid;
            SchemaName = schemaName;
            ReadAccessLevel = readAccessLevel;
            _fields = fields.ToList();
        }

        internal static void Erase(Schema schema)
        {
            lock (Registered)
                Registered.Remove(schema.GUID);
        }

        public Field GetField(string fieldName) => _fields.FirstOrDefault(f => f.FieldName == fieldName);

        public Guid GUID { get; }

        public bool IsValidObject => Lookup(GUID) == this;

        public IList<Field> ListFields() => _fields.ToList();

        /// <summary>Stand-in: every schema is open to the add-ins loaded here (no vendor or application is checked).</summary>
        public bool ReadAccessGranted() => true;

        public bool WriteAccessGranted() => true;

        public static IList<Schema> ListSchemas()
        {
            lock (Registered)
                return Registered.Values.ToList();
        }

        public static Schema Lookup(Guid guid)
        {
            lock (Registered)
                return Registered.TryGetValue(guid, out var schema) ? schema : null;
        }

        public AccessLevel ReadAccessLevel { get; }

        internal static void Register(Schema schema)
        {
            lock (Registered)
            {
                if (Registered.ContainsKey(schema.GUID))
                    throw new Autodesk.Revit.Exceptions.InvalidOperationException($"A schema with the GUID {schema.GUID} already exists.");
                Registered[schema.GUID] = schema;
            }
        }

        public string SchemaName { get; }
    }
}
