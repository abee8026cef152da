/*
 * Looks up localized UI text in a MultiLan catalog loaded from a data file, and falls back to
 * built-in texts for each key. Initialize must run first to set the shared catalog. Until then
 * Translate2 serves only the defaults.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using TestExtractingScetchLines.Common.MultilangManagerNS;

static class Localization
{
    private static MultiLan multiLan;

    /// <summary>
    /// These fallback texts apply when the catalog is not loaded or returns a blank text. A key
    /// missing here yields an empty string.
    /// </summary>
    private static Dictionary<MultiLangKey, string> defaultTexts = new Dictionary<MultiLangKey, string>
    {
        { MultiLangKey.FilterSelectTopography, "Filter_TopoName" },
        { MultiLangKey.TdSurfaceProfileLine, "TransactionGroup_SurfaceProfileLine" },
        { MultiLangKey.TransactSurfaceProfile, "Transaction_SurfaceProfile" },
    };

    public static void Initialize()
    {
        // If the launcher directory is not found, the empty string makes Path.Combine return just
        // the file name.
        multiLan = new MultiLan(Path.Combine(GetLauncherDirectory(), "MultiLanguage.dat"));
    }

    /// <summary>
    /// Climbs at most ten levels from the executing assembly's folder until it finds a folder named
    /// TestExtractingScetchLines, then returns that folder's RevitAPILauncher subfolder. For
    /// example, starting from ...\TestExtractingScetchLines\bin\Debug it climbs twice. It returns
    /// empty at the filesystem root or after ten misses.
    /// </summary>
    private static string GetLauncherDirectory()
    {
        // 대상 폴더명
        string targetDirName = "TestExtractingScetchLines";

        // 현재 코드의 위치
        string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        // 10건을 넘어가면 종료
        for (int i = 0; i < 10; i++)
        {
            // 마지막 폴더명 추출
            string folderName = Path.GetFileName(dir);

            // 추출한 폴더명이 Null이거나 Empty라면 종료 (과정에 문제 발생)
            if (String.IsNullOrWhiteSpace(folderName))
            {
                return String.Empty;
            }

            // Revit API Launcher가 있는 상위폴더까지 접근
            if (!folderName.Equals(targetDirName))
            {
                // 상위폴더로 이동
                dir = Directory.GetParent(dir)?.FullName;

                // 유효성 체크
                if (String.IsNullOrWhiteSpace(dir))
                {
                    return String.Empty;
                }
                continue;
            }

            return Path.Combine(dir, "RevitAPILauncher");
        }

        return String.Empty;
    }

    public static string Translate2(MultiLangKey key)
    {
        string translate = multiLan?.Translate(key.ToString());
        // A whitespace-only translation counts as missing, so the default is used instead.
        if (!String.IsNullOrWhiteSpace(translate))
        {
            return translate;
        }

        return GetDefault(key);
    }

    private static string GetDefault(MultiLangKey key)
    {
        // Default 값이 없다면 Empty 반환
        if (!defaultTexts.ContainsKey(key))
        {
            return String.Empty;
        }
        return defaultTexts[key];
    }
}
