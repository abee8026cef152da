// Stand-in for the host (Revit API): one field of a schema, as its builder described it.
using System;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class Field
    {
        internal Field(string fieldName, ContainerType containerType, Type keyType, Type valueType, ForgeTypeId spec, Guid subSchemaGuid)
        {
            FieldName = fieldName;
            ContainerType = containerType;
            KeyType = keyType;
            ValueType = valueType;
            Spec = spec;
            SubSchemaGUID = subSchemaGuid;
        }

        public ContainerType ContainerType { get; }

        public bool IsValidObject => true; // a field of a schema held in memory stays valid

        public string FieldName { get; }

        public ForgeTypeId GetSpecTypeId() => Spec;

        public Type KeyType { get; }

        private ForgeTypeId Spec { get; }

        public Guid SubSchemaGUID { get; }

        public Type ValueType { get; }
    }
}
