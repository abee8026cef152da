using System.IO;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// The folder of the tool's temporary files (the views exported to DXF and read back): one folder in the user's
/// temporary folder.
/// </summary>
internal sealed class TempFileLocator : IVersionLabel
{
    public string GetLabel() => Path.Combine(Path.GetTempPath(), nameof(ResultingSurfaceIoC));
}
