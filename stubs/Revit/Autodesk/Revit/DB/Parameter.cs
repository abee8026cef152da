// Stand-in for the host (Revit API): a parameter of an element; it stores the value it is set to and returns it.
using System;
using System.Globalization;

namespace Autodesk.Revit.DB
{
    public class Parameter
    {
        private object _value;

        public Parameter(Definition definition, StorageType storageType)
        {
            Definition = definition;
            StorageType = storageType;
        }

        public double AsDouble() => _value is double d ? d : _value is int i ? i : 0.0;

        public ElementId AsElementId() => _value as ElementId ?? ElementId.InvalidElementId;

        public int AsInteger() => _value is int i ? i : 0;

        public string AsString() => _value as string;

        public string AsValueString() => _value is double d ? d.ToString(CultureInfo.CurrentCulture) : _value?.ToString();

        public bool ClearValue()
        {
            if (IsReadOnly)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The parameter is read-only.");
            _value = null;
            return true;
        }
        /// <summary>Stand-in only: a parameter of the same definition holding the same value, for a copied element.</summary>
        internal Parameter Copy() => new Parameter(Definition, StorageType) { _value = _value, GUID = GUID, Id = Id, IsReadOnly = IsReadOnly };

        public Definition Definition { get; }

        /// <summary>The display unit of the parameter's value, before unit ids replaced display units.</summary>
        public DisplayUnitType DisplayUnitType => UnitUtils.ToDisplayUnitType(GetUnitTypeId());

        public Element Element { get; internal set; }

        /// <summary>The unit that the document's units give values of the parameter's spec.</summary>
        public ForgeTypeId GetUnitTypeId() => Element.Document.GetUnits().GetFormatOptions(Definition.GetDataType()).GetUnitTypeId();

        public Guid GUID { get; set; }

        public bool HasValue => _value != null;

        public ElementId Id { get; set; } = ElementId.InvalidElementId;
        public bool IsReadOnly { get; set; }

        public bool IsShared => GUID != Guid.Empty;

        public bool Set(double value) => Store(value, StorageType.Double);

        public bool Set(ElementId value) => Store(value, StorageType.ElementId);

        public bool Set(int value) => Store(value, StorageType.Integer);

        public bool Set(string value) => Store(value, StorageType.String);

        /// <summary>Parses the text as a value in the document's display units of the parameter's spec; false when the parameter holds no number or the text is not one.</summary>
        public bool SetValueString(string valueString)
        {
            if (StorageType != StorageType.Double || Element?.Document == null)
                return false;
            var spec = Definition.GetDataType();
            double value;
            if (UnitUtils.IsMeasurableSpec(spec) ? !UnitFormatUtils.TryParse(Element.Document.GetUnits(), spec, valueString, out value)
                : !double.TryParse(valueString, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                return false;
            return Set(value);
        }

        public bool UserModifiable => !IsReadOnly;

        public StorageType StorageType { get; }

        private bool Store(object value, StorageType storageType)
        {
            if (IsReadOnly || storageType != StorageType)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The parameter is read-only or of another storage type.");
            _value = value;
            return true;
        }
    }
}
