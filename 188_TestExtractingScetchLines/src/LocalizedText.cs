/*
 * Resolves display text for MultiLangKey values. Initialize opens a MultiLan over a
 * SurfaceProfile.dbf found relative to the install folder, and GetText asks it first. GetText
 * falls back to a built-in English dictionary when no translation comes back. If Initialize was
 * never called, only the dictionary is used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TestExtractingScetchLines.Common.MultilangManagerNS;

internal static class LocalizedText
{
    /// <summary>
    /// Stays null until Initialize runs; GetText reaches it through a null-conditional call, so it
    /// needs no separate check.
    /// </summary>
    private static MultiLan MultiLan;
    private static readonly Dictionary<MultiLangKey, string>
        MultiLanDic = new Dictionary<MultiLangKey, string>()
        {
            {MultiLangKey.FilterSelectTopography,"Surface topography"},
            {MultiLangKey.TdSurfaceProfileLine,"Surface Profile Line"},
            {MultiLangKey.TransactSurfaceProfile,"Surface Profile Line"},
        };

    public static void Initialize()
    {
        string mutilanDbfPath = Path.Combine(GetInstallFolder(), "LangModules", "SurfaceProfile.dbf");
        MultiLan = new MultiLan(mutilanDbfPath);
    }


    private static string GetInstallFolder()
    {
        var dllPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
        var loadFolder = Path.GetDirectoryName(dllPath);
        // Walks up at most ten folders from the assembly's folder, looking for one named exactly
        // "Lib" (a case-sensitive match). For example, a dll in .../Lib/Bin gives .../Lib/Bin
        // first, then .../Lib, which returns .../Lib/Apps.
        for (int i = 0; i < 10; i++)
        {
            string dirName = Path.GetFileName(loadFolder);
            if (string.IsNullOrWhiteSpace(dirName))
            {
                // The path has no folder name left, as at a drive root, so the walk stops.
                return string.Empty;
            }
            else if (!dirName.Equals("Lib"))
            {
                loadFolder = Directory.GetParent(loadFolder)?.FullName;
                if (string.IsNullOrWhiteSpace(loadFolder))
                {
                    return string.Empty;
                }
            }
            else
            {
                return Path.Combine(loadFolder, "Apps");
            }
        }
        // If the search fails, Initialize combines this empty string into the relative path
        // LangModules/SurfaceProfile.dbf.
        return string.Empty;
    }

    public static string GetText(MultiLangKey key)
    {
        var translated = MultiLan?.Translate(key.ToString());
        if (!string.IsNullOrWhiteSpace(translated))
        {
            return translated;
        }
        return GetStaticTranslation(key);
    }

    private static string GetStaticTranslation(MultiLangKey key)
    {
        // Keys missing from the dictionary yield an empty string, not an exception.
        if (!MultiLanDic.ContainsKey(key)) return string.Empty;
        return MultiLanDic[key];
    }
}
