/*
 * Keeps one shared MultiLan translator, loaded from a CSV file found beside the executing assembly
 * or in its parent folder, and provides static helpers that read, list, write and delete string
 * values under subkeys of the CurrentUser key returned by MyServices2.Computer.Registry. Each
 * registry helper opens its subkey itself, checks it with Folder_Exist, and closes the key handle
 * before returning. Value_Set creates a missing subkey through Folder_Create before writing.
 * Translate depends on Instance having been read first, because only the Instance getter triggers
 * loading.
 */
using Microsoft.Win32;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.IO;
using System.Reflection;
using MultiLan;

namespace Cls_ChooseGrid
{
    public sealed class LocalMultiLan
    {
        /// <summary>
        /// Holds the single translator. It stays null until the Instance getter is first read.
        /// </summary>
        private static MultiLan.MultiLan _multiLan;
        private static readonly object _lock = new object();

        public static MultiLan.MultiLan Instance
        {
            get
            {
                // This check skips locking once the translator is loaded. InitializeMultiLan
                // repeats the check under the lock, so concurrent first readers still create only
                // one MultiLan.
                if (_multiLan == null)
                {
                    InitializeMultiLan();
                }
                return _multiLan;
            }
        }

        private static void InitializeMultiLan()
        {
            // Builds the pyRevitLibrary path inside the assembly's own folder: an assembly in
            // folder X gives X\pyRevitLibrary.
            var baseCfPath = $@"{Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location)}\pyRevitLibrary";
            if (!string.IsNullOrEmpty(baseCfPath))
            {
                string dir = baseCfPath;
                // Falls back to the same folder name one level up: for an assembly in X\bin it
                // uses X\pyRevitLibrary. The fallback folder is not checked for existence before
                // use.
                if (!Directory.Exists(dir))
                {
                    string loc = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                    string parentDir = Directory.GetParent(loc)?.FullName;
                    dir = Path.Combine(parentDir, "pyRevitLibrary");
                }
                lock (_lock)
                {
                    if (_multiLan == null)
                    {
                        // The translator is built from pyRevitLangFilters.csv in whichever folder
                        // was chosen above.
                        _multiLan = new MultiLan.MultiLan(Path.Combine(dir, "pyRevitLangFilters.csv"));
                    }
                }
            }
            else
            {
                throw new Exception("No configuration define the link to the environment parameters");
            }
        }

        /// <summary>
        /// Translate does not load on demand. It throws InvalidOperationException unless Instance
        /// has already been read.
        /// </summary>
        public static string Translate(string key)
        {
            if (_multiLan == null)
            {
                throw new InvalidOperationException("Localization not initialized");
            }
            return _multiLan.Translate(key);
        }
    }

    public class RegistryStore
    {
        public RegistryStore()
        {
        }

        /// <summary>
        /// Opens the subkey read-only. A null result means the path is absent; when the key is
        /// found it is closed at once, so only the bool leaves the method.
        /// </summary>
        public static bool Folder_Exist(string Str_FolderPath)
        {
            bool Bool_Return = false;
            RegistryKey Rgstr_ProgramKey = null;
            Rgstr_ProgramKey = global::MyServices2.Computer.Registry.CurrentUser.OpenSubKey(Str_FolderPath, false);
            if (Information.IsNothing(Rgstr_ProgramKey))
            {
                Bool_Return = false;
            }
            else
            {
                Bool_Return = true;
                Rgstr_ProgramKey.Close();
            }
            return Bool_Return;
        }

        /// <summary>
        /// Leaves an existing subkey unchanged and otherwise creates it, including missing parent
        /// keys, then returns true whenever no exception is thrown.
        /// </summary>
        public static bool Folder_Create(string Str_FolderPath)
        {
            RegistryKey Rgstr_UserKey = global::MyServices2.Computer.Registry.CurrentUser;
            RegistryKey Rgstr_ProgramKey = Rgstr_UserKey.OpenSubKey(Str_FolderPath, true);
            if (Folder_Exist(Str_FolderPath))
            {
            }
            else
            {
                Rgstr_UserKey.CreateSubKey(Str_FolderPath);
            }
            Rgstr_ProgramKey = Rgstr_UserKey.OpenSubKey(Str_FolderPath, true);
            Rgstr_ProgramKey.Close();
            return true;
        }

