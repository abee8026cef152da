/*
 * Reads two machine identifiers: the volume serial number of the drive the application starts
 * from, and the first processor's ProcessorId from WMI. Both methods are static, stateless and
 * independent of each other.
 */
using System;
using System.Management;
using System.Windows.Forms;

namespace RhinoImport.ExternalCommands
{
    public static class UserId
    {
        /// <summary>
        /// Uses the COM Scripting.FileSystemObject through dynamic binding and returns -1 when the
        /// drive is not ready.
        /// </summary>
        public static long GetHdd()
        {
            Type oType = Type.GetTypeFromProgID("Scripting.FileSystemObject");
            dynamic oFSO = Activator.CreateInstance(oType);
            dynamic drv = oFSO.GetDrive(oFSO.GetDriveName(Application.StartupPath));
            long id = drv.IsReady ? drv.SerialNumber : -1; // Volume serial number
            return id;
        }
        public static string GetProc()
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from Win32_Processor");
            ManagementObjectCollection col = searcher.Get();
            string result = string.Empty;
            // Only the first processor returned is read; with no results the empty string is
            // returned.
            foreach (ManagementObject queryObj in col)
            {
                result = queryObj["ProcessorId"].ToString();
                break;
            }
            return result;
        }
    }
}
