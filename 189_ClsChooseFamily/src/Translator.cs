/*
 * Lazily builds one shared MultiLan instance from a file path under the assembly's folder.
 * GetTranslator triggers that build. Translate throws InvalidOperationException until
 * GetTranslator has run at least once.
 */
using System;
using System.IO;
using System.Reflection;

namespace Cls_ChooseFamily
{
    internal sealed class Translator
    {
        private static MultiLan.MultiLan _translator;
        private static readonly object _lock = new object();

        public static MultiLan.MultiLan GetTranslator()
        {
            if (_translator == null)
            {
                Initialize();
            }
            return _translator;
        }

        private static void Initialize()
        {
            string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "";
            if (!string.IsNullOrEmpty(path))
            {
                string folder = path;
                // If the built folder does not exist, it falls back to a path under the parent of
                // the assembly's directory.
                if (!Directory.Exists(folder))
                {
                    string assemblyFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    folder = Path.Combine(Directory.GetParent(assemblyFolder)?.FullName, "");
                }
                // Checks again inside the lock, so concurrent first calls create only one
                // instance.
                lock (_lock)
                {
                    if (_translator == null)
                    {
                        _translator = new MultiLan.MultiLan(Path.Combine(folder, ""));
                    }
                }
            }
            else
            {
                // Reached when the assembly's directory cannot be determined.
                throw new Exception("");
            }
        }

        public static string Translate(string text)
        {
            if (_translator == null)
            {
                throw new InvalidOperationException("");
            }
            return _translator.Translate(text);
        }
    }
}
