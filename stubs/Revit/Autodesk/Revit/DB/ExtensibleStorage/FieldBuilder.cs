// Stand-in for the host (Revit API): describes one field while its schema is being built.
using System;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class FieldBuilder
    {
        private readonly ContainerType _containerType;
        private readonly Type _keyType;
        private readonly string _name;
        private ForgeTypeId _spec = new ForgeTypeId();
        private Guid _subSchemaGuid = Guid.Empty;
        private readonly Type _valueType;

        internal FieldBuilder(string name, ContainerType containerType, Type keyType, Type valueType)
        {
            _name = name;
            _containerType = containerType;
            _keyType = keyType;
            _valueType = valueType;
        }

        internal Field Finish() => new Field(_name, _containerType, _keyType, _valueType, _spec, _subSchemaGuid);

        public bool NeedsSubSchemaGUID() => _valueType == typeof(Entity);

        /// <summary>Floating-point and vector values carry units; the other value types don't.</summary>
        public bool NeedsUnits() => _valueType == typeof(double) || _valueType == typeof(float) || _valueType == typeof(XYZ) || _valueType == typeof(UV);

        public FieldBuilder SetDocumentation(string documentation) => this;

        public FieldBuilder SetSpec(ForgeTypeId specTypeId)
        {
            _spec = specTypeId;
            return this;
        }

        /// <summary>The units of a field before specs replaced them: a length field gets the length spec.</summary>
        public FieldBuilder SetUnitType(UnitType unitType)
        {
            _spec = unitType == UnitType.UT_Length ? SpecTypeId.Length : new ForgeTypeId();
            return this;
        }

        public FieldBuilder SetSubSchemaGUID(Guid guid)
        {
            _subSchemaGuid = guid;
            return this;
        }
    }
}
