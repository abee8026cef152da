using Microsoft.Win32;

namespace updtr.RegistryWorkNS
{
    static internal class RegistryWork
    {
        /// <summary>
        /// folderPath is relative to HKEY_CURRENT_USER, and a missing key is created. The value is
        /// stored as a string.
        /// </summary>
        internal static void saveValueToRegistry(string name, string value, string folderPath)
        {
            RegistryKey mainRegKey = Registry.CurrentUser;

            RegistryKey subRegKey = mainRegKey.OpenSubKey(folderPath, true);
            if (subRegKey == null)
                subRegKey = mainRegKey.CreateSubKey(folderPath);

            subRegKey.SetValue(name, value);
        }

        internal static void DeleteRegistryParameter(string name, string folderPath)
        {
            RegistryKey mainRegKey = Registry.CurrentUser;

            RegistryKey subRegKey = mainRegKey.OpenSubKey(folderPath, true);
            if (subRegKey != null) {
                // DeleteValue throws when the value is absent, hence this check. A missing key or
                // value is a no-op.
                if (subRegKey.GetValue(name) != null)
                    subRegKey.DeleteValue(name);
            }
        }

        /// <summary>
        /// Returns defaultValue when the key or value is missing. A non-string value makes the cast
        /// throw.
        /// </summary>
        internal static string getParameterValueFromRegistry(string name, string folderPath, string defaultValue = "1")
        {
            RegistryKey mainRegKey = Registry.CurrentUser;

            RegistryKey subRegKey = mainRegKey.OpenSubKey(folderPath, true);
            if (subRegKey == null)
                return defaultValue;

            if (subRegKey.GetValue(name) == null)
                return defaultValue;
            else
                return (string)subRegKey.GetValue(name);
        }
    }
}
