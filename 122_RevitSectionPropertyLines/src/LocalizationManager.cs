/*
 * Serves translated strings. LoadTranslator opens a MultiLang.ini found in a multilang folder
 * under the nearest Addins ancestor of the assembly. Translate2 asks that file first and falls
 * back to a built-in table.
 */
using System.IO;
using System.Reflection;
using RevitSectionPropertyLines.Entities.MultilangManagerNS;

internal sealed class LocalizationManager : ILocalizationSource
{
    private MultiLan.MultiLan _multiLan;

    private readonly System.Collections.Generic.Dictionary<MultiLangKey, string> _translator =
        new System.Collections.Generic.Dictionary<MultiLangKey, string>
        {
            {MultiLangKey.TransactCreatePropertyLinesSection, "Create property lines<section>"}
        };


    public void LoadTranslator()
    {
        var root = GetProjectRoot();

        var path = Path.Combine(root, "MultiLang.ini");

        _multiLan = new MultiLan.MultiLan(path);
    }

    /// <summary>
    /// Walks up at most ten levels from the assembly folder, starting with that folder itself. For
    /// …\Addins\2024\Plugin it checks Plugin, then 2024, then matches Addins and returns
    /// Addins\multilang. The name match is case-sensitive, and reaching the root or the tenth level
    /// yields an empty string.
    /// </summary>
    private string GetProjectRoot()
    {
        var path = Path.GetDirectoryName(Assembly.GetExecutingAssembly()
            .Location);

        for (var i = 0; i < 10; i++)
        {
            var fileName = Path.GetFileName(path);

            if (string.IsNullOrWhiteSpace(fileName)) return string.Empty;

            if (!fileName.Equals("Addins"))
            {
                path = Directory.GetParent(path)
                    ?.FullName;

                if (string.IsNullOrWhiteSpace(path)) return string.Empty;
            }
            else
            {
                return Path.Combine(path, "multilang");
            }
        }

        return string.Empty;
    }

    public string Translate2(MultiLangKey key)
    {
        var value = _multiLan?.Translate(key.ToString());
        if (!string.IsNullOrWhiteSpace(value)) return value;

        return BuildInTranslate(key);
    }

    private string BuildInTranslate(MultiLangKey key)
    {
        if (!_translator.ContainsKey(key)) return string.Empty;

        return _translator[key];
    }
}
