using Autodesk.Revit.UI;
using System.Globalization;

/// <summary>
/// Provides info about Application Version
/// </summary>
internal sealed class RevitVersionReader : IRevitVersionInfo
{
    private int? _version;

    /// <summary>
    /// Initializes a new instance of the <see cref="RevitVersionReader"/> class.
    /// </summary>
    public RevitVersionReader()
    {
    }

    /// <inheritdoc/>
    public void ReadVersionNumber(UIControlledApplication application)
    {
        // Parsing uses the invariant culture so the result does not depend on the user's locale,
        // for example "2024" gives 2024.
        var result = int.TryParse(
            application.ControlledApplication.VersionNumber,
            NumberStyles.Any,
            CultureInfo.InvariantCulture,
            out var version);

        // An unparsable version is stored as null rather than 0.
        _version = result ? version : null;
    }

    public int? GetVersionNumber()
    {
        return _version;
    }

    /// <summary>
    /// Method detects if revit version is newer than Revit 2023
    /// </summary>
    public bool IsNewerThenRevit2023()
    {
        // An unknown version is treated as not newer, so version-gated features stay off.
        if (!_version.HasValue)
        {
            return false;
        }

        return _version.Value > 2023;
    }
}
