// Stand-in for the host (Revit API): a field of a schema: its name and value type.
using System;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class Field
    {
        internal Field(string fieldName, Type valueType, bool isArray)
        {
            FieldName = fieldName;
            ValueType = valueType;
            IsArray = isArray;
        }

        public string FieldName { get; }

        public bool IsArray { get; }

        public Schema Schema { get; internal set; }

        public Type ValueType { get; }
    }
}
