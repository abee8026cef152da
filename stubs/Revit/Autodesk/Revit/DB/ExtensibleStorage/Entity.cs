// Stand-in for the host (Revit API): the data of one schema that an element holds: one value per field.
using System.Collections.Generic;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class Entity
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public Entity() { }

        public Entity(Schema schema)
        {
            Schema = schema;
        }

        internal Entity Copy()
        {
            var copy = new Entity(Schema);
            foreach (var pair in _values)
                copy._values[pair.Key] = pair.Value;
            return copy;
        }

        public T Get<T>(Field field) => Get<T>(field?.FieldName);

        public T Get<T>(string fieldName)
        {
            if (Schema == null || Schema.GetField(fieldName) == null)
                throw new Autodesk.Revit.Exceptions.ArgumentException($"No field named {fieldName} in the entity's schema.");
            if (_values.TryGetValue(fieldName, out var value))
                return (T)value;
            if (typeof(T) == typeof(string))
                return (T)(object)string.Empty;
            if (typeof(T) == typeof(ElementId))
                return (T)(object)ElementId.InvalidElementId;
            if (typeof(T) == typeof(IList<ElementId>))
                return (T)(object)new List<ElementId>();
            return default(T);
        }

        public bool IsValid() => Schema != null;

        public Schema Schema { get; }

        public void Set<T>(Field field, T value) => Set(field?.FieldName, value);

        public void Set<T>(string fieldName, T value)
        {
            var field = Schema?.GetField(fieldName);
            if (field == null)
                throw new Autodesk.Revit.Exceptions.ArgumentException($"No field named {fieldName} in the entity's schema.");
            if (value != null && !(field.IsArray ? typeof(IList<>).MakeGenericType(field.ValueType) : field.ValueType).IsInstanceOfType(value))
                throw new Autodesk.Revit.Exceptions.ArgumentException($"The field {fieldName} does not hold values of type {typeof(T).Name}.");
            _values[fieldName] = value;
        }
    }
}
