// Stand-in for the host (Revit API): a project's display units settings (length is set from the start; other specs once set).
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class Units
    {
        private readonly Dictionary<string, FormatOptions> _formats = new Dictionary<string, FormatOptions> { [SpecTypeId.Length.TypeId] = new FormatOptions(UnitTypeId.Feet, 1.0 / 256) };

        /// <summary>Stand-in only: the units a new document starts with (lengths in feet).</summary>
        internal Units() { }

        /// <summary>Lengths in feet for the imperial system, in millimetres for the metric one.</summary>
        public Units(UnitSystem unitSystem)
        {
            if (unitSystem == UnitSystem.Metric)
                _formats[SpecTypeId.Length.TypeId] = new FormatOptions(UnitTypeId.Millimeters, 1);
        }

        public DecimalSymbol DecimalSymbol { get; set; } = DecimalSymbol.Dot;

        public FormatOptions GetFormatOptions(ForgeTypeId specTypeId) => specTypeId != null && _formats.TryGetValue(specTypeId.TypeId, out FormatOptions format) ? format.Copy() : throw new Autodesk.Revit.Exceptions.ArgumentException("The spec has no format options.");

        public FormatOptions GetFormatOptions(UnitType unitType) => GetFormatOptions(UnitUtils.ToSpecTypeId(unitType));

        public void SetFormatOptions(ForgeTypeId specTypeId, FormatOptions options) => _formats[specTypeId.TypeId] = options.Copy();

        public void SetFormatOptions(UnitType unitType, FormatOptions options) => SetFormatOptions(UnitUtils.ToSpecTypeId(unitType), options);
    }
}
