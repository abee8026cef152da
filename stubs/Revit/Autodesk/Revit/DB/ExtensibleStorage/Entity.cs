// Stand-in for the host (Revit API): the data of one schema on an element; fields store and return their values.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class Entity
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        /// <summary>An entity of no schema: it holds no data and is not valid.</summary>
        public Entity() { }

        public Entity(Schema schema)
        {
            Schema = schema;
        }

        /// <summary>Stand-in only: like the host's, an id field that names a deleted element reads as no element from then on.</summary>
        internal void ForgetElement(ElementId id)
        {
            foreach (var name in _values.Where(v => id.Equals(v.Value)).Select(v => v.Key).ToList())
                _values[name] = ElementId.InvalidElementId;
        }

        /// <summary>A field that was never set gives its default: an empty list or map for containers.</summary>
        public T Get<T>(string fieldName)
        {
            var field = GetFieldOrThrow(fieldName);
            if (_values.TryGetValue(fieldName, out var value))
                return (T)value;
            if (field.ContainerType == ContainerType.Array)
                return (T)Activator.CreateInstance(typeof(List<>).MakeGenericType(field.ValueType));
            if (field.ContainerType == ContainerType.Map)
                return (T)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(field.KeyType, field.ValueType));
            // Like the host's, a text field that was never set reads as empty text.
            if (field.ValueType == typeof(string))
                return (T)(object)string.Empty;
            return default(T);
        }

        public T Get<T>(Field field) => Get<T>(field.FieldName);

        public T Get<T>(Field field, DisplayUnitType displayUnitType) => Get<T>(field.FieldName);

        public T Get<T>(Field field, ForgeTypeId unitTypeId) => Get<T>(field.FieldName);

        public T Get<T>(string fieldName, DisplayUnitType displayUnitType) => Get<T>(fieldName);

        /// <summary>Values are kept in the unit they are set in; a caller that reads in the unit it wrote gets the value back.</summary>
        public T Get<T>(string fieldName, ForgeTypeId unitTypeId) => Get<T>(fieldName);

        private Field GetFieldOrThrow(string fieldName)
        {
            var field = Schema?.GetField(fieldName);
            if (field == null)
                throw new Autodesk.Revit.Exceptions.ArgumentException($"The schema has no field named {fieldName}.");
            return field;
        }

        public bool IsValid() => Schema != null;

        public bool IsValidObject => true;

        public Schema Schema { get; }

        public Guid SchemaGUID => Schema?.GUID ?? Guid.Empty;

        public void Set<T>(string fieldName, T value)
        {
            GetFieldOrThrow(fieldName);
            _values[fieldName] = value;
        }

        public void Set<T>(string fieldName, T value, DisplayUnitType displayUnitType) => Set(fieldName, value);

        public void Set<T>(string fieldName, T value, ForgeTypeId unitTypeId) => Set(fieldName, value);

        public void Set<T>(Field field, T value) => Set(field.FieldName, value);

        public void Set<T>(Field field, T value, DisplayUnitType displayUnitType) => Set(field.FieldName, value);

        public void Set<T>(Field field, T value, ForgeTypeId unitTypeId) => Set(field.FieldName, value);
    }
}
