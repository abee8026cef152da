/*
 * Static helpers over the Revit unit API. Callers pass a unit kind as an int, which is cast to
 * InternalUnitType and mapped to a UnitType through a fresh UnitTypesMapper on each call. That
 * UnitType selects the document's FormatOptions, which then drive conversion between internal and
 * display values, parsing and formatting. ChangeTextToExternalUnitFormat changes the accuracy of
 * the caller's Units while it works and resets that accuracy before returning. The length queries
 * at the end read the length spec through the ForgeTypeId classes (SpecTypeId, UnitTypeId,
 * SymbolTypeId), and two methods hand face and topography work to NordeZa tools.
 */
using ValidatorForBigValues.Enums;
using clLengthUnit = ValidatorForBigValues.Modules.clLengthUnit;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

public class clFunction21
{
    public clFunction21()
        : base()
    {
    }

    /// <summary>
    /// Converts a Revit internal value into the display units the document uses for that unit kind;
    /// for length, whose internal unit is the foot, 1.0 becomes 304.8 when the document shows
    /// millimetres.
    /// </summary>
    public static double ConvertFromInternalUnits(Document doc, double val, int intType = 0)
    {
        var myUnits = (InternalUnitType)intType;
        var units = doc.GetUnits();
        var format = units.GetFormatOptions(GetUnitType(myUnits));
        var converted = UnitUtils.ConvertFromInternalUnits(val, format.DisplayUnits);
        return converted;
    }

    /// <summary>
    /// Inverse of ConvertFromInternalUnits: a value typed in the document's display units is turned
    /// back into internal units, so 304.8 with millimetres shown gives 1.0.
    /// </summary>
    public static double ConvertToInternalUnits(Document doc, double val, int intType = 0)
    {
        var myUnits = (InternalUnitType)intType;
        var units = doc.GetUnits();
        var format = units.GetFormatOptions(GetUnitType(myUnits));
        var converted = UnitUtils.ConvertToInternalUnits(val, format.DisplayUnits);
        return converted;
    }

    /// <summary>
    /// Wraps the name of the document's length DisplayUnitType enum value, as text, in a
    /// clLengthUnit.
    /// </summary>
    public static clLengthUnit GetLengthDisplayUnits(Units u)
    {
        var format = u.GetFormatOptions(UnitType.UT_Length);
        return new clLengthUnit(format.DisplayUnits.ToString());
    }

    /// <summary>
    /// Both clLengthUnit values are turned by ToR21Format into DisplayUnitType values, and
    /// UnitUtils.Convert does the arithmetic between them.
    /// </summary>
    public static double Convert(double value, clLengthUnit currentDisplayUnit, clLengthUnit desiredDisplayUnit)
    {
        return UnitUtils.Convert(value, (DisplayUnitType)currentDisplayUnit.ToR21Format(), (DisplayUnitType)desiredDisplayUnit.ToR21Format());
    }

