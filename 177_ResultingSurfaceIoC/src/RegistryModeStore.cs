/*
 * Saves and reads the active StartupPhase as an integer string in the current user's
 * Software\EnvTopo\Parameters key. Reading returns Undefined in several cases: a key or the value
 * is missing, the value is not a string, it does not parse as an integer, or the read throws.
 * Writing creates any missing keys and drops any exception.
 */
using System;
using Microsoft.Win32;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class RegistryModeStore : ICurrentProvider
{

    #region public
    #endregion


    #region private

    public StartupPhase GetActive()
    {
        try
        {
            RegistryKey hklm = Registry.CurrentUser;
            var softwareKey = hklm.OpenSubKey("Software");
            var envTopoKey = softwareKey?.OpenSubKey("EnvTopo");
            RegistryKey localKeyRead = envTopoKey?.OpenSubKey("Parameters");
            var readnValue = localKeyRead?.GetValue("ManaulEnvTypeSelection");
            var a1 = readnValue as string;
            int? value = GetEnvTypeFilter(a1);

            if (value is null) return StartupPhase.Undefined;

            // A parsed integer is cast as it is. A number that matches no enum member, say 99,
            // comes back as that raw StartupPhase value rather than as Undefined.
            return (StartupPhase)value;
        }
        catch (Exception)
        {
            return StartupPhase.Undefined;
        }
    }

    private int? GetEnvTypeFilter(string a1)
    {
        if (a1 is null)
        {
            return null;
        }

        if (int.TryParse(a1, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture,
                out var v) == false)
        {
            return null;
        }

        return v;
    }

    public void SetActive(StartupPhase currentType)
    {
        try
        {
            const string envTopoPath = "EnvTopo";
            const string paramsPath = "Parameters";

            var hklm = Registry.CurrentUser;
            var softwareRoot = hklm.OpenSubKey("Software", writable: true);

            // Each level is opened for writing or, if absent, created, so the first save builds
            // the whole key path.
            var envTopoKey = softwareRoot?.OpenSubKey(envTopoPath, writable: true)
                             ?? softwareRoot?.CreateSubKey(envTopoPath);

            var paramsKey = envTopoKey?.OpenSubKey(paramsPath, writable: true)
                            ?? envTopoKey?.CreateSubKey(paramsPath);

            paramsKey?.SetValue("ManaulEnvTypeSelection", ((int)currentType).ToString());
        }
        catch (Exception)
        {
        }
    }
    #endregion
}
