// Stand-in for the host (Revit API): how values of one spec are shown: the unit, the rounding and the unit symbol.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class FormatOptions
    {
        /// <summary>The unit alone: the rounding starts as the stand-in's document length rounding.</summary>
        public FormatOptions(ForgeTypeId unitTypeId) : this(unitTypeId, 1.0 / 256) { }

        public FormatOptions(ForgeTypeId unitTypeId, double accuracy)
        {
            UnitTypeId = unitTypeId;
            Accuracy = accuracy;
        }

        public double Accuracy { get; set; }

        /// <summary>Stand-in only: a copy, as the host hands out.</summary>
        internal FormatOptions Copy() => new FormatOptions(UnitTypeId, Accuracy) { SymbolId = SymbolId };

        public DisplayUnitType DisplayUnits => UnitUtils.ToDisplayUnitType(UnitTypeId);

        public ForgeTypeId GetSymbolTypeId() => SymbolId;

        public ForgeTypeId GetUnitTypeId() => UnitTypeId;

        /// <summary>No symbol first, then the symbols of the unit.</summary>
        public IList<ForgeTypeId> GetValidSymbols() =>
            new[] { new ForgeTypeId() }.Concat(Autodesk.Revit.DB.SymbolTypeId.Known.Where(k => k.Unit.Equals(UnitTypeId)).Select(k => k.Symbol)).ToList();

        public static IList<UnitSymbolType> GetValidUnitSymbols(DisplayUnitType displayUnits) =>
            new FormatOptions(UnitUtils.ToUnitTypeId(displayUnits), 1).GetValidSymbols().Select(ToUnitSymbolType).ToList();

        public void SetSymbolTypeId(ForgeTypeId symbolTypeId) => SymbolId = symbolTypeId ?? new ForgeTypeId();

        private ForgeTypeId SymbolId { get; set; } = new ForgeTypeId();

        private static UnitSymbolType ToUnitSymbolType(ForgeTypeId symbol) =>
            (UnitSymbolType)Autodesk.Revit.DB.SymbolTypeId.Known.Select(k => k.Symbol).ToList().IndexOf(symbol);

        public UnitSymbolType UnitSymbol
        {
            get => ToUnitSymbolType(SymbolId);
            set => SymbolId = value == UnitSymbolType.UST_NONE ? new ForgeTypeId() : Autodesk.Revit.DB.SymbolTypeId.Known[(int)value].Symbol;
        }

        private ForgeTypeId UnitTypeId { get; }
    }
}
