/*
 * Appends an error record to a text file in the machine-wide common application data folder and,
 * on request, shows it to the user in a Revit task dialog. Each record holds a timestamp, the
 * plug-in label passed as the first argument, the message and error text, and separator lines. A
 * failure to write the file is ignored, so the dialog is still shown.
 */
using System;
using System.IO;
using System.Text;

sealed class ErrorLogger
{
    public static void LogError(string StrStackInfo,string StrMessage, string StrMessageErr, bool bNeedShow)
    {
        // Message and error detail are joined once and reused in both the log record and the
        // dialog text.
        String StrSource = StrMessage + "\n" + StrMessageErr;
        String StackInfo = GetLogUserName();
        String StrCommonData = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
        String strFile = StrCommonData + "\\LANNORIOExceptionLog.txt";
        try
        {
            // Append mode keeps earlier records and creates the file when it does not yet exist.
            using (StreamWriter LineWriter = new StreamWriter(strFile, true, Encoding.Default))
            {
                LineWriter.WriteLine(DateTime.Now.ToString() + "   Plug-In:   " + StrStackInfo);
                LineWriter.WriteLine("Revit Command:   " + StackInfo);
                LineWriter.WriteLine("StackInfo:");
                LineWriter.WriteLine(StrSource);
                LineWriter.WriteLine("-------------------------------------------------------------------------------------------------------");
                LineWriter.WriteLine("-------------------------------------------------------------------------------------------------------");
                LineWriter.WriteLine("Contoso Tools. ©  " + DateTime.Now.ToString() + " - All rights Reserved.  ");
            }
        }
        catch
        {
        }
        if (bNeedShow)
        {
            Autodesk.Revit.UI.TaskDialog.Show(StrStackInfo, StrSource + "\r\n\r\nAn internal error has occurred. Please contact the developer to get it in-depth investigated.\r\n\r\nTo help us finding the root cause, a copy of an error log file has been created at\r\n\r\n" + strFile + "\r\n\r\n" + Localizer.Translate("FilledRegion") + "\r\n\r\nThank you!");
        }
    }
    /// <summary>
    /// Returns an empty string, so the "Revit Command:" line is written with nothing after it.
    /// </summary>
    public static String GetLogUserName()
    {
        String str = String.Empty;
        return str;
    }
}
