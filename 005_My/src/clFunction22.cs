/*
 * Converts, parses and formats values by the unit settings of a Revit Document or Units object,
 * with the unit category given as an int cast to InternalUnitType. Most methods map that enum to a
 * ForgeTypeId through GetSpecTypeId, read the FormatOptions for that spec, and hand the work to
 * UnitUtils or UnitFormatUtils. ChangeTextToExternalUnitFormat writes a finer accuracy into the
 * caller's Units, parses and reformats the text, and then writes the original accuracy back, so
 * that Units object is changed while the call runs. The other members read the current length
 * unit, symbol and accuracy, or pass topography requests to NordeZa helpers.
 */
using ValidatorForBigValues.Enums;
using clLengthUnit = ValidatorForBigValues.Modules.clLengthUnit;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;

public class clFunction22
{
    /// <summary>
    /// Converts from Revit internal units into the unit the project displays for the spec. intType
    /// defaults to 0, which is Length, so with a millimeter project an internal value of 1 (one
    /// foot) gives 304.8.
    /// </summary>
    public static double ConvertFromInternalUnits(Document doc, double val, int intType = 0)
    {
        var myUnit = (InternalUnitType)intType;
        var units = doc.GetUnits();
        var frOpts = units.GetFormatOptions(GetSpecTypeId(myUnit));
        var revitUnit = frOpts.GetUnitTypeId();
        return UnitUtils.ConvertFromInternalUnits(val, revitUnit);
    }

    /// <summary>
    /// Uses the same unit lookup as ConvertFromInternalUnits, so a round trip through both returns
    /// the starting value within floating-point error.
    /// </summary>
    public static double ConvertToInternalUnits(Document doc, double val, int intType = 0)
    {
        var myUnit = (InternalUnitType)intType;
        var units = doc.GetUnits();
        var frOpts = units.GetFormatOptions(GetSpecTypeId(myUnit));
        var revitUnit = frOpts.GetUnitTypeId();
        return UnitUtils.ConvertToInternalUnits(val, revitUnit);
    }

    /// <summary>
    ///     Use this function to convert a custom length value from one length unit type to another length unit type.
    /// </summary>
    /// <param name="value">The custom length value.</param>
    /// <param name="currentDisplayUnit">Current LengthUnit</param>
    /// <param name="desiredDisplayUnit">Decired LengthUnit</param>
    public static double Convert(double value, clLengthUnit currentDisplayUnit, clLengthUnit desiredDisplayUnit)
    {
        // Both units pass through ToR22Format before conversion; no document settings are involved
        // here.
        return UnitUtils.Convert(value, currentDisplayUnit.ToR22Format(), desiredDisplayUnit.ToR22Format());
    }

    /// <summary>
    /// Builds a clLengthUnit from the type catalog string of the Length unit currently set in the
    /// given Units.
    /// </summary>
    public static clLengthUnit GetLengthDisplayUnits(Units u)
    {
        var frOpts = u.GetFormatOptions(SpecTypeId.Length);

        var unitType = frOpts.GetUnitTypeId();
        var catalogString = UnitUtils.GetTypeCatalogStringForUnit(unitType);
        return new clLengthUnit(catalogString);
    }

