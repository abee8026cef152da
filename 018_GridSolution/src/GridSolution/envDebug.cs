/*
 * Appends a diagnostic record to a text file in the user's Documents folder and can tell the user
 * where it was written. Show builds the file name from its subcaption and maintext arguments and
 * opens the file in append mode. It writes a timestamped header, then the machine description that
 * systemInfo builds from three WMI queries, and then the combined message text.
 */
using System;
using System.IO;
using System.Management;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using MultiLan;

using Grid = Autodesk.Revit.DB.Grid;
using View = Autodesk.Revit.DB.View;
using System.Security.Permissions;


namespace GridSolution
{
    internal class envDebug
    {
        public static void Show(string caption, string subcaption, string maintext = "", bool onScreen = false)
        {
            string assName = $"{subcaption}:{maintext}";

            string otp = subcaption + ":" + maintext;
            // The file name is subcaption and maintext joined by a colon, with ".txt" added; the
            // append flag on the writer creates the file if it is absent and otherwise adds to its
            // end.
            string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments) + @"\" + assName + ".txt";

            string sysInfo = "SystInfo.txt";

            using (StreamWriter writer = new StreamWriter(path, true, System.Text.Encoding.Default))
            {
                // Header line: current time, the name part, then caption, separated by dash runs.
                writer.WriteLine(string.Format(@"{0}-----{1}------{2}", DateTime.Now, assName, caption));

                //Rendszer info
                writer.WriteLine(@"systemInfo: " + systemInfo());
                // sysInfo holds only the literal text "SystInfo.txt", so this text is written
                // before and after otp and again on the closing line.
                writer.WriteLine(sysInfo);
                writer.WriteLine(otp);
                writer.WriteLine(sysInfo);

                writer.WriteLine(string.Format(@"{0} Documents path: {1}", DateTime.Now, sysInfo));
            }
            // visszajelzes 
            if (onScreen)
                TaskDialog.Show(caption, $@"{subcaption}: {sysInfo} 
{System.Environment.NewLine}Hibadokumentuma elkészült a következő helyen: {System.Environment.NewLine}'{path}' {System.Environment.NewLine} Beállítások menüpontjában a hibaelküldéshez");

        }
        /// <summary>
        /// Returns one comma-separated string in which each entry is a value tuple turned into
        /// text, so a label and a WMI property value appear as "(NumberOfProcessors:, 8), ".
        /// </summary>
        public static string systemInfo()
        {

            string info = "";

            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_ComputerSystem");
            // Runs once per returned instance; a property with a null value prints as nothing
            // after the label inside the parentheses.
            foreach (ManagementObject share in searcher.Get())
            {
                info += (@"ComputerSystemType:", share["SystemType"]) + ", ";
                info += (@"CompSys:", share["Manufacturer"]) + ", ";
                info += (@"ModelName:", share["Model"]) + ", ";
                info += (@"Memory:", share["TotalPhysicalMemory"]) + ", ";
                info += (@"Domain:", share["Domain"]) + ", ";
                info += (@"Domain:", share["UserName"]) + ", ";
                info += (@"CompSys:", share["Locale"]) + ", ";
                info += (@"OEM:", share["PrimaryOwnerContact"]) + ", ";
                info += (@"TimeZone:", share["PCSystemType"]) + ", ";
                info += (@"OwnWorkGroup:", share["Workgroup"]) + ", ";
                info += (@"CardName:", share["BootROMSupported"]) + ", ";
                info += (@"NumberOfProcessors:", share["NumberOfProcessors"]) + ", ";
                info += (@"SystemFamily:", share["SystemFamily"]) + ", ";
                info += (@"SystemSKU:", share["SystemSKUNumber"]) + ", ";
                info += (@"SystemType:", share["CurrentTimeZone"]) + ", ";
            }
            searcher = new ManagementObjectSearcher(
          "SELECT * FROM Win32_ComputerSystemProduct");
            foreach (ManagementObject share in searcher.Get())
            {
                info += (@"ComputerSystemType:", share["Caption"]) + ", ";
                info += (@"CompSys:", share["IdentifyingNumber"]) + ", ";
                info += (@"ModelName:", share["Name"]) + ", ";
                info += (@"Memory:", share["Vendor"]) + ", ";
                info += (@"Domain:", share["Version"]) + ", ";

            }

            ManagementObjectSearcher query = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive");
            // This label is always appended, even when the disk query returns no drives.
            info += @"CPU:Kiíratások :";
            foreach (ManagementObject obj in query.Get())
            {
                // Size is in bytes; dividing by 1024 three times and rounding to two places turns
                // 512110190592 into 476.94, and a null Size converts to 0.
                info +=
                    (@"Model:", obj["Model"], @",Size:", Math.Round(Convert.ToDouble(obj["Size"]) / 1024 / 1024 / 1024, 2), @",InterfaceType: ", obj["InterfaceType"])
                    + ", ";
            }


            return info;
        }



    }

}
