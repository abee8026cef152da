/*
 * Reads the length format options from a Revit Units object and reports them as this program's own
 * enums and values: the display unit, the unit symbol and the rounding accuracy. Each method
 * fetches the UT_Length FormatOptions itself, and two of them cast the Revit enum to int and
 * switch on that number. The methods share no state and can be called in any order.
 */
using System;
using System.Windows.Forms;

using EnumsD;

using Autodesk;
using Autodesk.Revit;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

public class FunctionD21
{
    // 表示当前的长度单位
    [Obsolete]
    public static CurrentLengthUnit GetCurrentUnitForLength(Autodesk.Revit.DB.Units units)
    {
        // Others is the fallback, so any integer not listed below, not only 7 and 8, also returns
        // Others.
        CurrentLengthUnit resultValue = CurrentLengthUnit.Others;
        DisplayUnitType du = units.GetFormatOptions(Autodesk.Revit.DB.UnitType.UT_Length).DisplayUnits;

        // The switch compares raw integers rather than enum members, so the mapping depends on the
        // numeric values of DisplayUnitType; for example, 236 yields Decimeters and 2 yields
        // Millimeters.
        int used = (int)du;

        // Several integers, including 7 and 8, deliberately map to Others, so Others does not
        // identify a single unit.
        switch (used)
        {
            case 1:
                resultValue = CurrentLengthUnit.Centimeters;
                break;
            case 236:
                resultValue = CurrentLengthUnit.Decimeters;
                break;
            case 3:
                resultValue = CurrentLengthUnit.Feet;
                break;
            case 6:
                resultValue = CurrentLengthUnit.Inches;
                break;
            // 默认
            case 0:
                resultValue = CurrentLengthUnit.Meters;
                break;
            case 2:
                resultValue = CurrentLengthUnit.Millimeters;
                break;
            case 4:
                resultValue = CurrentLengthUnit.FeetFractionalInches;
                break;
            case 5:
                resultValue = CurrentLengthUnit.FractionalInches;
                break;
            // 个人尺寸：从层叠的适合下拉列表中选择“自定义”，再指定小数和分数所需的信息。
            case 9:
                resultValue = CurrentLengthUnit.Custom;
                break;
            case 7:     // 建筑尺寸
                resultValue = CurrentLengthUnit.Others;
                break;
            case 8:     // 工程尺寸：采用英尺（和分数英尺）和十进制英尺的英制建筑尺寸
                resultValue = CurrentLengthUnit.Others;
                break;
        }
        return resultValue;
    }

    // 表示当前的长度单位
    [Obsolete]
    public static CurrentUnitSymbol GetCurrentUnitSymbolForLength(Autodesk.Revit.DB.Units units)
    {
        // None is returned for any unlisted symbol value, and it is distinct from UST_None, which
        // is returned only for 301.
        CurrentUnitSymbol resultValue = CurrentUnitSymbol.None;

        // 获取单位符号
        UnitSymbolType us = units.GetFormatOptions(Autodesk.Revit.DB.UnitType.UT_Length).UnitSymbol;
        // The same integer switch is used as for the length unit; for example, 601 yields
        // UST_Feet_ft and 602 yields UST_LineFeet.
        int used = (int)us;

        switch (used)
        {
            case 1:
                resultValue = CurrentUnitSymbol.UST_Apostrophe_Prime_Feet;
                break;
            case 101:
                resultValue = CurrentUnitSymbol.UST_Centimeters_cm;
                break;
            case 201:
                resultValue = CurrentUnitSymbol.UST_Decimeters_dm;
                break;
            case 23601:
                resultValue = CurrentUnitSymbol.UST_SingleQuote_Inches;
                break;
            case 302:
                resultValue = CurrentUnitSymbol.UST_Meters_m;
                break;
            case 303:
                resultValue = CurrentUnitSymbol.UST_Millimeters_mm;
                break;
            case 301:
                resultValue = CurrentUnitSymbol.UST_None;
                break;
            case 602:
                resultValue = CurrentUnitSymbol.UST_LineFeet;
                break;
            case 601:
                resultValue = CurrentUnitSymbol.UST_Feet_ft;
                break;
        }
        return resultValue;
    }

    // 显示CurrentLengthUnit Accuracy
    [Obsolete]
    public static double GetCurrentUnitAccuracy(Autodesk.Revit.DB.Units units)
    {
        // Accuracy is returned as Revit reports it, with no conversion and no mapping to an enum.
        FormatOptions format = units.GetFormatOptions(Autodesk.Revit.DB.UnitType.UT_Length);
        return format.Accuracy;
    }
}
