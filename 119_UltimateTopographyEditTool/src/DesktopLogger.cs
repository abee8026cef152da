/*
 * Appends text lines to a log file on the desktop, but only while the injected check's IsValid
 * returns true. One lock object serialises every write, so concurrent callers don't interleave
 * their appends.
 */
using System;
using System.IO;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class DesktopLogger : INameHolder
{
    private readonly IValidatable2 mDataLogger;
    private string filepath;
    private object obj = new object();

    public DesktopLogger(IValidatable2 p_DataLogger)
    {
        mDataLogger = p_DataLogger;
    }

    /// <summary>
    /// Must run before any write that passes the check, because filepath is otherwise null and
    /// File.Create throws.
    /// </summary>
    public void InitialiseLogPath()
    {
        string path = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        filepath = Path.Combine(path, "LogForCopier.txt");
    }

    public void WriteLine(string text)
    {
        lock(obj)
        {
            if (!IsLoggingEnabled())
            {
                return;
            }

            if (!File.Exists(filepath))
            {
                File.Create(filepath).Dispose();
            }

            File.AppendAllText(filepath, text + "\n");
        }
    }

    private bool IsLoggingEnabled()
    {
        return mDataLogger.IsValid();
    }
}
