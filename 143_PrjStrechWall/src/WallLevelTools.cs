/*
 * Changes the tops and heights of the selected Revit walls by lengths typed as text.
 * ShiftWallsFromInput parses both inputs in document units and gathers the selected walls. Only
 * when an offset is given and some wall's top offset is read-only does it ask for a level through
 * LevelPickerForm; it then applies both changes wall by wall. While HandleErrors is true, each
 * step catches and logs its exceptions and reports success as a bool, and a false result stops the
 * chain. The two TextBox helpers swap decimal separators between the current culture and '.'.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

internal static class WallLevelTools
{
    /// <summary>
    /// Raw built-in parameter ids; every parameter read and write below goes through these four
    /// constants.
    /// </summary>
    private const BuiltInParameter TopOffsetParameter = (BuiltInParameter)(-1001109);
    private const BuiltInParameter UnconnectedHeightParameter = (BuiltInParameter)(-1001108);
    private const BuiltInParameter BaseOffsetParameter = (BuiltInParameter)(-1001105);
    private const BuiltInParameter TopConstraintParameter = (BuiltInParameter)(-1001103);

    /// <summary>
    /// Used as an exception filter: while true, the catch blocks handle exceptions; when false,
    /// exceptions pass on to the caller.
    /// </summary>
    public static bool HandleErrors = true;
    public static void LogException(Exception exception)
    {
    }
    public static void ReportDocumentError(Document doc, string name, string newvalue)
    {
        try
        {
        }
        catch (Exception ex) when (HandleErrors)
        {
            WallLevelTools.LogException(ex);
        }
    }

    /// <summary>
    /// Adds the id of each selected element whose runtime type is exactly Wall, so subclasses of
    /// Wall are skipped, and returns true if at least one was added. On an exception it returns
    /// false, but ids added before it stay in the list.
    /// </summary>
    private static bool GetObjects_Selected(UIApplication commandData, Document curDoc, UIDocument uiDoc, ref List<ElementId> selfamInsts_Ids)
    {
        bool result = false;
        ICollection<ElementId> selection = uiDoc.Selection.GetElementIds();
        try
        {
            int num = 0;
            int num2 = selection.Count - 1;
            for (int i = num; i <= num2; i++)
            {
                // ElementAtOrDefault looks up the element by index on each pass.
                Element elem = curDoc.GetElement(selection.ElementAtOrDefault(i));
                if (typeof(Wall) == elem.GetType())
                {
                    selfamInsts_Ids.Add(elem.Id);
                    result = true;
                }
            }
        }
        catch (Exception ex) when (HandleErrors)
        {
            WallLevelTools.LogException(ex);
            result = false;
        }
        return result;
    }

    /// <summary>
    /// Shows the level picker at most once, for the first wall whose top offset is read-only: OK
    /// sets chooseLevel and returns true, while Cancel returns false. If no wall has a read-only
    /// top offset, it returns true and leaves chooseLevel as passed in, which is null from
    /// ShiftWallsFromInput.
    /// </summary>
    private static bool ChooseLevelForOverHeight(UIApplication commandData, Document curDoc, List<ElementId> selfamInsts_Ids, ref Level chooseLevel)
    {
        try
        {
            bool result = false;
            int num = selfamInsts_Ids.Count - 1;
            for (int i = 0; i <= num; i++)
            {
                if (curDoc.GetElement(selfamInsts_Ids[i]).get_Parameter(TopOffsetParameter).IsReadOnly)
                {
                    LevelPickerForm levelPickerForm = new LevelPickerForm(curDoc);
                    // The form uses a manual start position, so it opens wherever the provider
                    // places it.
                    levelPickerForm.Location = WindowLocationProviderNS.WindowLocationProvider.GetLocationPoint(commandData);
                    if (levelPickerForm.ShowDialog() == DialogResult.OK)
                    {
                        chooseLevel = levelPickerForm.GetSelectedLevel();
                        result = true;
                        break;
                    }
                    var dialogResult = result;
                    return dialogResult;
                }
            }
            result = true;
            return result;
        }
        catch (Exception ex) when (HandleErrors)
        {
            WallLevelTools.LogException(ex);
            bool result = false;
            return result;
        }
    }

    /// <summary>
    /// Applies the offset step and then the height step to each wall, and a zero amount skips its
    /// step. Returns false on the first exception and leaves walls already changed as they are.
    /// </summary>
    private static bool ChangeFfVlaue(Document curDoc, List<ElementId> selfamInsts_Ids, Level chooseLevel, double offset_input_Din, double exHigh_input_Din)
    {
        try
        {
            bool result = false;
            int num = selfamInsts_Ids.Count - 1;
            for (int i = 0; i <= num; i++)
            {
                Element element = curDoc.GetElement(selfamInsts_Ids[i]);
                if (offset_input_Din != 0.0)
                {
                    Parameter parameter = element.get_Parameter(TopOffsetParameter);
                    double num2 = offset_input_Din;
                    // A read-only top offset is the case that made ChooseLevelForOverHeight ask
                    // for a level, so chooseLevel is set when this branch runs.
                    if (parameter.IsReadOnly)
                    {
                        // The wall gets a level top, so the new top offset is the old unconnected
                        // height plus base offset plus input, shifted by the elevation of the base
                        // level above the chosen level. For example, with the chosen level at the
                        // base level, 10 + 1 + 2 gives 13.
                        num2 = (element.get_Parameter(UnconnectedHeightParameter).AsDouble() + element.get_Parameter(BaseOffsetParameter).AsDouble()) + num2 + (((Level)curDoc.GetElement(element.LevelId)).Elevation - chooseLevel.Elevation);
                        element.get_Parameter(TopConstraintParameter).Set(chooseLevel.Id);
                        element.get_Parameter(TopOffsetParameter).Set(num2);
                    }
                    else
                    {
                        // For a writable top offset the amount is added, e.g. 0.5 plus 2 gives
                        // 2.5.
                        num2 = element.get_Parameter(TopOffsetParameter).AsDouble() + num2;
                        parameter.Set(num2);
                    }
                }
                if (exHigh_input_Din != 0.0)
                {
                    // This runs after the offset step. For a wall with a level top, including one
                    // just tied to a level, the height is read-only, so the amount goes to its top offset.
                    Parameter parameter = element.get_Parameter(UnconnectedHeightParameter);
                    if (parameter.IsReadOnly)
                    {
                        parameter = element.get_Parameter(TopOffsetParameter);
                    }
                    // E.g. an unconnected height of 10 with an input of 1 becomes 11.
                    double num2 = exHigh_input_Din;
                    num2 = parameter.AsDouble() + num2;
                    parameter.Set(num2);
                }
            }
            result = true;
            return result;
        }
        catch (Exception ex) when (HandleErrors)
        {
            WallLevelTools.LogException(ex);
            bool result = false;
            return result;
        }
    }

    /// <summary>
    /// Returns false when no wall is selected or the level dialog is cancelled, otherwise the
    /// result of ChangeFfVlaue. With both inputs at zero, the walls are found but left unchanged
    /// and the result is true.
    /// </summary>
    public static bool ShiftWallsFromInput(UIApplication commandData, Document curDoc, UIDocument uiDoc, string extrusion, string overhight)
    {
        double offset_input_Din = 0.0;
        double exHigh_input_Din = 0.0;
        clOldConnector clds = new clOldConnector(curDoc);
        // The extrusion text becomes the height amount and the overhight text the top offset
        // amount; both start at 0.0, and an amount still at 0.0 skips its step.
        clds.TryParse(extrusion, curDoc.GetUnits(), InternalUnitType.Length, ref exHigh_input_Din);
        clds.TryParse(overhight, curDoc.GetUnits(), InternalUnitType.Length, ref offset_input_Din);
        bool result2 = false;
        try
        {
            List<ElementId> list = new List<ElementId>();
            result2 = GetObjects_Selected(commandData, curDoc, uiDoc, ref list);
            if (!result2)
            {
                MessageBox.Show(TranslatorHolder.GetTranslator().Translate("Select Wall before using plugin"), TranslatorHolder.GetTranslator().Translate("Warning!!!"));
            }
            else
            {
                Level chooseLevel = null;
                // The dialog is needed only for the offset step, since only that step ties a wall
                // to a level.
                if (offset_input_Din != 0.0 && !(result2 = ChooseLevelForOverHeight(commandData, curDoc, list, ref chooseLevel)))
                {
                    return result2;
                }
                result2 = ChangeFfVlaue(curDoc, list, chooseLevel, offset_input_Din, exHigh_input_Din);
            }
        }
        catch (Exception ex) when (HandleErrors)
        {
            // result2 keeps whatever value it had when the exception was thrown.
            WallLevelTools.LogException(ex);
        }
        return result2;
    }

    /// <summary>
    /// Turns both ',' and '.' into the culture's currency decimal separator, e.g. '1.5' becomes
    /// '1,5' when that separator is ','. Only Text changes; the ref variable is never reassigned.
    /// </summary>
    public static void LocalizeDecimalPoint(ref System.Windows.Forms.TextBox txt)
    {
        char c = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator[0];
        txt.Text = txt.Text.Replace(",", Conversions.ToString(c)).Replace(".", Conversions.ToString(c));
    }

    /// <summary>
    /// Reverses LocalizeDecimalPoint: the culture's separator and ',' both become '.', so '1,5'
    /// reads '1.5' in any culture.
    /// </summary>
    public static void NormalizeDecimalPoint(ref System.Windows.Forms.TextBox txt)
    {
        char c = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator[0];
        txt.Text = txt.Text.Replace(Conversions.ToString(c), ".").Replace(',', '.');
    }
}
