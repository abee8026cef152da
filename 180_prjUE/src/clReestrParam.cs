/*
 * Reads and creates per-user settings under HKEY_CURRENT_USER at a subkey path given by the
 * caller, falling back to a default value when the key or the value is absent. Each method opens
 * the subkey with write access and creates it when OpenSubKey returns null.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.Win32;

namespace prjUE
{
    public class clReestrParam
    {
        public clReestrParam()
        {
        }

        public static RegistryKey MakeReestrFolder(string sFolderPath)
        {
            Microsoft.VisualBasic.Devices.Computer computer = new Microsoft.VisualBasic.Devices.Computer();
            RegistryKey registryKey = Registry.CurrentUser;
            RegistryKey registryKey2 = registryKey.OpenSubKey(sFolderPath, true);

            if (registryKey2 == null)
            {
                registryKey.CreateSubKey(sFolderPath);
            }

            // The key is reopened because the result of CreateSubKey above is discarded; the
            // handle returned here is writable.
            registryKey2 = registryKey.OpenSubKey(sFolderPath, true);
            return registryKey2;
        }

        public static void GetValueToTextBox(string parName, System.Windows.Forms.TextBox tb, string sFolderPath, string defaultValue)
        {
            RegistryKey registryKey = Registry.CurrentUser;
            RegistryKey registryKey2 = registryKey.OpenSubKey(sFolderPath, true);

            if (registryKey2 == null)
            {
                registryKey.CreateSubKey(sFolderPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
                tb.Text = defaultValue;
            }
            else
            {
                if (registryKey2.GetValue(parName) != null)
                {
                    // Conversions.ToString turns the stored value, whatever its registry type,
                    // into text for the box.
                    tb.Text = Conversions.ToString(registryKey2.GetValue(parName));
                }
                else
                {
                    // A missing value only fills the box; nothing is written back to the registry
                    // here.
                    tb.Text = defaultValue;
                }
            }
        }

        public static string GetValue(string parName, string sFolderPath, string defaultValue)
        {
            string result = defaultValue;
            RegistryKey registryKey = Registry.CurrentUser;
            RegistryKey registryKey2 = registryKey.OpenSubKey(sFolderPath, true);

            // When the subkey did not exist, it is created empty and the default is returned
            // without being stored. The default is written on a later call, once the key exists
            // and the value is still missing.
            if (registryKey2 == null)
            {
                registryKey.CreateSubKey(sFolderPath);
                result = defaultValue;
            }
            else
            {
                if (registryKey2.GetValue(parName) != null)
                {
                    result = Conversions.ToString(registryKey2.GetValue(parName));
                }
                else
                {
                    registryKey2.SetValue(parName, defaultValue);
                    result = defaultValue;
                }
            }

            return result;
        }
    }
}
