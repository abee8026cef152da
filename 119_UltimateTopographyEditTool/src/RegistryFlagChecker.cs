/*
 * Reads the string value LicenceOwned under the current user's
 * SOFTWARE\UltimateTopography\LicenseHelper key and reports a licence only when it parses to
 * exactly 1.
 */
using Microsoft.Win32;
using System;
using System.Globalization;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class RegistryFlagChecker : IValidatable2
{
    public bool HasLicence()
    {
        return CheckHasLicence();
    }
    private bool CheckHasLicence()
    {
        try
        {
            RegistryKey keyParent = (Registry.CurrentUser).OpenSubKey("SOFTWARE");
            RegistryKey keySystem = keyParent?.OpenSubKey("UltimateTopography");
            // A missing key at any level, or a value stored as a non-string type, gives null here
            // and so no licence.
            string leftValue = keySystem?.OpenSubKey("LicenseHelper")?.GetValue("LicenceOwned") as string;
            return ConvertLeftToInt(leftValue) == 1;
        }
        catch (Exception)
        {
            // Any registry error is treated as no licence.
            return false;
        }
    }
    private int ConvertLeftToInt(string leftValue)
    {
        if (leftValue == null)
            return 0;
        // NumberStyles.Integer allows surrounding whitespace and a sign, so " +1 " also counts as
        // 1.
        if (!int.TryParse(leftValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out var left))
            return 0;
        return left;
    }
}
