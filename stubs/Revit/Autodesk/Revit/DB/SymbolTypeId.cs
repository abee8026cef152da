// Stand-in for the host (Revit API): ids of the unit symbols that callers name, with the text each one shows.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public static class SymbolTypeId
    {
        public static ForgeTypeId Cm { get; } = new ForgeTypeId("autodesk.unit.symbol:cm-1.0.1");

        public static ForgeTypeId Dm { get; } = new ForgeTypeId("autodesk.unit.symbol:dm-1.0.1");

        public static ForgeTypeId FootSingleQuote { get; } = new ForgeTypeId("autodesk.unit.symbol:footSingleQuote-1.0.1");

        public static ForgeTypeId Ft { get; } = new ForgeTypeId("autodesk.unit.symbol:ft-1.0.1");

        public static ForgeTypeId In { get; } = new ForgeTypeId("autodesk.unit.symbol:in-1.0.1");

        public static ForgeTypeId InchDoubleQuote { get; } = new ForgeTypeId("autodesk.unit.symbol:inchDoubleQuote-1.0.1");

        /// <summary>Stand-in only: each symbol (in UnitSymbolType order) with its text and its unit.</summary>
        internal static IList<(ForgeTypeId Symbol, string Text, ForgeTypeId Unit)> Known => new List<(ForgeTypeId, string, ForgeTypeId)>
        {
            (Meter, "m", UnitTypeId.Meters), (Cm, "cm", UnitTypeId.Centimeters), (Mm, "mm", UnitTypeId.Millimeters), (Dm, "dm", UnitTypeId.Decimeters),
            (FootSingleQuote, "'", UnitTypeId.Feet), (Ft, "ft", UnitTypeId.Feet), (Lf, "LF", UnitTypeId.Feet),
            (InchDoubleQuote, "\"", UnitTypeId.Inches), (In, "in", UnitTypeId.Inches), (Usft, "USft", UnitTypeId.UsSurveyFeet)
        };

        public static ForgeTypeId Lf { get; } = new ForgeTypeId("autodesk.unit.symbol:lf-1.0.1");

        public static ForgeTypeId Meter { get; } = new ForgeTypeId("autodesk.unit.symbol:meter-1.0.1");

        public static ForgeTypeId Mm { get; } = new ForgeTypeId("autodesk.unit.symbol:mm-1.0.1");

        /// <summary>Stand-in only: the text a symbol shows ("" for none).</summary>
        internal static string Text(ForgeTypeId symbol) => Known.FirstOrDefault(k => k.Symbol.Equals(symbol)).Text ?? string.Empty;

        public static ForgeTypeId Usft { get; } = new ForgeTypeId("autodesk.unit.symbol:usft-1.0.1");
    }
}
