/*
 * Reports whether logging is on by reading the IsLogging value under HKCU\SOFTWARE\IT\Ultimate.
 * The result is true only when that value is a string that parses to exactly 1. A missing key or
 * value, a value not stored as a string, unparsable text or an exception while opening the keys
 * all give false.
 */
using System;
using System.Globalization;
using Microsoft.Win32;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.RegeditManagerNS
{
    /// <inheritdoc />
    internal class RegeditManager : IRegeditManager
    {
        private const string ItFolderName = "IT";
        private const string ExportFolderName = "Ultimate";
        private const string ParameterName = "IsLogging";

        #region IRegeditManager Members

        public bool IsLogging()
        {
            return CheckIsLogging();
        }

        #endregion

        #region Methods

        private bool CheckIsLogging()
        {
            string parameterValue = null;

            try
            {
                var currentUserKey = Registry.CurrentUser;
                var softwareSubKey = currentUserKey.OpenSubKey("SOFTWARE");
                var itUserKey = softwareSubKey?.OpenSubKey(ItFolderName);
                var ultimateUserKey = itUserKey?.OpenSubKey(ExportFolderName);
                // The "as string" cast turns a value of any other registry type into null, which
                // ParseValue then maps to 0.
                parameterValue = ultimateUserKey?.GetValue(ParameterName) as string;
            }
            catch (Exception)
            {
                // Registry access errors are treated as logging off rather than passed to the
                // caller.
                return false;
            }

            return ParseValue(parameterValue) == 1;
        }

        private int ParseValue(string stringValue)
        {
            if (stringValue == null)
            {
                return 0;
            }

            // NumberStyles.Integer allows surrounding whitespace and a leading sign, so " 1 ",
            // "+1" and "01" all parse to 1 and count as on.
            if (!int.TryParse(stringValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out int intValue))
            {
                return 0;
            }

            return intValue;
        }

        #endregion
    }
}
