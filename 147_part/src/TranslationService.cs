/*
 * Provides localized strings. Initialize loads a MultiLan table from Multilang.txt in the add-in's
 * Resources folder, and Translate2 looks up each key by its enum name. Any key without a usable
 * translation falls back to built-in English text; this includes every key requested before
 * Initialize has run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using SnapSketchPlan.Entities.MultilangManagerNS;

internal sealed class TranslationService : ILocalizationService
{
    private MultiLan.MultiLan? _multiLanguage;

    private readonly Dictionary<MultiLangKey, string> _fallbackDictionary = new()
    {
        [MultiLangKey.FilterSelectPointText] = "Select a point or enter the exact elevation value",
        [MultiLangKey.TransactCreateSketchPlaneText] = "Create sketch plane",
        [MultiLangKey.TransactCreateVerticalSketchPlaneText] = "Create vertical sketch plane",
        [MultiLangKey.TransactGrSnapWorkPlaneText] = "Object snapping by the working plane",
        [MultiLangKey.TransactRestoreWorkPlaneText] = "Restore working plane",
        [MultiLangKey.LbWorkplaneElevation] = "Working plane elevation",
        [MultiLangKey.LbElevationBase] = "Elevation base",
        [MultiLangKey.ElTypeProjectBasePoint] = "Geodetic elevation of the Project Base Point",
        [MultiLangKey.ElTypeSurveyPoint] = "Geodetic elevation of the Project Survey Point",
        [MultiLangKey.ElTypeInternalOrigin] = "Absolute elevation",
        [MultiLangKey.ElTypeRelativeToSurface] = "Relative to an existing surface",
        [MultiLangKey.GroupNameLevels] = "Levels",
        [MultiLangKey.GroupNameAbsolute] = "Absolute",
    };

    public TranslationService()
    {
    }
    public void Initialize()
    {
        var directory = GetDirectory();
        _multiLanguage = new MultiLan.MultiLan(Path.Combine(directory, "Multilang.txt"));
    }

    private string GetDirectory()
    {
        // Walks up from the assembly folder, at most 10 levels, looking for a folder named exactly
        // SnapSketchPlan. From .../SnapSketchPlan/bin/Debug it checks Debug, then bin, then
        // SnapSketchPlan, and returns that folder's Resources subfolder.
        string? executingDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        for (int i = 0; i < 10; i++)
        {
            string lastDirectory = Path.GetFileName(executingDir);
            // Reaching the root, or running out of levels, yields an empty string; Initialize then
            // uses a bare relative Multilang.txt path.
            if (string.IsNullOrWhiteSpace(lastDirectory))
            {
                return string.Empty;
            }

            if (lastDirectory.Equals("SnapSketchPlan"))
            {
                return Path.Combine(executingDir, "Resources");
            }

            executingDir = Directory.GetParent(executingDir)?.FullName;
            if (string.IsNullOrWhiteSpace(executingDir))
            {
                return string.Empty;
            }
        }

        return string.Empty;
    }

    public string Translate2(MultiLangKey key)
    {
        string? translatedString = _multiLanguage?.Translate(key.ToString());

        // Null, empty or whitespace results are treated as untranslated.
        if (!string.IsNullOrWhiteSpace(translatedString))
            return translatedString!;

        return Fallback(key);
    }


    private string Fallback(MultiLangKey key)
    {
        // Keys that are absent from the fallback table return an empty string instead of throwing.
        if (!_fallbackDictionary.ContainsKey(key))
            return string.Empty;

        return _fallbackDictionary[key];
    }
}
