using Microsoft.Win32;

namespace prjSettings
{
    /// <summary>
    /// Keeps the settings windows' last choices in the user's registry.
    /// </summary>
    public class clReestrParam
    {
        /// <summary>
        /// A missing folder or value gives the default.
        /// </summary>
        public static string GetValue(string parName, string sFolderPath, string defaultValue)
        {
            using (RegistryKey regFolder = Registry.CurrentUser.OpenSubKey(sFolderPath, false))
            {
                object value = regFolder?.GetValue(parName);
                return value == null ? defaultValue : value.ToString();
            }
        }

        public static void saveValueToReestr(string parName, string sFolderPath, string Value)
        {
            using (RegistryKey regFolder = Registry.CurrentUser.CreateSubKey(sFolderPath))
            {
                regFolder.SetValue(parName, Value);
            }
        }
    }
}