    /// <summary>
    /// Reparses user text and formats it again in the document's units, raising accuracy enough to
    /// keep the decimals the user typed; null text comes back as it is, and text that cannot be
    /// parsed comes back unchanged.
    /// </summary>
    public static string ChangeTextToExternalUnitFormat(string text, Units units, int intType)
    {
        string returnValue = default;
        var myUnits = (InternalUnitType)intType;
        if (Information.IsNothing(text))
        {
            returnValue = text;
        }
        else
        {
            // Only the first space-separated token is read, so "12.345 m" gives ["12","345"] and
            // three decimals, which selects an accuracy of 0.001.
            var mySplit = text.Split(' ')[0].Split('.');
            FormatOptions currentOptions;
            currentOptions = units.GetFormatOptions(GetUnitType(myUnits));
            var originalAccurracy = currentOptions.Accuracy;
            // With no dot in the token this stays 1000, which changes the accuracy only when the
            // current accuracy is coarser than 1000.
            var smallestDivision = 1000d;
            if (mySplit.Length > 1)
            {
                switch (mySplit[1].Length)
                {
                    case 1:
                        {
                            smallestDivision = 0.1;
                            break;
                        }

                    case 2:
                        {
                            smallestDivision = 0.01;
                            break;
                        }

                    case 3:
                        {
                            smallestDivision = 0.001;
                            break;
                        }

                    case 4:
                        {
                            smallestDivision = 0.0001;
                            break;
                        }

                    case 5:
                        {
                            smallestDivision = 0.00001;
                            break;
                        }
                    // Six or more decimals are capped at 0.00001.
                    default:
                        {
                            smallestDivision = 0.00001;
                            break;
                        }
                }
            }

            // Accuracy is only ever made finer here, never coarser, and the original is kept so
            // that it can be restored afterwards.
            if (smallestDivision < originalAccurracy)
            {
                currentOptions.Accuracy = smallestDivision;
                units.SetFormatOptions(GetUnitType(myUnits), currentOptions);
            }

            // Passes the original accuracy, so if zero formatted with its symbol contains "m" or
            // "M", the accuracy raised above is undone before parsing.
            currentOptions = SetDefaultUnitSymbolForLength(ref units, myUnits, originalAccurracy, currentOptions);
            double geomValue;
            // The whole text, suffix included, is parsed against the possibly adjusted Units.
            if (UnitFormatUtils.TryParse(units, GetUnitType(myUnits), text, out geomValue))
            {
                // Formatted Value Options
                var formatValueOpt = CreateFormatValueOptions(units, myUnits);
                var formattedValue = UnitFormatUtils.Format(units, GetUnitType(myUnits), geomValue, false, true, formatValueOpt);
                // Resets the accuracy on both branches, so the caller's Units leaves with the
                // accuracy it came in with.
                currentOptions.Accuracy = originalAccurracy;
                units.SetFormatOptions(GetUnitType(myUnits), currentOptions);
                returnValue = formattedValue;
            }
            else
            {
                currentOptions.Accuracy = originalAccurracy;
                units.SetFormatOptions(GetUnitType(myUnits), currentOptions);
                returnValue = text;
            }
        }

        return returnValue;
    }

    /// <summary>
    /// Formats zero with the unit's current options; when that text contains "M" or "m", it writes
    /// the given accuracy back into the Units and returns the updated options, otherwise the
    /// options come back untouched.
    /// </summary>
    private static FormatOptions SetDefaultUnitSymbolForLength(ref Units u, InternalUnitType myUnits, double smallestDivision, FormatOptions currentOptions)
    {
        var mUnitType = GetUnitType(myUnits);
        var formatValueOpt = CreateFormatValueOptions(u, myUnits);
        double fakeValue = default;
        var filteredValue = UnitFormatUtils.Format(u, mUnitType, fakeValue, true, formatValueOpt);
        if (filteredValue.Contains("M") || filteredValue.Contains("m"))
        {
            currentOptions.Accuracy = smallestDivision;
            u.SetFormatOptions(mUnitType, currentOptions);
        }

        return currentOptions;
    }

    /// <summary>
    /// Starts with no appended symbol; only when the unit has no symbol set and more than one valid
    /// symbol exists does it pick the second valid symbol (index 1) and turn appending on.
    /// </summary>
    private static FormatValueOptions CreateFormatValueOptions(Units u, InternalUnitType myUnits)
    {
        var returnValue = new FormatValueOptions();
        returnValue.AppendUnitSymbol = false;
        var currentOptions = u.GetFormatOptions(GetUnitType(myUnits));
        if (currentOptions.UnitSymbol == UnitSymbolType.UST_NONE)
        {
            var validUnitSymbols = FormatOptions.GetValidUnitSymbols(currentOptions.DisplayUnits);
            if (!Information.IsNothing(validUnitSymbols) && validUnitSymbols.Count > 1)
            {
                currentOptions.UnitSymbol = validUnitSymbols[1];
                returnValue.AppendUnitSymbol = true;
            }
        }

        returnValue.SetFormatOptions(currentOptions);
        return returnValue;
    }

    /// <summary>
    /// Builds a new mapper, with its tables, on every call; unmapped kinds give UT_Undefined.
    /// </summary>
    public static UnitType GetUnitType(InternalUnitType myUnits)
    {
        return new UnitTypesMapper().GetUnitType(myUnits);
    }

