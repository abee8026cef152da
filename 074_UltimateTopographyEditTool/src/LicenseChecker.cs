/*
 * Reports the feature as enabled only when a string value under a nested current-user registry key
 * parses as the integer 1.
 */
using Microsoft.Win32;
using System.Globalization;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class LicenseChecker : IFeatureAvailability
{
    public LicenseChecker() { }

    public bool IsFeatureEnabled()
    {
        return ReadRegistryFlag();
    }

    private bool ReadRegistryFlag()
    {
        try
        {
            // A missing key anywhere along the path yields null rather than an exception.
            RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(ResourceCache.Decode(2099177821))?.OpenSubKey(ResourceCache.Decode(2099177836));
            string text = ((registryKey != null) ? registryKey.OpenSubKey(ResourceCache.Decode(2099177829)) : null)?.GetValue(ResourceCache.Decode(2099177844)) as string;
            return ParseFlag(text) == 1;
        }
        catch
        {
            // Any exception while reading counts as disabled.
            return false;
        }
    }

    private int ParseFlag(string value)
    {
        // Missing or non-integer text maps to 0, which reads as disabled.
        if (value == null)
        {
            return 0;
        }
        int result;
        if (!int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
        {
            return 0;
        }
        return result;
    }
}
