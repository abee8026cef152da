/*
 * Looks up document data used for highlighting: the id of a solid drafting fill pattern, and the
 * selection and preselection colors with a semitransparency flag. Highlight settings come from a
 * version-specific API class chosen by the Revit version number. If that fails for any reason,
 * they come from a key=value settings file in the user's roaming profile, and if the file is
 * absent, from a fixed default color with semitransparency on.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;

internal static class HighlightHelper
{
    public static ElementId FindSolidFillPatternId(Document doc)
    {
        var firstFillPatternElement = new FilteredElementCollector(doc)
            .OfClass(typeof(FillPatternElement))
            .Cast<FillPatternElement>()
            .FirstOrDefault(x => x.GetFillPattern().IsSolidFill && x.GetFillPattern().Target == FillPatternTarget.Drafting);
        var elementId = firstFillPatternElement is null
            ? ElementId.InvalidElementId
            : firstFillPatternElement.Id;
        return elementId;
    }
    public static (Color SelectionColor, Color PreselectionColor, bool SelectionSemitransparent) GetHighlightSettings(Document doc)
    {
        try
        {
            // A non-numeric version string throws here and, like any failure inside the override
            // classes, sends control to the file fallback in the catch block.
            int revitVersion = int.Parse(doc.Application.VersionNumber);
            var result = revitVersion >= 2021
                ? AfterRevit2020.RevitApiOverrideAfter2020.GetHighlightSettings(doc.Application)
                : UntilRevit2020.RevitApiOverrideUntil2020.GetHighlightSettings(doc.Application);
            return result;
        }
        catch
        {
            Color selectionColor = null;
            Color preselectionColor = null;
            bool? selectionSemitransparent = null;
            string settingPath = @"C:\Users\" + System.Environment.UserName + @"\AppData\Roaming\Dynamo\Revit\" + doc.Application.VersionNumber + @"\WizardPickElements.ini";
            bool fileNotExist = !File.Exists(settingPath);
            if (fileNotExist)
            {
                var defaultResult = (new Color(0, 59, 186), new Color(0, 59, 186), true);
                return defaultResult;
            }
            using (var reader = new StreamReader(settingPath))
            {
                // Lines are read until all three keys are known, which returns at once. A key line
                // whose value is not an integer is skipped by continue, and a repeated key
                // overwrites its earlier value. Keys match by prefix, so a line such as
                // selectionColorX also counts.
                while (true)
                {
                    var s = reader.ReadLine();
                    if (s is null)
                        break;
                    bool firstFindSelectionColor = s.StartsWith("selectionColor");
                    if (firstFindSelectionColor)
                    {
                        var color = s.Split('=')[1];
                        bool parseHcFail = !int.TryParse(color, out var selectionColorHex);
                        bool parseColorFail = parseHcFail;
                        if (parseColorFail)
                            continue;
                        selectionColor = GetColorFromHex(selectionColorHex);
                    }
                    bool secondFindPreselectionColor = s.StartsWith("preselectionColor");
                    if (secondFindPreselectionColor)
                    {
                        var color = s.Split('=')[1];
                        bool parseHcFail = !int.TryParse(color, out var preselectionColorHex);
                        bool parseColorFail = parseHcFail;
                        if (parseColorFail)
                            continue;
                        preselectionColor = GetColorFromHex(preselectionColorHex);
                    }
                    bool thirdFindSelectionSemitransparent = s.StartsWith("selectionSemitransparent");
                    if (thirdFindSelectionSemitransparent)
                    {
                        var transparent = s.Split('=')[1];
                        bool parseBooleanFail = !int.TryParse(transparent, out var selectionSemitransparentValue);
                        bool parseTransparentFail = parseBooleanFail;
                        if (parseTransparentFail)
                            continue;
                        // Only the value 1 means semitransparent; any other integer sets false.
                        selectionSemitransparent = selectionSemitransparentValue == 1;
                    }
                    bool allParametersWasFound = !(selectionColor is null) && selectionSemitransparent.HasValue && !(preselectionColor is null);
                    if (!allParametersWasFound)
                        continue;
                    var result = (selectionColor, preselectionColor, selectionSemitransparent.Value);
                    return result;
                }
                // Reached at end of file: each value still missing falls back to the default color
                // or to true.
                var rgb = (selectionColor ?? new Color(0, 59, 186),
                    preselectionColor ?? new Color(0, 59, 186),
                    selectionSemitransparent.GetValueOrDefault(true));
                return rgb;
            }
        }
    }
    private static Color GetColorFromHex(int colorHex)
    {
        int red = colorHex % 256;
        int green = (colorHex / 256) % 256;
        int blue = (colorHex / 65536) % 256;
        var result = new Color((byte)red, (byte)green, (byte)blue);
        return result;
    }
}