        /// <summary>
        /// Str_Value is assigned only when the subkey and the named value both exist, so on a false
        /// return the caller's earlier string is kept. Conversions.ToString turns non-string
        /// registry data into its string form.
        /// </summary>
        public static bool Value_Get(string Str_FolderPath, string Str_PrmName, ref string Str_Value)
        {
            bool Bool_Return = false;
            RegistryKey Rgstr_UserKey = global::MyServices2.Computer.Registry.CurrentUser;
            RegistryKey Rgstr_ProgramKey = Rgstr_UserKey.OpenSubKey(Str_FolderPath, false);
            if (Folder_Exist(Str_FolderPath))
            {
                if (Information.IsNothing(Rgstr_ProgramKey.GetValue(Str_PrmName)))
                {
                    Bool_Return = false;
                }
                else
                {
                    Bool_Return = true;
                    Str_Value = Conversions.ToString(Rgstr_ProgramKey.GetValue(Str_PrmName));
                }
            }
            else
            {
                Bool_Return = false;
            }
            if (!Information.IsNothing(Rgstr_ProgramKey))
            {
                Rgstr_ProgramKey.Close();
            }
            return Bool_Return;
        }

        /// <summary>
        /// Str_Res is overwritten whenever the subkey exists, possibly with an empty array, and is
        /// left untouched otherwise. The method returns true only when at least one value name was
        /// found.
        /// </summary>
        public static bool Names_Get(string Str_FolderPath, ref string[] Str_Res)
        {
            bool Bool_Return = false;
            RegistryKey Rgstr_UserKey = global::MyServices2.Computer.Registry.CurrentUser;
            RegistryKey Rgstr_ProgramKey = Rgstr_UserKey.OpenSubKey(Str_FolderPath, false);
            if (Folder_Exist(Str_FolderPath))
            {
                Str_Res = Rgstr_ProgramKey.GetValueNames();
                {
                    Bool_Return = true;
                    if (Str_Res.Length > 0) { }
                    else
                    {
                        Bool_Return = false;
                    }
                }
            }
            if (Information.IsNothing(Rgstr_ProgramKey))
            {
            }
            else
            {
                Rgstr_ProgramKey.Close();
            }
            return Bool_Return;
        }

        /// <summary>
        /// Opens the subkey writable and deletes the value only if it is present. A missing subkey
        /// or value is not treated as an error, and the method always returns true.
        /// </summary>
        public static bool Value_Delete(string Str_FolderPath, string Str_PrmName)
        {
            RegistryKey Rgstr_UserKey = global::MyServices2.Computer.Registry.CurrentUser;
            RegistryKey Rgstr_ProgramKey = Rgstr_UserKey.OpenSubKey(Str_FolderPath, true);
            if (Folder_Exist(Str_FolderPath))
            {
                if (Information.IsNothing(Rgstr_ProgramKey.GetValue(Str_PrmName)))
                {
                }
                else
                {
                    Rgstr_ProgramKey.DeleteValue(Str_PrmName);
                }
            }
            if (!Information.IsNothing(Rgstr_ProgramKey))
            {
                Rgstr_ProgramKey.Close();
            }
            return true;
        }

        /// <summary>
        /// Any existing value with this name is overwritten. When the subkey is missing, it is
        /// created through Folder_Create and reopened writable before the write.
        /// </summary>
        public static bool Value_Set(string Str_FolderPath, string Str_PrmName, string Str_Value)
        {
            bool Bool_Return = false;
            RegistryKey Rgstr_UserKey = global::MyServices2.Computer.Registry.CurrentUser;
            RegistryKey Rgstr_ProgramKey = Rgstr_UserKey.OpenSubKey(Str_FolderPath, true);
            if (Folder_Exist(Str_FolderPath))
            {
                if (Information.IsNothing(Rgstr_ProgramKey.GetValue(Str_PrmName)))
                {
                }
            }
            else
            {
                Bool_Return = Folder_Create(Str_FolderPath);
                if (Bool_Return == false)
                {
                    Rgstr_ProgramKey.Close();
                    return Bool_Return;
                }
                Rgstr_ProgramKey = Rgstr_UserKey.OpenSubKey(Str_FolderPath, true);
            }
            // Passing a string makes SetValue store the value as a registry string (REG_SZ).
            Rgstr_ProgramKey.SetValue(Str_PrmName, Str_Value);
            Bool_Return = true;
            Rgstr_ProgramKey.Close();
            return Bool_Return;
        }
    }
}
