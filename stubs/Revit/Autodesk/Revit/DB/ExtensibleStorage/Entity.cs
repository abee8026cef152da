// Stand-in for the host (Revit API): the data of one schema on an element.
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
        public T Get<T>(Field field) => _values.TryGetValue(field.FieldName, out var value) ? (T)value : default(T);
        public Schema Schema { get; }
        public void Set<T>(Field field, T value)
        {
            if (Schema == null || Schema.GetField(field.FieldName) == null)
                throw new Autodesk.Revit.Exceptions.ArgumentException("The field is not of this entity's schema.");
            _values[field.FieldName] = value;
        }
    }
}