    /// <summary>
    /// Null text sets value to 0 and returns false without calling Revit; any other text goes
    /// straight to UnitFormatUtils.TryParse.
    /// </summary>
    public static bool TryParse(string text, Units units, int intType, ref double value)
    {
        bool returnValue = default;
        var myUnits = (InternalUnitType)intType;
        if (Information.IsNothing(text))
        {
            value = default;
            returnValue = false;
        }
        else
        {
            returnValue = UnitFormatUtils.TryParse(units, GetUnitType(myUnits), text, out value);
        }

        return returnValue;
    }

    /// <summary>
    /// Without an accuracy the document's own format options apply; with one, for example 0.01,
    /// that accuracy replaces the unit's accuracy only for this call.
    /// </summary>
    public static string Format(Units units, int intType, double value, double? accuracy = default(double?))
    {
        string returnValue = default;
        var myUnits = (InternalUnitType)intType;
        if (accuracy == default(double?))
        {
            returnValue = UnitFormatUtils.Format(units, GetUnitType(myUnits), value, false, true);
        }
        else
        {
            returnValue = CreateStringExternalUnitOption(units, myUnits, value, accuracy.Value);
        }

        return returnValue;
    }

    private static string CreateStringExternalUnitOption(Units u, InternalUnitType myUnits, double value, double userAccuracy)
    {
        var formatValueOpt = CreateFormatValueOptions(u, myUnits, userAccuracy);
        return UnitFormatUtils.Format(u, GetUnitType(myUnits), value, false, true, formatValueOpt);
    }

    /// <summary>
    /// Copies the unit's current options with the user's accuracy in place; unlike the other
    /// overload, it never changes the unit symbol.
    /// </summary>
    private static FormatValueOptions CreateFormatValueOptions(Units u, InternalUnitType myUnits, double userAccuracy)
    {
        var currentOptions = u.GetFormatOptions(GetUnitType(myUnits));
        currentOptions.Accuracy = userAccuracy;
        var returnValue = new FormatValueOptions();
        returnValue.SetFormatOptions(currentOptions);
        return returnValue;
    }

    /// <summary>
    /// Forwards directly to the NordeZa topography tool.
    /// </summary>
    public static TopographySurface TopoFromFaces(Document doc, List<Face> faces, double levelOfAccuracy)
    {
        return NordeZa.TopographyTools.TopoCreationTools.TopoFromFaces.Create(doc, faces, levelOfAccuracy);
    }

    public static object GetTopFaces(Element el, Options op, Transform trans)
    {
        return NordeZa.GeometryTools.FaceTools.FaceAnalyser.GetTopFaces(el, op, trans);
    }

    /// <summary>
    /// Maps the parameter definition's UnitType back to InternalUnitType, giving Undefined for unit
    /// types outside the mapper's table.
    /// </summary>
    public static InternalUnitType GetInternalUnitType(Autodesk.Revit.DB.Parameter parameter)
    {
        return new UnitTypesMapper().GetInternalUnitType(parameter.Definition.UnitType);
    }

    public static InternalUnitType GetInternalUnitType(Autodesk.Revit.DB.Definition definition)
    {
        return new UnitTypesMapper().GetInternalUnitType(definition.UnitType);
    }