    /// <summary>
    /// Returns null text unchanged. Text that cannot be parsed is also returned unchanged.
    /// </summary>
    public static string ChangeTextToExternalUnitFormat(string text, Units units, int intType)
    {
        if (Microsoft.VisualBasic.Information.IsNothing(text))
        {
            return text;
        }

        var myResult = text;
        var myUnit = (InternalUnitType)intType;
        // Starts at 1000, so text without a '.' (for example "240") never passes the check below
        // unless the current accuracy is coarser than 1000.
        double myRound = 1000;
        // Only the part before the first space is inspected, and only '.' counts as a decimal
        // separator. For example, "12.345 mm" becomes "12.345", which splits into "12" and "345",
        // giving 3 decimals and 0.001.
        var myText = text.Split(' ')[0];
        var myParts = myText.Split('.');
        var frOpts = units.GetFormatOptions(GetSpecTypeId(myUnit));
        var curAccu = frOpts.Accuracy;

        if (myParts.Length > 1)
        {
            //Search how accurate we have to be.
            switch (myParts[1].Length)
            {
                case 1:
                    myRound = 0.1;
                    break;
                case 2:
                    myRound = 0.01;
                    break;
                case 3:
                    myRound = 0.001;
                    break;
                case 4:
                    myRound = 0.0001;
                    break;
                case 5:
                    myRound = 0.00001;
                    break;
                // Covers more than five decimals and also a trailing dot such as "12.", whose
                // empty fraction has length 0.
                default:
                    myRound = 0.00001;
                    break;
            }
        }

        // Accuracy is only made finer, never coarser. With a current accuracy of 0.01 and
        // "12.345", 0.001 is applied. With "12.3", 0.1 is not smaller, so nothing changes.
        if (myRound < curAccu)
        {
            //Set a higher Accuracy for Import of a value that has more decimals.
            //Better Acurracy is important if value is entered as formula like 240/2,54
            //Entering 240/2,54 with default acuracy (0.01) would get 94.49
            //But 94.488976377953 would be a better value.
            frOpts.Accuracy = myRound;
            // Written into units so that the following TryParse and Format calls see the finer
            // accuracy.
            units.SetFormatOptions(GetSpecTypeId(myUnit), frOpts);
        }

        //Fix some special Modules of Length
        frOpts = RestoreAccuracyForSpecialFormats(ref units, myUnit, curAccu, frOpts);

        //text might be empty or not convertible, e.g. ", , , , ," in this case use the original text
        if (UnitFormatUtils.TryParse(units, GetSpecTypeId(myUnit), text, out var tmpVal))
        {
            // Built after the accuracy changes, so the formatting carries whatever accuracy is now
            // stored in units.
            var formatting = GetFormatValueOptions(units, myUnit);
            myResult = UnitFormatUtils.Format(units, GetSpecTypeId(myUnit), tmpVal, true, formatting);

            // Puts the original accuracy back into the caller's Units after formatting.
            frOpts.Accuracy = curAccu;
            units.SetFormatOptions(GetSpecTypeId(myUnit), frOpts);
        }
        else
        {
            // The failure path restores the same way, so units ends with curAccu in both branches.
            frOpts.Accuracy = curAccu;
            units.SetFormatOptions(GetSpecTypeId(myUnit), frOpts);
            myResult = text;
        }


        return myResult;
    }

    /// <summary>
    /// Omits the unit symbol by default. It appends one only when the spec's symbol id is empty and
    /// more than one valid symbol exists. This method does not call SetFormatOptions on units.
    /// </summary>
    private static FormatValueOptions GetFormatValueOptions(Units units, InternalUnitType unitType)
    {
        var myRes = new FormatValueOptions();
        myRes.AppendUnitSymbol = false;
        var curUnit = units.GetFormatOptions(GetSpecTypeId(unitType));
        if (string.Compare(curUnit.GetSymbolTypeId().TypeId, string.Empty) == 0)
        {
            var liste = curUnit.GetValidSymbols();
            if (!Microsoft.VisualBasic.Information.IsNothing(liste))
            {
                if (liste.Count > 1)
                {
                    // Picks the second valid symbol, skipping the first entry of the list.
                    curUnit.SetSymbolTypeId(liste[1]);
                    myRes.AppendUnitSymbol = true;
                }
            }
        }

        myRes.SetFormatOptions(curUnit);
        return myRes;
    }


    /// <summary>
    /// Restores the given accuracy if the formatted zero value contains one of the special markers.
    /// </summary>
    /// <param name="units"></param>
    /// <param name="unitType"></param>
    /// <param name="accuracy"></param>
    /// <param name="formatOptions"></param>
    private static FormatOptions RestoreAccuracyForSpecialFormats(ref Units units, InternalUnitType unitType, double accuracy, FormatOptions formatOptions)
    {
        var myUnitType = GetSpecTypeId(unitType);
        var frValOpts = GetFormatValueOptions(units, unitType);
        double myVal = 0;
        var test2 = UnitFormatUtils.Format(units, myUnitType, myVal, true, frValOpts);
        if (test2.Contains(StringTable.ak(1872560119)) || test2.Contains(StringTable.ak(1872560111)))
        {
            formatOptions.Accuracy = accuracy;
            units.SetFormatOptions(myUnitType, formatOptions);
        }

        return formatOptions;
    }

