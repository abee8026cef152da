using AlignmentCreator.Properties;
using System;
using System.IO;
using System.Linq;
using System.Reflection;

/// <summary>
/// Finds the translation file and returns interface text, falling back to built-in resources when
/// no file entry exists.
/// </summary>
internal static class Localizer
{
    /// <summary>
    /// ресурс перевода
    /// </summary>
    public static MultiLan.MultiLan Translator;
    #region многоязычность 
    /// <summary>
    /// Имя папки мультиязычности.
    /// </summary>
    private static string langFolderName = "MultiLan";
    /// <summary>
    /// Имя файла мультиязычности.
    /// </summary>
    private static string langFileName = "MultyLanguageData.ini";

    /// <summary>
    /// Загрузить файл перевода
    /// </summary>
    public static void LoadTranslator()
    {
        // Searches up to ten folders upward from the assembly for a folder with this name.
        DirectoryInfo diProgram = GetDirectoryWithName(Assembly.GetExecutingAssembly(), nameof(AlignmentCreator), 10);
        if (diProgram?.Exists ?? false)
        {
            DirectoryInfo diLang = diProgram.GetDirectories().FirstOrDefault(d => d.Name == langFolderName);
            if (diLang?.Exists ?? false)
            {
                string pathIni = Path.Combine(diLang.FullName, langFileName);
                if (File.Exists(pathIni))
                {
                    Translator = new MultiLan.MultiLan(pathIni);
                }
            }
        }

        // Fallback: the language folder is looked for next to the parent of the path in the
        // environment variable, not inside that path.
        if (Translator is null)
        {
            string pathVariable = Environment.GetEnvironmentVariable("LANGUAGE_DATA_PATH");
            if (!string.IsNullOrWhiteSpace(pathVariable))
            {
                // GetParent takes a file or folder path, so for a value such as C:\A\B it returns
                // C:\A.
                DirectoryInfo diUppder = Directory.GetParent(pathVariable);
                if (diUppder?.Exists ?? false)
                {
                    string pathLang = Path.Combine(diUppder.FullName, langFolderName, langFileName);
                    if (File.Exists(pathLang))
                    {
                        Translator = new MultiLan.MultiLan(pathLang);
                    }
                }
            }
        }
    }
    /// <summary>
    /// реализация папки с именем Name вызывающей сборки
    /// </summary>
    /// <param name="executingAssembly">вызываемая сборка</param>
    /// <param name="name">имя</param>
    /// <param name="maxSearchLevelAboveExecute">максимальное количество уровней поиска выше вызывающей сборки</param>
    /// <returns></returns>
    private static DirectoryInfo GetDirectoryWithName(Assembly executingAssembly, string name, int maxSearchLevelAboveExecute)
    {
        DirectoryInfo diOut = null;

        string pathExecuting = executingAssembly?.Location;
        if(!string.IsNullOrWhiteSpace(pathExecuting))
        {
            string parentPath = Path.GetDirectoryName(pathExecuting);
            if (!string.IsNullOrWhiteSpace(parentPath))
            {
                DirectoryInfo diSearch = new DirectoryInfo(parentPath);
                int i = 0;
                // Level 0 is the assembly folder itself; with max 10, folders at levels 0 to 9 are
                // checked and null is returned past that or at the drive root.
                while (diSearch != null)
                {
                    if (i >= maxSearchLevelAboveExecute)
                    {
                        diOut =  null;
                        break;
                    }
                    string path = Path.Combine(diSearch.FullName, name);
                    if (Directory.Exists(path))
                    {
                        diOut =  new DirectoryInfo(path);
                        break;
                    }
                    diSearch = diSearch.Parent;
                    i++;
                }
            }
        }
        return diOut;
    }

    /// <summary>
    /// вытягиваем перевод
    /// </summary>
    /// <param name="name">имя</param>
    /// <returns>Строка перевода.</returns>
    public static string GetLocalizedText(string name)
    {
        try
        {
            // A null result means no translator or no entry; an empty string from the file is
            // still returned as is.
            string name1 = Translator?.Translate(name);
            if (name1 != null)
            {
                return name1;
            }
            string name2 = string.Empty;

            try
            {
                name2 = LocalizedStrings.ResourceManager?.GetString(name);
            }
            catch { }

            // Whitespace and missing resources both become empty, so callers never receive null.
            return string.IsNullOrWhiteSpace(name2) ? string.Empty : name2;
        }
        catch
        {
        }
        return string.Empty;
    }

    #endregion
}
