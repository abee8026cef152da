using System.IO;
using System.Reflection;

namespace PointCloudAnalyzer; // the point cloud tool's own localizer: other parts hold global classes of the same name

/// <summary>
/// The interface texts in the user's language, from the tool's translation file.
/// </summary>
internal static class Localizer
{
    public static MultiLan.MultiLan Translator;

    /// <summary>
    /// Reads the translation file, MultiLan\MultyLanguageData.ini in the tool's folder (PointCloudAnalyzer),
    /// looked for beside the add-in and up to nine folders above it.
    /// </summary>
    public static void LoadTranslations()
    {
        var folder = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
        for (var level = 0; folder != null && level < 10; level++, folder = folder.Parent)
        {
            var path = Path.Combine(folder.FullName, nameof(PointCloudAnalyzer), "MultiLan", "MultyLanguageData.ini");
            if (File.Exists(path))
            {
                Translator = new MultiLan.MultiLan(path);
                return;
            }
        }
    }

    /// <summary>
    /// The translation of the text; null while no translation file is read (callers then take the text
    /// from the tool's resources).
    /// </summary>
    public static string Translate(string text)
    {
        return Translator?.Translate(text);
    }
}
