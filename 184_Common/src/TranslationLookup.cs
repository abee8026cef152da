/*
 * Resolves display text for MultiLangKey values. Initialize builds a MultiLan translator from a
 * file in a localization folder found by walking up from the assembly's directory. Translate2
 * falls back to a built-in table when the translator is absent or returns blank text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using SplitSpline.Common.MultilangManagerNS;

internal static class TranslationLookup
{
    private static MultiLan.MultiLan? multiLan;

    public static void Initialize()
    {
        multiLan = new MultiLan.MultiLan(Path.Combine(GetCommonLocalizationFolder(), StringResources.ar(-479588570)));
    }

    private static string GetCommonLocalizationFolder()
    {
        var location = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        // The search climbs at most ten levels and returns an empty path when the root is reached
        // or no folder matches.
        for (var i = 0; i < 10; i++)
        {
            var lastFolder = Path.GetFileName(location);
            if (string.IsNullOrWhiteSpace(lastFolder)) return string.Empty;
            if (lastFolder.Equals(StringResources.ar(-479588545)))
                return Path.Combine(location, StringResources.ar(-479588531));
            location = Directory.GetParent(location)?.FullName;
            if (string.IsNullOrWhiteSpace(location)) return string.Empty;
        }

        return string.Empty;
    }

    public static string Translate2(MultiLangKey key)
    {
        var trans = multiLan?.Translate(key.ToString());
        // Blank text from the translator, or no translator because Initialize never ran, falls
        // through to the built-in table.
        return string.IsNullOrWhiteSpace(trans) ? GetDefaultTranslation(key) : trans;
    }

    private static readonly Dictionary<MultiLangKey, string> engLang = new Dictionary<MultiLangKey, string>
    {
        { MultiLangKey.TransactGrSplitSplineText, StringResources.ar(-479588592) }
    };

    private static string GetDefaultTranslation(MultiLangKey key)
    {
        // A key missing from engLang yields an empty string rather than an exception.
        return !engLang.ContainsKey(key) ? string.Empty : engLang[key];
    }
}
