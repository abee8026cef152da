/*
 * Appends lines of text to a file on the desktop, but only while the injected IRegeditManager
 * reports IsLogging as true; Init must run before Append so the file path is set.
 */
using System;
using System.IO;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RegeditManagerNS;

namespace UltimateTopographyEditTool.Entities.LoggerNS;

internal class Logger: ILogger
{
    private object _lock = new object();
    private readonly IRegeditManager _regeditManager;
    private string _path;

    public Logger(IRegeditManager regeditManager)
    {
        _regeditManager = regeditManager;
    }

    public void Init()
    {
        string fileName = "Logger.txt";
        string userPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
        _path = Path.Combine(userPath, fileName);
    }
        
    public void Append(string text)
    {

        // The lock keeps concurrent callers from interleaving their writes, and the logging flag
        // is checked again on every call.
        lock (_lock)
        {
            if (!IsActive())
                return;

            // The stream that File.Create returns is disposed at once so that no handle stays open
            // on the file before appending.
            if (!File.Exists(_path))
                File.Create(_path).Dispose();

            // Each entry ends with a bare "\n", whatever the platform's line ending is.
            File.AppendAllText(_path, text + "\n");

        }
    }

    private bool IsActive()
    { 
        return _regeditManager.IsLogging();
    }
}