    /// <summary>
    /// Compares the length unit's TypeId strings, with null treated as empty on both sides; a unit
    /// that matches none of the listed ones is reported as Meters.
    /// </summary>
    public static CurrentLengthUnit GetCurrentUnitForLength(Units units)
    {
        CurrentLengthUnit returnValue = default;
        var currentUnit = units.GetFormatOptions(SpecTypeId.Length).GetUnitTypeId().TypeId;
        if ((currentUnit ?? "") == (UnitTypeId.Centimeters.TypeId ?? ""))
        {
            returnValue = CurrentLengthUnit.Centimeters;
        }
        else if ((currentUnit ?? "") == (UnitTypeId.Decimeters.TypeId ?? ""))
        {
            returnValue = CurrentLengthUnit.Decimeters;
        }
        else if ((currentUnit ?? "") == (UnitTypeId.Feet.TypeId ?? ""))
        {
            returnValue = CurrentLengthUnit.Feet;
        }
        else if ((currentUnit ?? "") == (UnitTypeId.Inches.TypeId ?? ""))
        {
            returnValue = CurrentLengthUnit.Inches;
        }
        else if ((currentUnit ?? "") == (UnitTypeId.Meters.TypeId ?? ""))
        {
            returnValue = CurrentLengthUnit.Meters;
        }
        else if ((currentUnit ?? "") == (UnitTypeId.Millimeters.TypeId ?? ""))
        {
            returnValue = CurrentLengthUnit.Millimeters;
        }
        else if ((currentUnit ?? "") == (UnitTypeId.UsSurveyFeet.TypeId ?? ""))
        {
            returnValue = CurrentLengthUnit.USStandartFeet_US_Foot;
        }
        else if ((currentUnit ?? "") == (UnitTypeId.FeetFractionalInches.TypeId ?? ""))
        {
            returnValue = CurrentLengthUnit.PoundsAndFractionalInches_Foot_Inch;
        }
        else if ((currentUnit ?? "") == (UnitTypeId.FractionalInches.TypeId ?? ""))
        {
            returnValue = CurrentLengthUnit.FractionalInches_Inch;
        }
        else if ((currentUnit ?? "") == (UnitTypeId.MetersCentimeters.TypeId ?? ""))
        {
            returnValue = CurrentLengthUnit.MetersAndCentimeters;
        }
        else
        {
            returnValue = CurrentLengthUnit.Meters;
        }

        return returnValue;
    }

    /// <summary>
    /// Metric symbols and the US survey foot symbol all map to None; a symbol outside the list
    /// returns the enum's default value.
    /// </summary>
    public static CurrentUnitSymbol GetCurrentUnitSymbolForLength(Units units)
    {
        CurrentUnitSymbol returnValue = default;
        var currentUnitSymbol = units.GetFormatOptions(SpecTypeId.Length).GetSymbolTypeId().TypeId;
        if ((currentUnitSymbol ?? "") == (SymbolTypeId.Meter.TypeId ?? ""))
        {
            returnValue = CurrentUnitSymbol.None;
        }
        else if ((currentUnitSymbol ?? "") == (SymbolTypeId.Cm.TypeId ?? ""))
        {
            returnValue = CurrentUnitSymbol.None;
        }
        else if ((currentUnitSymbol ?? "") == (SymbolTypeId.Mm.TypeId ?? ""))
        {
            returnValue = CurrentUnitSymbol.None;
        }
        else if ((currentUnitSymbol ?? "") == (SymbolTypeId.Dm.TypeId ?? ""))
        {
            returnValue = CurrentUnitSymbol.None;
        }
        else if ((currentUnitSymbol ?? "") == (SymbolTypeId.FootSingleQuote.TypeId ?? ""))
        {
            returnValue = CurrentUnitSymbol.FeetFOOT;
        }
        else if ((currentUnitSymbol ?? "") == (SymbolTypeId.Ft.TypeId ?? ""))
        {
            returnValue = CurrentUnitSymbol.Feetft;
        }
        else if ((currentUnitSymbol ?? "") == (SymbolTypeId.Lf.TypeId ?? ""))
        {
            returnValue = CurrentUnitSymbol.FeetLF;
        }
        else if ((currentUnitSymbol ?? "") == (SymbolTypeId.In.TypeId ?? ""))
        {
            returnValue = CurrentUnitSymbol.Inchin;
        }
        else if ((currentUnitSymbol ?? "") == (SymbolTypeId.InchDoubleQuote.TypeId ?? ""))
        {
            returnValue = CurrentUnitSymbol.Inchpo;
        }
        else if ((currentUnitSymbol ?? "") == (SymbolTypeId.Usft.TypeId ?? ""))
        {
            returnValue = CurrentUnitSymbol.None;
        }
        else
        {
            returnValue = default;
        }

        return returnValue;
    }

    /// <summary>
    /// Returns the rounding step of the length format options.
    /// </summary>
    public static double GetCurrentUnitAccuracy(Units units)
    {
        return units.GetFormatOptions(SpecTypeId.Length).Accuracy;
    }
}
