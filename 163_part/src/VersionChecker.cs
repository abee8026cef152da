/*
 * Once Initialize has parsed Revit's version number, records whether the running Revit is 2022 or
 * later and whether it is 2023 or later, and answers later queries from those two flags.
 */
#region Namespaces

using System.Globalization;
using Autodesk.Revit.ApplicationServices;

#endregion

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal sealed class VersionChecker : ApplicationBase
{
    private bool _canUse2023APIs;
    private bool _canUse2022APIs;

    public void Initialize(ControlledApplication controlledApp)
    {
        _canUse2023APIs = false;

        var versionNumberProperty = controlledApp.VersionNumber;

        var versionNumber = ParseVersion(versionNumberProperty);

        // On a first call, an unparseable version leaves both flags false. For "2023" both flags
        // become true; for "2022" only the 2022 flag does.
        if (versionNumber is null) return;

        _canUse2023APIs = versionNumber.Value >= 2023;
        _canUse2022APIs = versionNumber.Value >= 2022;
    }

    private int? ParseVersion(string str)
    {
        if (!int.TryParse(str, NumberStyles.Any, CultureInfo.InvariantCulture, out var result)) return null;

        return result;
    }

    public bool SupportsToposolid()
    {
        return _canUse2023APIs;
    }

    public bool IsRevit2022OrLater()
    {
        return _canUse2022APIs;
    }
}