    /// <summary>
    ///     Gets the ForgeTypeId by using the saved MyUnitType.
    /// </summary>
    public static ForgeTypeId GetSpecTypeId(InternalUnitType myUnit)
    {
        // A new mapper is created on every call, and ChangeTextToExternalUnitFormat calls this
        // several times per conversion.
        UnitTypesMapper mapper = new UnitTypesMapper();
        return mapper.GetForgeTypeIdType(myUnit);
    }

    /// <summary>
    /// Null text sets value to 0 and returns false. Otherwise the out argument means value is
    /// overwritten even when parsing fails.
    /// </summary>
    public static bool TryParse(string text, Units units, int intType, ref double value)
    {
        if (Microsoft.VisualBasic.Information.IsNothing(text))
        {
            value = 0;
            return false;
        }

        var myUnit = (InternalUnitType)intType;
        return UnitFormatUtils.TryParse(units, GetSpecTypeId(myUnit), text, out value);
    }

    /// <summary>
    /// Without accuracy, the project's format options are used as they are. With accuracy, only
    /// that setting is overridden for this one call.
    /// </summary>
    public static string Format(Units units, int intType, double value, double? accuracy = null)
    {
        var myUnit = (InternalUnitType)intType;
        if (accuracy == null)
        {
            return UnitFormatUtils.Format(units, GetSpecTypeId(myUnit), value, true);
        }
        else
        {
            return FormatWithAccuracy(units, myUnit, value, accuracy.Value);
        }
    }

    private static string FormatWithAccuracy(Units units, InternalUnitType unitType, double value, double accuracy)
    {
        var frValOpts = GetFormatValueOptions(units, unitType, accuracy);
        return UnitFormatUtils.Format(units, GetSpecTypeId(unitType), value, true, frValOpts);
    }

    /// <summary>
    /// Unlike the two-argument overload, this one leaves symbol settings alone. The changed
    /// accuracy reaches only the returned options, not units.
    /// </summary>
    private static FormatValueOptions GetFormatValueOptions(Units units, InternalUnitType unitType, double accuracy)
    {
        var curUnit = units.GetFormatOptions(GetSpecTypeId(unitType));
        curUnit.Accuracy = accuracy;
        var newValOpts = new FormatValueOptions();
        newValOpts.SetFormatOptions(curUnit);
        return newValOpts;
    }

    /// <summary>
    /// levelOfAccuracy is passed through unchanged.
    /// </summary>
    public static Autodesk.Revit.DB.Architecture.TopographySurface TopoFromFaces(
        Document doc,
        List<Face> faces,
        double levelOfAccuracy
    )
    {
        return NordeZa.TopographyTools.TopoCreationTools.TopoFromFaces.Create(
            doc,
            faces,
            levelOfAccuracy
        );
    }

    /// <summary>
    /// Returns object, so callers must cast the result themselves.
    /// </summary>
    public static object GetTopFaces(Element el, Options op, Transform trans)
    {
        return NordeZa.GeometryTools.FaceTools.FaceAnalyser.GetTopFaces(el, op, trans);
    }

    /// <summary>
    /// Maps the data type of the parameter's definition, using the same mapper as the Definition
    /// overload.
    /// </summary>
    public static InternalUnitType GetInternalUnitType(Parameter parameter)
    {
        var mapper = new UnitTypesMapper();
        return mapper.GetInternalUnitType(parameter.Definition.GetDataType());
    }

    public static InternalUnitType GetInternalUnitType(Definition definition)
    {
        return new UnitTypesMapper().GetInternalUnitType(definition.GetDataType());
    }

