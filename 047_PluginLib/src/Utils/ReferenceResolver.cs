/*
 * Loads every other .dll in the directory of the running assembly so its types are available to
 * the process; a file that fails to load is logged by name and skipped.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace PluginLib.Utils
{
    public class ReferenceResolver
    {
        public ReferenceResolver()
        {
        }

        public static void ReloadReference()
        {
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            string directoryName = Path.GetDirectoryName(executingAssembly.Location);
            // The extension test is case-sensitive, so a file named with '.DLL' is not loaded.
            List<string> list = Directory.GetFiles(directoryName)
                .Where(dll => dll != executingAssembly.Location)
                .Where(dll => Path.GetExtension(dll) == ".dll")
                .ToList();
            foreach (string text in list)
            {
                try
                {
                    Assembly.LoadFrom(text);
                }
                catch
                {
                    Log.WriteLog("不能导入: " + Path.GetFileName(text), string.Empty, "加载Revit .Net库");
                }
            }
        }
    }
}
