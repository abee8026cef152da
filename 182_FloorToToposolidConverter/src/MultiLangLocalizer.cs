/*
 * Translates message keys, first through a MultiLan file found near the add-in assembly and then
 * through a built-in dictionary. Initialize builds the MultiLan reader; until it runs, _multilan
 * is null and Translate2 uses only the dictionary. A key found in neither place yields an empty
 * string.
 */
using FloorToToposolidConverter;
using FloorToToposolidConverter.Entities;
using FloorToToposolidConverter.Entities.MultilangManagerNS;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

internal sealed class MultiLangLocalizer : ILocalizer
{
    private MultiLan.MultiLan _multilan;
    /// <summary>
    /// Fallback texts, used when the MultiLan lookup returns null, empty or whitespace for a key.
    /// </summary>
    private readonly Dictionary<MultiLangKey, string> _mainTranslatorDictionary = new Dictionary<MultiLangKey, string>
    {
        {MultiLangKey.WindowTitle, Translator.FloorToToposolidConverter},
        {MultiLangKey.MainLabelFirstPart, Translator.SelectDefaultSettings},
        {MultiLangKey.MainLabelSecondPart, Translator.PlaseValuesBelow},
        {MultiLangKey.LbBaseLevel, Translator.LbBaseLevel},
        {MultiLangKey.LbFamilyType, Translator.LbFamilyType},
        {MultiLangKey.BtnOk, Translator.BtnOk},
        {MultiLangKey.BtnCancel, Translator.BtnCancel},
        {MultiLangKey.TransactionGroupName, Translator.TransactionGroupName},
        {MultiLangKey.GroupNameLevels, Translator.GroupNameLevels },
        {MultiLangKey.GroupNameOthers, Translator.GroupNameOthers},
        {MultiLangKey.GroupNamePreserveLevel, Translator.GroupNamePreserveLevel },
        {MultiLangKey.GroupNameFindOrCreateSimilarType,Translator.GroupNameFindOrCreateSimilarType},
        {MultiLangKey.GroupNameToposolidType,Translator.GroupNameToposolidType},
        {MultiLangKey.GroupNameOtherType,Translator.GroupNameOthers},
        {MultiLangKey.SelectionFloorText, Translator.SelectionFloorText},
        {MultiLangKey.MsgCanNotRebuildOpenings, Translator.MsgCanNotRebuildOpenings },
        {MultiLangKey.BtnCancelCanNotRebuildOpenings, Translator.BtnCancelCanNotRebuildOpenings },
        {MultiLangKey.MsgOpeningsWereMadeBySplit, Translator.MsgOpeningsWereMadeBySplit },
        {MultiLangKey.MsgRebuildSketchMessageMain, Translator.MsgRebuildSketchMessageMain },
        {MultiLangKey.MsgRebuildSketchMessageRebuild, Translator.MsgRebuildSketchMessageRebuild },
        {MultiLangKey.MsgRebuildSketchMessageExclude, Translator.MsgRebuildSketchMessageExclude },

    };

    public void Initialize()
    {
        string assemblyDir = GetAssemblyDir();
        // If no localization folder was found, the directory is empty and Path.Combine returns
        // just the file name.
        _multilan = new MultiLan.MultiLan(Path.Combine(assemblyDir, Translator.MultlangFileName));
    }

    private string GetAssemblyDir()
    {
        string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        // Climbs at most ten folders from the assembly folder to one named AdAssembliesFolderName
        // (exact, case-sensitive match) and returns its LocalizationFolderName subfolder. Example:
        // starting from <root>\<AdAssembliesFolderName>\bin, the first pass sees bin and steps up,
        // and the second pass matches.
        for (int i = 0; i < 10; i++)
        {
            string dirName = Path.GetFileName(dir);
            // At a drive root GetFileName is empty, so the search stops there.
            if (string.IsNullOrWhiteSpace(dirName))
                return string.Empty;
            if (!dirName.Equals(Translator.AdAssembliesFolderName))
            {
                dir = Directory.GetParent(dir)?.FullName;
                if (string.IsNullOrWhiteSpace(dir))
                    return string.Empty;
                continue;
            }

            return Path.Combine(dir, Translator.LocalizationFolderName);
        }
        return string.Empty;
    }

    public string Translate2(MultiLangKey multilangKey)
    {
        // The enum member name is the MultiLan lookup key.
        String res = _multilan?.Translate(multilangKey.ToString());
        if (!string.IsNullOrWhiteSpace(res))
            return res;
        return GetFromMainTranslator(multilangKey);
    }

    private string GetFromMainTranslator(MultiLangKey multilangKey)
    {
        if (!_mainTranslatorDictionary.ContainsKey(multilangKey))
            return string.Empty;
        return _mainTranslatorDictionary[multilangKey];
    }
}
