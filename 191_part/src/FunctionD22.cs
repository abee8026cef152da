/*
 * Reads the length format options of a Revit Units object and maps them onto the program's own
 * enums: the display unit, the display symbol and the rounding accuracy. Each method queries the
 * length FormatOptions on its own, so they share no state and can be called in any order.
 */
using Autodesk.Revit.DB;
using EnumsD;

public class FunctionD22
{
	#region Methods

	public static CurrentLengthUnit GetCurrentUnitForLength(Units units)
	{
		// Meters is the fallback, returned for any unit type not matched by the chain below.
		var result = CurrentLengthUnit.Meters;

		// Units are matched by comparing the TypeId strings of the ForgeTypeId values.
		var typeId = units.GetFormatOptions(SpecTypeId.Length).GetUnitTypeId();

		if (typeId.TypeId == UnitTypeId.Centimeters.TypeId)
			result = CurrentLengthUnit.Centimeters;
		else if (typeId.TypeId == UnitTypeId.Decimeters.TypeId)
			result = CurrentLengthUnit.Decimeters;
		else if (typeId.TypeId == UnitTypeId.Feet.TypeId)
			result = CurrentLengthUnit.Feet;
		else if (typeId.TypeId == UnitTypeId.Inches.TypeId)
			result = CurrentLengthUnit.Inches;
		else if (typeId.TypeId == UnitTypeId.Meters.TypeId)
			result = CurrentLengthUnit.Meters;
		else if (typeId.TypeId == UnitTypeId.Millimeters.TypeId)
			result = CurrentLengthUnit.Millimeters;
		else if (typeId.TypeId == UnitTypeId.UsSurveyFeet.TypeId)
			result = CurrentLengthUnit.UsfSurveyFeet;
		else if (typeId.TypeId == UnitTypeId.FeetFractionalInches.TypeId)
			result = CurrentLengthUnit.FeetFractionalInches;
		else if (typeId.TypeId == UnitTypeId.FractionalInches.TypeId)
			result = CurrentLengthUnit.FractionalInches;
		else if (typeId.TypeId == UnitTypeId.MetersCentimeters.TypeId)
			result = CurrentLengthUnit.MetersCentimeters;

		return result;
	}

	public static CurrentUnitSymbol GetCurrentUnitSymbolForLength(Units units)
	{
		// None is returned for any symbol not matched by the chain below.
		var result = CurrentUnitSymbol.None;

		var symbolId = units.GetFormatOptions(SpecTypeId.Length).GetSymbolTypeId();

		// Feet has three symbol variants (single quote, ft, lf), so they stay distinct enum
		// members.
		if (symbolId.TypeId == SymbolTypeId.Meter.TypeId)
			result = CurrentUnitSymbol.Meter;
		else if (symbolId.TypeId == SymbolTypeId.Cm.TypeId)
			result = CurrentUnitSymbol.Centimeter;
		else if (symbolId.TypeId == SymbolTypeId.Mm.TypeId)
			result = CurrentUnitSymbol.Millimeter;
		else if (symbolId.TypeId == SymbolTypeId.Dm.TypeId)
			result = CurrentUnitSymbol.Decimeter;
		else if (symbolId.TypeId == SymbolTypeId.FootSingleQuote.TypeId)
			result = CurrentUnitSymbol.SingleQuote;
		else if (symbolId.TypeId == SymbolTypeId.Ft.TypeId)
			result = CurrentUnitSymbol.Ft;
		else if (symbolId.TypeId == SymbolTypeId.Lf.TypeId)
			result = CurrentUnitSymbol.Lf;
		else if (symbolId.TypeId == SymbolTypeId.In.TypeId)
			result = CurrentUnitSymbol.In;
		else if (symbolId.TypeId == SymbolTypeId.InchDoubleQuote.TypeId)
			result = CurrentUnitSymbol.DoubleQuote;
		else if (symbolId.TypeId == SymbolTypeId.Usft.TypeId)
			result = CurrentUnitSymbol.Usft;

		return result;
	}

	/// <summary>
	/// Returns the length format's Accuracy value as is, without converting it.
	/// </summary>
	public static double GetCurrentUnitAccuracy(Units units)
	{
		return units.GetFormatOptions(SpecTypeId.Length).Accuracy;
	}

	#endregion
}
