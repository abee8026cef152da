using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.Win32;

/// <summary>
/// Reads and writes user settings under the current user hive; reading a missing key creates it.
/// </summary>
internal sealed class RegistryStore
{
    public RegistryStore()
    {
    }

    public static RegistryKey OpenOrCreateKey(string subKeyPath)
    {
        RegistryKey currentUser = MyServices2.CurrentComputer.Registry.CurrentUser;
        // The key is opened a second time after creation so the caller always gets a writable
        // handle.
        if (currentUser.OpenSubKey(subKeyPath, true) == null)
        {
            currentUser.CreateSubKey(subKeyPath);
        }
        return currentUser.OpenSubKey(subKeyPath, true);
    }

    /// <summary>
    /// A missing key is created empty and the default shown; a missing value also falls back to the
    /// default.
    /// </summary>
    public static void LoadTextSetting(string valueName, TextBox textBox, string subKeyPath, string defaultValue)
    {
        RegistryKey currentUser = MyServices2.CurrentComputer.Registry.CurrentUser;
        RegistryKey key = currentUser.OpenSubKey(subKeyPath, true);
        if (key == null)
        {
            currentUser.CreateSubKey(subKeyPath);
            textBox.Text = defaultValue;
            return;
        }
        object value = key.GetValue(valueName);
        if (value != null)
        {
            textBox.Text = Conversions.ToString(value);
            return;
        }
        textBox.Text = defaultValue;
    }

    /// <summary>
    /// Same fallback rules as LoadTextSetting, but the value is returned instead of shown.
    /// </summary>
    public static string ReadStringValue(string valueName, string subKeyPath, string defaultValue)
    {
        string result;
        RegistryKey currentUser = MyServices2.CurrentComputer.Registry.CurrentUser;
        RegistryKey key = currentUser.OpenSubKey(subKeyPath, true);
        if (key == null)
        {
            currentUser.CreateSubKey(subKeyPath);
            result = defaultValue;
        }
        else
        {
            object value = key.GetValue(valueName);
            result = value != null ? Conversions.ToString(value) : defaultValue;
        }
        return result;
    }

    public static void LoadCheckSetting(string valueName, CheckBox checkBox, string subKeyPath, bool defaultValue)
    {
        RegistryKey currentUser = MyServices2.CurrentComputer.Registry.CurrentUser;
        RegistryKey key = currentUser.OpenSubKey(subKeyPath, true);
        if (key == null)
        {
            currentUser.CreateSubKey(subKeyPath);
            checkBox.Checked = defaultValue;
            return;
        }
        object value = key.GetValue(valueName);
        if (value != null)
        {
            // Only a stored value equal to 1 counts as checked; any other value, such as 0 or
            // text, clears the box.
            checkBox.Checked = Operators.ConditionalCompareObjectEqual(value, 1, false);
            return;
        }
        checkBox.Checked = defaultValue;
    }

    public static void WriteValue(string valueName, string subKeyPath, string value)
    {
        RegistryKey currentUser = MyServices2.CurrentComputer.Registry.CurrentUser;
        RegistryKey key = currentUser.OpenSubKey(subKeyPath, true);
        if (key == null)
        {
            key = currentUser.CreateSubKey(subKeyPath);
        }
        key.SetValue(valueName, value);
    }

    public static void WriteValueIfChanged(string valueName, string subKeyPath, string value, string previousValue)
    {
        // Null and empty are treated as equal, so clearing an already empty value writes nothing.
        if ((value ?? string.Empty) != (previousValue ?? string.Empty))
        {
            RegistryKey currentUser = MyServices2.CurrentComputer.Registry.CurrentUser;
            RegistryKey key = currentUser.OpenSubKey(subKeyPath, true);
            if (key == null)
            {
                key = currentUser.CreateSubKey(subKeyPath);
            }
            key.SetValue(valueName, value);
        }
    }

    public static void InitializeDefaults()
    {
        WriteValue(StringDecoder.Decode(1483169232), StringDecoder.Decode(1483169222), StringDecoder.Decode(1483169249));
    }

    /// <summary>
    /// A missing key or value is ignored instead of throwing.
    /// </summary>
    public static void DeleteValue(string subKeyPath, string valueName)
    {
        RegistryKey key = MyServices2.CurrentComputer.Registry.CurrentUser.OpenSubKey(subKeyPath, true);
        if (key != null)
        {
            key.DeleteValue(valueName, false);
        }
    }

    /// <summary>
    /// A missing key or subkey is ignored; a subkey that has children of its own still throws.
    /// </summary>
    public static void DeleteSubKey(string subKeyPath, string subKeyName)
    {
        RegistryKey key = MyServices2.CurrentComputer.Registry.CurrentUser.OpenSubKey(subKeyPath, true);
        if (key != null)
        {
            key.DeleteSubKey(subKeyName, false);
        }
    }
}
