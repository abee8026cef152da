/*
 * The reading side of the registry values that Dwnlder writes, all under
 * Transmitter.RegisterFolderPath. Every read passes Transmitter.NOFIELD as the default, so a
 * missing parameter comes back as that marker and not as null. The percentage parameter holds
 * either percentage text or Transmitter.ErrorValue, and the checks below compare it with these
 * exact strings.
 */
using System.Windows.Forms;
using System;
using updtr.CommonNS;
using updtr.RegistryWorkNS;
using static System.Linq.Enumerable;

namespace updtr
{
    public static class RegistryQ
    {

        public static void DeleteDownloadFolderName()
        {
            RegistryWork.DeleteRegistryParameter(Transmitter.RegisterParameterDownloadFolderName, Transmitter.RegisterFolderPath);
        }


        public static void DeletePercentage()
        {
            RegistryWork.DeleteRegistryParameter(Transmitter.RegisterParameterPercentageName, Transmitter.RegisterFolderPath);
        }

        /// <summary>
        /// Gives Transmitter.NOFIELD when Dwnlder.PrepareToDownload has not stored a folder.
        /// </summary>
        public static string ReadDownloadFolderName()
        {
            return RegistryWork.getParameterValueFromRegistry(Transmitter.RegisterParameterDownloadFolderName, Transmitter.RegisterFolderPath, Transmitter.NOFIELD);
        }

        /// <summary>
        /// The error value becomes null so that callers cannot take it for a percentage. A missing
        /// parameter still returns NOFIELD, not null.
        /// </summary>
        public static string ReadPercentage()
        {
            String valueFromRegistry = RegistryWork.getParameterValueFromRegistry(Transmitter.RegisterParameterPercentageName, Transmitter.RegisterFolderPath, Transmitter.NOFIELD);
            if (valueFromRegistry == Transmitter.ErrorValue)
            {
                return null;
            }
            else
            {
                return valueFromRegistry;
            }
        }

        public static string ReadBytesRecieved()
        {
            return RegistryWork.getParameterValueFromRegistry(Transmitter.RegisterParameterBytesRecievedName, Transmitter.RegisterFolderPath, Transmitter.NOFIELD);
        }

        /// <summary>
        /// True whenever the parameter exists, whether it holds a percentage or the error value.
        /// </summary>
        public static bool isPercentageFieldExist()
        {
            string nofield = Transmitter.NOFIELD;
            if (RegistryWork.getParameterValueFromRegistry(Transmitter.RegisterParameterPercentageName, Transmitter.RegisterFolderPath, nofield) == nofield)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// True only on an exact string match, because Dwnlder stores the value as
        /// ProgressPercentage.ToString().
        /// </summary>
        public static bool isDownloadCompleted()
        {
            if (RegistryWork.getParameterValueFromRegistry(Transmitter.RegisterParameterPercentageName, Transmitter.RegisterFolderPath, Transmitter.NOFIELD) == Transmitter.Hundred100Value)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static bool isErrorDownloading()
        {
            if (RegistryWork.getParameterValueFromRegistry(Transmitter.RegisterParameterPercentageName, Transmitter.RegisterFolderPath, Transmitter.NOFIELD) == Transmitter.ErrorValue)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Stores val unchecked, so a caller can store the error value or reset the progress.
        /// </summary>
        public static void SetPercentage(string val)
        {
            RegistryWork.saveValueToRegistry(Transmitter.RegisterParameterPercentageName, val, Transmitter.RegisterFolderPath);
        }

        /// <summary>
        /// The second test keeps a missing "SharedData" parameter from counting as a match when
        /// WebSharedManagement itself equals NOFIELD.
        /// </summary>
        public static bool isManagmentByOrganization()
        {
            string parName = "SharedData";
            string template = Transmitter.WebSharedManagement;
            if (RegistryWork.getParameterValueFromRegistry(parName, Transmitter.RegisterFolderPath,
                Transmitter.NOFIELD)
                == template && template != Transmitter.NOFIELD)
            {
                return true;
            }else
            {
                return false;
            }
        }
    }
}
