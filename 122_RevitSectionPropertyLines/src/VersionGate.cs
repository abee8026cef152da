/*
 * Records whether the host version number parses to an integer above 2025. A value such as "2026"
 * sets the flag, while "2025" or an unparsable string leaves it false.
 */
using System.Globalization;
using Autodesk.Revit.UI;

internal sealed class VersionGate : IVersionGate
{
    private bool _is_Net_6;

    public void CheckVersion(UIControlledApplication application)
    {
        _is_Net_6 = false;
        
        if (int.TryParse(application.ControlledApplication.VersionNumber, NumberStyles.Any, CultureInfo.InvariantCulture, out var intNumber) == false)
        {
            return;
        }

        _is_Net_6 = intNumber > 2025;
    }

    public bool IsVersionSupported()
    {
        return _is_Net_6;
    }
}
