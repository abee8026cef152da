using System;
using System.Globalization;
using Autodesk.Revit.UI;

namespace ShapeByTopography.Entitites.VersionCheckerNS;

public class VersionChecker
{
    public bool IsPluralAddingAvailable;
    public bool IsEditSketchPropertyExist;
    public bool IsSlabShapeEditorDisposable;

    /// <summary>
    /// All flags stay false when the version year cannot be parsed; an update number in the build
    /// string that cannot be parsed counts as 0.
    /// </summary>
    public VersionChecker(UIApplication uiApp)
    {
        bool yearParsed = int.TryParse(uiApp.Application.VersionNumber, NumberStyles.Any, CultureInfo.InvariantCulture, out int year);
        if (yearParsed == false)
        {
            return;
        }
        string[] buildParts = uiApp.Application.VersionBuild.Split('.');
        int update = 0;
        // The update is the second dot-separated part of the build string; fewer than two parts,
        // as in the date-and-time form, leave it 0.
        if (buildParts.Length >= 2) int.TryParse(buildParts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out update);

        IsEditSketchPropertyExist = year >= 2022;
        IsPluralAddingAvailable = CheckIsPluralAddingAvailable(year, update);
        IsSlabShapeEditorDisposable = year >= 2023;
    }
    bool CheckIsPluralAddingAvailable(int year, int update)
    {
        if (year > 2024)
        {
            return true;
        }
        else if (year < 2024)
        {
            return false;
        }
        else
        {
            // In 2024 only updates above 1 qualify, e.g. update 2 gives true and update 1 false.
            if (year == 2024 && update > 1)
            {
                return true;
            }
            else
            {
                return false;
            }

        }
    }
}
