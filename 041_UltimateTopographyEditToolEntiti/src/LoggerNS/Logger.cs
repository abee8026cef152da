/*
 * Appends lines of text to a log file on the desktop, named by LogNS.GetLogName, but only while
 * the registry manager reports logging as enabled. Init must run before Append, because Append
 * writes to the path that Init builds. Append holds a shared lock so that concurrent callers write
 * their lines one at a time.
 */
using System;

namespace UltimateTopographyEditTool.Entities.LoggerNS
{
    internal class Logger : ILogger
    {
        private readonly CommonToolsNS.RegeditManagerNS.IRegeditManager _regeditManager;
        private string _path;
        private object _lock = new object();
        public Logger(CommonToolsNS.RegeditManagerNS.IRegeditManager regeditManager)
        {
            _regeditManager = regeditManager;
        }


        public void Init()
        {
            string logName;
            string communicationFolder = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            logName = $"{LogNS.GetLogName()}";
            _path = System.IO.Path.Combine(communicationFolder, logName);
        }


        public void Append(string text)
        {
            lock (_lock)
            {
                // The registry is checked on every call, so logging can be turned on or off while
                // the program runs.
                if (!IsActive())
                {
                    return;
                }

                if (!System.IO.File.Exists(_path))
                {
                    System.IO.File.Create(_path).Dispose();
                }

                System.IO.File.AppendAllText(_path, $"{text}{Environment.NewLine}");
            }
        }

        private bool IsActive()
        {
            return _regeditManager.IsLogging();
        }
    }
}
