/*
 * Stores the running Revit version, parsed from the application's VersionNumber string, and
 * answers threshold checks against it. Until a successful ReadVersionNumber, the version is null
 * and both checks return false.
 */
using System.Globalization;
using Autodesk.Revit.UI;

internal sealed class RevitVersion : IMessageSink
{
    private int? _version;
    public void ReadVersionNumber(UIApplication uiApp)
    {
        // Parses with NumberStyles.Any and the invariant culture; an unparsable string stores null
        // rather than zero.
        var isParsed = int.TryParse(uiApp.Application.VersionNumber, NumberStyles.Any, CultureInfo.InvariantCulture, out var version);
        _version = isParsed ? version : null;
    }

    public int? GetVersion()
    {
        return _version;
    }

    public bool Is2024Plus()
    {
        if (_version.HasValue == false)
        {
            return false;
        }
        else
        {
            // Strictly greater than 2023, so 2024 itself counts as true.
            return _version.Value > 2023;
        }
    }

    public bool IsAfter2025()
    {
        if (_version.HasValue == false)
        {
            return false;
        }
        else
        {
            // Strictly greater than 2025: 2025 gives false and 2026 gives true.
            return _version.Value > 2025;
        }
    }
}
