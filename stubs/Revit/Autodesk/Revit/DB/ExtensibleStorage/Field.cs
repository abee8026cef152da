// Stand-in for the host (Revit API): a field of a schema.
using System;
namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class Field
    {
        public Field(string fieldName, Type valueType)
        {
            FieldName = fieldName;
            ValueType = valueType;
        }
        public string FieldName { get; }
        public Type ValueType { get; }
    }
}
