/*
 * Decides whether logging is switched on by reading the IsLogging value from the current user's
 * registry under IT\Ultimate and comparing its integer form with the logging-mode status. Any
 * exception while reading the registry yields false.
 */
using Microsoft.Win32;
using System.Globalization;
using UltimateTopographyEditTool.LoggerWindowNS.ExporterNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.RegeditManagerNS
{
    internal class RegeditManager : IRegeditManager
    {
        private const string ItFolderName = "IT";
        private const string ExportFolderName = "Ultimate";
        private const string ParameterName = "IsLogging";

        public bool IsLogging()
        {
            return CheckIsLogging();
        }

        private bool CheckIsLogging()
        {
            string? stringValue;
            try
            {
                using RegistryKey? rkItLogging = Registry.CurrentUser.OpenSubKey(ItFolderName);
                using RegistryKey? rkUltimateLogging = rkItLogging?.OpenSubKey(ExportFolderName);
                // The "as string" cast means only a string-typed value counts. A DWORD value, or a
                // missing key anywhere along the chain, gives null, which ParseValue turns into 0.
                stringValue = rkUltimateLogging?.GetValue(ParameterName) as string;
            }
            catch
            {
                return false;
            }

            return ParseValue(stringValue) == LoggerMessage.LogStatus.LoggingMode;
        }

        private int ParseValue(string? stringValue)
        {
            if (stringValue == null)
            {
                return 0;
            }

            if (int.TryParse(stringValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out int intValue))
            {
                return intValue;
            }
            else
            {
                return 0;
            }
        }
    }
}
