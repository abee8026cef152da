/*
 * Reads two machine identifiers. GetHdd uses COM late binding on a WScript.Shell instance to get
 * the drive of the application's startup folder and return its serial number. GetProc runs a WMI
 * query over signed drivers and returns the DeviceID of the first result. Neither method caches
 * anything, so each call repeats its lookup.
 */
using System;
using System.Management;
using System.Windows.Forms;

namespace SetProjectBasePoint.Common
{
    public static class UserId
    {
        public static long GetHdd()
        {
            Type wshType = Type.GetTypeFromProgID("WScript.Shell");
            object wshShell = Activator.CreateInstance(wshType);
            string startupPath = Application.StartupPath;
            // Members are invoked by name through reflection, so a misspelled or absent member
            // fails only at run time, with an exception.
            object driveName = wshType.InvokeMember(
                "DriveNameMember",
                System.Reflection.BindingFlags.InvokeMethod,
                null,
                wshShell,
                new object[] { startupPath }
            );
            object drive = wshType.InvokeMember(
                "GetDrive",
                System.Reflection.BindingFlags.InvokeMethod,
                null,
                wshShell,
                new object[] { driveName }
            );
            object isReady = wshType.InvokeMember(
                "ReadyStateMember",
                System.Reflection.BindingFlags.GetProperty,
                null,
                drive,
                null
            );
            // A drive that reports not ready returns -1 as a sentinel before any serial is read.
            if (!Convert.ToBoolean(isReady))
            {
                return -1L;
            }
            object serial = wshType.InvokeMember(
                "SerialNumber",
                System.Reflection.BindingFlags.GetProperty,
                null,
                drive,
                null
            );
            return Convert.ToInt64(serial);
        }

        public static string GetProc()
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select * FROM Win32_PnPSignedDriver");
            ManagementObjectCollection devices = searcher.Get();

            // Stays empty if the query returns no devices.
            string serial = "";

            // The loop stops after the first device, so the result depends on the order in which
            // WMI enumerates devices.
            foreach (ManagementObject device in devices)
            {
                serial = device["DeviceID"].ToString();
                break;
            }

            return serial;
        }
    }
}
