/*
 * Stores and reads string values under one per-user registry key. That key is reached by opening
 * RegistryPath, SubKeyName and KeyName in turn below HKEY_CURRENT_USER. Both methods swallow every
 * exception. A missing key at any level makes a save do nothing and a load return null.
 */
using Microsoft.Win32;

sealed partial class RegistrySettingsStore : ISettingsStore
{

    public RegistrySettingsStore() { }
    

    /// <summary>
    /// Keys are opened for writing but never created, so a value is stored only where the whole key
    /// path already exists. valueName is the data written under the value name keyName.
    /// </summary>
    public void SaveSetting(string keyName, string valueName)
    {
        try
        {
            RegistryKey baseRegistryKey =
                Registry.CurrentUser.OpenSubKey(RegistryPath, true)?.OpenSubKey(SubKeyName, true);
            RegistryKey registryKey = baseRegistryKey?.OpenSubKey(KeyName, true);
            registryKey?.SetValue(keyName, valueName);
        }
        catch
        {
            // ignored
        }
    }

    public string LoadSetting(string keyName)
    {
        try
        {
            RegistryKey baseRegistryKey = Registry.CurrentUser.OpenSubKey(RegistryPath)?.OpenSubKey(SubKeyName);
            RegistryKey registryKey = baseRegistryKey?.OpenSubKey(KeyName);
            // A value of a non-string registry type also gives null, through the as-cast.
            return registryKey?.GetValue(keyName) as string;
        }
        catch
        {
            return null;
        }

    }

}
