// Stand-in for the host (Revit API): a project's display units settings.
namespace Autodesk.Revit.DB
{
    public class Units
    {
        private FormatOptions _length = new FormatOptions(UnitTypeId.Feet, 1.0 / 256);

        public DecimalSymbol DecimalSymbol { get; set; } = DecimalSymbol.Dot;

        public FormatOptions GetFormatOptions(ForgeTypeId specTypeId) => specTypeId?.TypeId == SpecTypeId.Length.TypeId ? _length : throw new Autodesk.Revit.Exceptions.ArgumentException("The spec has no format options.");

        public FormatOptions GetFormatOptions(UnitType unitType) => unitType == UnitType.UT_Length ? _length : throw new Autodesk.Revit.Exceptions.ArgumentException("The unit type has no format options.");
    }
}
