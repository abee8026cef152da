/*
 * Keeps the schema path and a skip-check flag under
 * HKCU\SOFTWARE\25_140_CurveDrawer\GeneralSettings. The setters create any missing keys before
 * writing; the getters read without creating anything and fall back to defaults.
 */
using Microsoft.Win32;
using CurveDrawerNS.Entities.RegistryManagerNS;

internal sealed class RegistrySettingsStore : IRegistryManager
{
    public void SavePath(string x)
    {
        var myKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE", true);
        if (myKey is null) return;
        var anotherKey = myKey.OpenSubKey(@"25_140_CurveDrawer", true);
        // CreateSubKey's result is discarded, so the key is opened again for writing afterwards;
        // if that still fails, nothing is saved.
        if (anotherKey is null)
            myKey.CreateSubKey(@"25_140_CurveDrawer");
        anotherKey = myKey.OpenSubKey(@"25_140_CurveDrawer", true);
        if (anotherKey is null) return;
        var subkey = anotherKey.OpenSubKey(@"GeneralSettings", true);
        if (subkey is null)
            anotherKey.CreateSubKey(@"GeneralSettings");
        subkey = anotherKey.OpenSubKey(@"GeneralSettings", true);
        subkey?.SetValue(@"PathToSkbModifierSchema", x);
    }
    public string GetPath()
    {
        var myKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE");
        var anotherKey=myKey?.OpenSubKey(@"25_140_CurveDrawer");
        var subkey = anotherKey?.OpenSubKey(@"GeneralSettings");
        // Returns an empty string if any key level is missing or the value is not a string.
        string result = subkey?.GetValue(@"PathToSkbModifierSchema") as string ?? string.Empty;
        return result;
    }
    public void SaveStatus(bool x)
    {
        var myKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE", true);
        if (myKey is null) return;
        var anotherKey = myKey.OpenSubKey(@"25_140_CurveDrawer", true);
        if (anotherKey is null)
            myKey.CreateSubKey(@"25_140_CurveDrawer");
        anotherKey = myKey.OpenSubKey(@"25_140_CurveDrawer", true);
        if (anotherKey is null) return;
        var subkey = anotherKey.OpenSubKey(@"GeneralSettings", true);
        if (subkey is null)
            anotherKey.CreateSubKey(@"GeneralSettings");
        subkey = anotherKey.OpenSubKey(@"GeneralSettings", true);
        // The flag is stored as 1 for true and 0 for false.
        subkey?.SetValue(@"SkipCheckingOfSkbModifierSchema", x ? 1 : 0);
    }
    public bool GetStatus()
    {
        var myKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE");
        var anotherKey = myKey?.OpenSubKey(@"25_140_CurveDrawer");
        var subkey = anotherKey?.OpenSubKey(@"GeneralSettings");
        // A missing key, a missing value or a non-integer value defaults to 1, so GetStatus
        // returns true in those cases.
        int nullablierStatus = subkey?.GetValue(@"SkipCheckingOfSkbModifierSchema") is int iStatus ? iStatus : 1;
        bool result = nullablierStatus != 0;
        return result;
    }
}