    /// <summary>
    /// Compares the Length unit id against ten Revit unit ids in turn. Any other unit falls back to
    /// Meters, so a Meters result does not prove the project uses meters.
    /// </summary>
    public static CurrentLengthUnit GetCurrentUnitForLength(Units units)
    {
        var curCatalogStringInLengthFormat = units.GetFormatOptions(SpecTypeId.Length).GetUnitTypeId().TypeId;
        if (string.Compare(curCatalogStringInLengthFormat, UnitTypeId.Centimeters.TypeId) == 0)
        {
            return CurrentLengthUnit.Centimeters;
        }

        if (string.Compare(curCatalogStringInLengthFormat, UnitTypeId.Decimeters.TypeId) == 0)
        {
            return CurrentLengthUnit.Decimeters;
        }

        if (string.Compare(curCatalogStringInLengthFormat, UnitTypeId.Feet.TypeId) == 0)
        {
            return CurrentLengthUnit.Feet;
        }

        if (string.Compare(curCatalogStringInLengthFormat, UnitTypeId.Inches.TypeId) == 0)
        {
            return CurrentLengthUnit.Inches;
        }

        if (string.Compare(curCatalogStringInLengthFormat, UnitTypeId.Meters.TypeId) == 0)
        {
            return CurrentLengthUnit.Meters;
        }

        if (string.Compare(curCatalogStringInLengthFormat, UnitTypeId.Millimeters.TypeId) == 0)
        {
            return CurrentLengthUnit.Millimeters;
        }

        if (string.Compare(curCatalogStringInLengthFormat, UnitTypeId.UsSurveyFeet.TypeId) == 0)
        {
            return CurrentLengthUnit.USStandartFeet_US_Foot;
        }

        if (string.Compare(curCatalogStringInLengthFormat, UnitTypeId.FeetFractionalInches.TypeId) == 0)
        {
            return CurrentLengthUnit.PoundsAndFractionalInches_Foot_Inch;
        }

        if (string.Compare(curCatalogStringInLengthFormat, UnitTypeId.FractionalInches.TypeId) == 0)
        {
            return CurrentLengthUnit.FractionalInches_Inch;
        }

        if (string.Compare(curCatalogStringInLengthFormat, UnitTypeId.MetersCentimeters.TypeId) == 0)
        {
            return CurrentLengthUnit.MetersAndCentimeters;
        }

        return CurrentLengthUnit.Meters;
    }

    /// <summary>
    /// Metric symbols, Usft, and any unmatched or empty symbol all give None. Only five foot and
    /// inch symbols give a distinct result.
    /// </summary>
    public static CurrentUnitSymbol GetCurrentUnitSymbolForLength(Units units)
    {
        var currentUnitString = units.GetFormatOptions(SpecTypeId.Length).GetSymbolTypeId().TypeId;
        if (string.Compare(currentUnitString, SymbolTypeId.Meter.TypeId) == 0)
        {
            return CurrentUnitSymbol.None;
        }

        if (string.Compare(currentUnitString, SymbolTypeId.Cm.TypeId) == 0)
        {
            return CurrentUnitSymbol.None;
        }

        if (string.Compare(currentUnitString, SymbolTypeId.Mm.TypeId) == 0)
        {
            return CurrentUnitSymbol.None;
        }

        if (string.Compare(currentUnitString, SymbolTypeId.Dm.TypeId) == 0)
        {
            return CurrentUnitSymbol.None;
        }

        if (string.Compare(currentUnitString, SymbolTypeId.FootSingleQuote.TypeId) == 0)
        {
            return CurrentUnitSymbol.FeetFOOT;
        }

        if (string.Compare(currentUnitString, SymbolTypeId.Ft.TypeId) == 0)
        {
            return CurrentUnitSymbol.Feetft;
        }

        if (string.Compare(currentUnitString, SymbolTypeId.Lf.TypeId) == 0)
        {
            return CurrentUnitSymbol.FeetLF;
        }

        if (string.Compare(currentUnitString, SymbolTypeId.In.TypeId) == 0)
        {
            return CurrentUnitSymbol.Inchin;
        }

        if (string.Compare(currentUnitString, SymbolTypeId.InchDoubleQuote.TypeId) == 0)
        {
            return CurrentUnitSymbol.Inchpo;
        }

        if (string.Compare(currentUnitString, SymbolTypeId.Usft.TypeId) == 0)
        {
            return CurrentUnitSymbol.None;
        }

        return CurrentUnitSymbol.None;
    }

    /// <summary>
    /// Reads only the Length spec's accuracy; other specs may differ.
    /// </summary>
    public static double GetCurrentUnitAccuracy(Units units)
    {
        var myFrmOp = units.GetFormatOptions(SpecTypeId.Length);
        return myFrmOp.Accuracy;
    }
}
