using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Storage
{
    /// <summary>
    /// The base of the services that keep their state for one document. Named fields are kept as text
    /// in one map on a storage element of the document, made on the first write; a service whose
    /// schema has fields of its own (GetSchema) keeps each named field in its field of that name.
    /// </summary>
    public class ClDataStorage
    {
        protected readonly Document _doc;

        private static readonly Guid FieldsSchemaGuid = new Guid("5B0C6C1E-3E0A-4E84-9C43-7D2E1F0A8B61");
        private const string FieldsName = "Fields";

        public ClDataStorage(Document doc)
        {
            _doc = doc;
        }

        private static Schema FieldsSchema()
        {
            Schema schema = Schema.Lookup(FieldsSchemaGuid);
            if (schema != null)
                return schema;
            var builder = new SchemaBuilder(FieldsSchemaGuid);
            builder.SetSchemaName("ClDataStorage");
            builder.AddMapField(FieldsName, typeof(string), typeof(string));
            return builder.Finish();
        }

        public virtual Schema GetSchema() => FieldsSchema();

        private bool HasOwnFields => GetSchema().GUID != FieldsSchemaGuid;

        private DataStorage FindStorage() =>
            new FilteredElementCollector(_doc).OfClass(typeof(DataStorage)).WherePasses(new ExtensibleStorageFilter(GetSchema().GUID)).Cast<DataStorage>().FirstOrDefault();

        private T ReadOwnField<T>(string name, T defaultValue)
        {
            Entity entity = FindStorage()?.GetEntity(GetSchema());
            return entity != null && entity.IsValid() ? entity.Get<T>(name) : defaultValue;
        }

        private void WriteOwnField<T>(string name, T value)
        {
            Schema schema = GetSchema();
            DataStorage storage = FindStorage() ?? DataStorage.Create(_doc);
            Entity entity = storage.GetEntity(schema);
            if (!entity.IsValid())
                entity = new Entity(schema);
            entity.Set(name, value);
            storage.SetEntity(entity);
        }

        private IDictionary<string, string> ReadFields()
        {
            DataStorage storage = FindStorage();
            return storage == null ? new Dictionary<string, string>() : storage.GetEntity(FieldsSchema()).Get<IDictionary<string, string>>(FieldsName);
        }

        /// <summary>
        /// A list field is kept as one text field (its items as JSON); a missing one reads as an empty list.
        /// </summary>
        public IList<string> ReadArrayField(string name) =>
            ReadFields().TryGetValue(name, out string text) ? Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(text) : new List<string>();

        public bool ReadBoolField(string name, bool defaultValue) => HasOwnFields ? ReadOwnField(name, defaultValue) :
            ReadFields().TryGetValue(name, out string text) && bool.TryParse(text, out bool value) ? value : defaultValue;

        public string ReadField(string name, string defaultValue) => HasOwnFields ? ReadOwnField(name, defaultValue) :
            ReadFields().TryGetValue(name, out string text) ? text : defaultValue;

        public void WriteArrayField(string name, IList<string> values) => WriteField(name, Newtonsoft.Json.JsonConvert.SerializeObject(values));

        public void WriteBoolField(string name, bool value)
        {
            if (HasOwnFields)
                WriteOwnField(name, value);
            else
                WriteField(name, value.ToString());
        }

        public void WriteField(string name, string value)
        {
            if (HasOwnFields)
            {
                WriteOwnField(name, value);
                return;
            }
            Schema schema = FieldsSchema();
            DataStorage storage = FindStorage() ?? DataStorage.Create(_doc);
            Entity entity = storage.GetEntity(schema);
            if (!entity.IsValid())
                entity = new Entity(schema);
            var fields = new Dictionary<string, string>(entity.Get<IDictionary<string, string>>(FieldsName)) { [name] = value };
            entity.Set<IDictionary<string, string>>(FieldsName, fields);
            storage.SetEntity(entity);
        }
    }
}
