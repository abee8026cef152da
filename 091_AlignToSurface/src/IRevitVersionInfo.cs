using Autodesk.Revit.UI;

/// <summary>
/// The version of the running host, read at start.
/// </summary>
internal interface IRevitVersionInfo
{
    /// <summary>
    /// Whether the host is newer than 2023 (false when its version was not read).
    /// </summary>
    bool IsNewerThenRevit2023();

    /// <summary>
    /// Reads the version of the starting host.
    /// </summary>
    void ReadVersionNumber(UIControlledApplication application);
}
