using System;
using System.Collections;
using System.IO;
using System.Linq;

namespace PluginLib.Utils
{
    /// <summary>
    /// The library's log: errors, warnings and debug lines are appended to log.txt in LogDirectory
    /// (a folder per document once AddDirectory names one); SaveImagesPath is where the images that
    /// the tools render are written.
    /// </summary>
    public static class Log
    {
        private static readonly string RootDirectory = Path.Combine(Path.GetTempPath(), "PluginLib");

        public static string LogDirectory { get; private set; } = Path.Combine(RootDirectory, "Logs");

        public static string SaveImagesPath { get; set; } = Path.Combine(RootDirectory, "Images");

        /// <summary>
        /// Turns an element into the text written for it; other objects are written as they print.
        /// </summary>
        public static Func<object, string> ElementToStringConvector { get; set; }

        private static string LogFile => Path.Combine(LogDirectory, "log.txt");

        public static void AddDirectory(string docName)
        {
            LogDirectory = Path.Combine(RootDirectory, "Logs", docName ?? string.Empty);
        }

        public static void ClearLog()
        {
            if (File.Exists(LogFile))
                File.Delete(LogFile);
        }

        public static void Debug(object obj, string message) => WriteLog(ToText(obj), message, "DEBUG");

        public static Exception _GetException(Exception ex, string message) => new Exception(message, ex);

        public static void LogError(this Exception ex, string message = "") => WriteLog(ex.ToString(), message, "ERROR");

        public static void LogWarning(object obj, string message) => WriteLog(ToText(obj), message, "WARNING");

        public static void WriteLog(string text, string message, string title)
        {
            Directory.CreateDirectory(LogDirectory);
            File.AppendAllText(LogFile, $"{DateTime.Now:s} {title} {message}{System.Environment.NewLine}{text}{System.Environment.NewLine}");
        }

        public static void WriteLogs(string text) => WriteLog(text, string.Empty, "LOG");

        /// <summary>
        /// A list is written one item a line; an element through ElementToStringConvector.
        /// </summary>
        private static string ToText(object obj)
        {
            if (obj is IEnumerable items && !(obj is string))
                return string.Join(System.Environment.NewLine, items.Cast<object>().Select(ToText));
            return ElementToStringConvector != null && obj is Autodesk.Revit.DB.Element ? ElementToStringConvector(obj) : obj?.ToString() ?? "null";
        }
    }
}
