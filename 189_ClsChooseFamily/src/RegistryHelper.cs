/*
 * Thin wrappers over HKEY_CURRENT_USER that test, create, read, list, delete and write values
 * under a subkey path. Each one opens and closes its own RegistryKey and reports success as a
 * bool. Only EnsureRegistryKey and WriteRegistryValue create missing keys.
 */
using Microsoft.Win32;

internal sealed partial class RegistryHelper
{
    public static bool RegistryKeyExists(string subkey)
    {
        RegistryKey key = Registry.CurrentUser.OpenSubKey(subkey, false);
        if (key == null)
        {
            return false;
        }
        key.Close();
        return true;
    }

    public static bool EnsureRegistryKey(string subkey)
    {
        RegistryKey root = Registry.CurrentUser;
        if (!RegistryKeyExists(subkey))
        {
            root.CreateSubKey(subkey);
        }
        // Returns true whenever this reopen-and-close does not throw.
        root.OpenSubKey(subkey, true).Close();
        return true;
    }

    public static bool ReadRegistryValue(string subkey, string name, ref string value)
    {
        bool ret = false;
        RegistryKey key = Registry.CurrentUser.OpenSubKey(subkey, false);
        // Any stored value type is accepted and converted with ToString. If the name is missing,
        // value stays unchanged.
        ret = RegistryKeyExists(subkey) && key.GetValue(name) != null;
        if (ret && key.GetValue(name) != null)
        {
            value = key.GetValue(name).ToString();
            ret = true;
        }
        key?.Close();
        return ret;
    }

    public static bool GetRegistryValueNames(string subkey, ref string[] names)
    {
        bool ret = false;
        RegistryKey key = Registry.CurrentUser.OpenSubKey(subkey, false);
        ret = RegistryKeyExists(subkey);
        if (ret)
        {
            names = key.GetValueNames();
            // A key that exists but has no values returns false, just like a missing key, though
            // names is then set to an empty array.
            ret = names.Length > 0;
        }
        if (key != null)
        {
            key.Close();
        }
        return ret;
    }

    public static bool DeleteRegistryValue(string subkey, string name)
    {
        RegistryKey key = Registry.CurrentUser.OpenSubKey(subkey, true);
        if (RegistryKeyExists(subkey) && key.GetValue(name) != null)
        {
            key.DeleteValue(name);
        }
        key?.Close();
        // Returns true even when there was no value to delete.
        return true;
    }

    public static bool WriteRegistryValue(string subkey, string name, string value)
    {
        RegistryKey key = Registry.CurrentUser.OpenSubKey(subkey, true);
        bool ret = RegistryKeyExists(subkey);
        if (!ret)
        {
            ret = EnsureRegistryKey(subkey);
            if (!ret)
            {
                key?.Close();
                return ret;
            }
            // Opens the key again, because the open before it returned null for a key that did not
            // exist yet.
            key = Registry.CurrentUser.OpenSubKey(subkey, true);
        }
        key.SetValue(name, value);
        key.Close();
        return true;
    }
}
