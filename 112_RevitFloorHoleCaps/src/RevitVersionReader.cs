using System.Globalization;

using Autodesk.Revit.UI;

namespace RevitFloorHoleCaps; // the floor hole caps' own classes: other parts hold global classes of the same names

/// <summary>
/// Holds the host version; it is null until ReadVersion runs or when the version string is not
/// numeric.
/// </summary>
internal sealed class RevitVersionReader : FeatureFlags
{
    private int? m_Version;

    public void ReadVersion(UIApplication app)
    {
        if (!int.TryParse(app.Application.VersionNumber, NumberStyles.Any, CultureInfo.InvariantCulture, out var version))
        {
            m_Version = null;
            return;
        }

        m_Version = version;
    }

    public int? Version()
    {
        return m_Version;
    }

    public bool SupportTransparency()
    {
        // True only from 2024 on; an unknown version counts as unsupported.
        return m_Version != null && m_Version > 2023;
    }

    public bool GetDefaultUnit()
    {
        // The host keeps every length in feet internally, whatever the project's display units.
        return true;
    }

    public bool IsAfter2025()
    {
        return m_Version != null && m_Version > 2025;
    }
}
