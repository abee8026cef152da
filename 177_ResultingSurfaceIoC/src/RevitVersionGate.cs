/*
 * Reads the running Revit version and derives two flags from it. Run() reports the first flag and
 * IsAvailable() the second. Both are false until Run(UIApplication) has been called. That call
 * resets the first flag before parsing, so an unreadable VersionNumber leaves it false and keeps
 * the second flag at its earlier value.
 */
using System.Globalization;
using Autodesk.Revit.UI;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class RevitVersionGate : IRevitCommandState
{
    private bool _isNewInstance;
    private bool _isNewDocument;

    public RevitVersionGate()
    {
    }

    public bool Run()
    {
        return _isNewInstance;
    }
    
    private void IsNewInstance(bool value)
    {
        _isNewInstance = value;
    }

    public bool IsAvailable()
    {
        return _isNewDocument;
    }
    
    private void IsNewDocument(bool value)
    {
        _isNewDocument = value;
    }

    public void Run(UIApplication uiApplication)
    {
        IsNewInstance(false);
        var majorVersion = GetMajorVersion(uiApplication);
        if (!majorVersion.HasValue)
        {
            return;
        }

        // A build string without a readable second part counts as build 0.
        var build = GetBuildRevision(uiApplication);
        // Major 2024 needs a build part above 1: a second part of 3 gives true and 1 gives false.
        // Any later major gives true and any earlier one gives false.
        IsNewInstance(IsNewInstance(majorVersion.Value, build ?? 0));
        IsNewDocument(IsNewDocument(majorVersion.Value));
    }

    private bool IsNewDocument(int major)
    {
        // True only from major version 2026 onward.
        return major > 2025;
    }
    
    private bool IsNewInstance(int major, int build)
    {
        if(major < 2024)
        {
            return false;
        }

        if (major > 2024)
        {
            return true;
        }

        return build > 1;
    }

    private int? GetBuildRevision(UIApplication uiApplication)
    {
        // Only the second dot-separated part of VersionBuild is read. A string without a dot, or
        // with a non-numeric second part, gives null.
        var parts = uiApplication.Application.VersionBuild.Split('.');
        if (parts.Length < 2)
        {
            return null;
        }

        if (!int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out var result))
        {
            return null;
        }

        return result;
    }
    
    private int? GetMajorVersion(UIApplication uiApplication)
    {
        var text = uiApplication.Application.VersionNumber;
        if (!int.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out var result))
        {
            return null;
        }

        return result;
    }
}
