/*
 * Supplies the slope tool's user-facing texts and its icon. Initialize loads a translations file
 * found by walking up from the assembly's folder. GetText asks that translator first and falls
 * back to a built-in English dictionary, returning an empty string for keys found in neither.
 * Until Initialize runs, every text comes from the dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using MatchSlope.Common;
using MatchSlope.Common.MultilangManagerNS;

namespace MatchSlope; // the slope tool's own texts: other parts hold global classes of the same name

internal static class LocalizationHelper
{
    private static MultiLan.MultiLan multiLan;
    /// <summary>
    /// Fallback texts, used whenever the translator is not loaded or returns a blank result.
    /// </summary>
    private static Dictionary<MultiLangKey, string> languagesDictionary =
        new Dictionary<MultiLangKey, string>()
        {
            { MultiLangKey.BtnCancelText , "Cancel"},
            { MultiLangKey.BtnOkText , "Ok"},
            { MultiLangKey.CaptionMatchSlope , "Match Slope"},
            { MultiLangKey.FilterSelectSlabsForEditingText , "Select slabs for editing"},
            { MultiLangKey.FilterSelectTargetSlabsText , "Select target slabs"},
            { MultiLangKey.LbAccuracyText , "Accuracy"},
            { MultiLangKey.LbMatchMethodText , "Match method"},
            { MultiLangKey.LbMatchSlopeText , "Match Slope"},
            { MultiLangKey.LbRelatedElevationText , "Related elevation"},
            { MultiLangKey.LbResetExistingShapeText , "Reset existing shape"},
            { MultiLangKey.StrBaseToBase , "Base to base"},
            { MultiLangKey.StrBaseToTop , "Base to top"},
            { MultiLangKey.StrHide , "Hide"},
            { MultiLangKey.StrNo , "No"},
            { MultiLangKey.StrShow , "Show"},
            { MultiLangKey.StrTopToBase , "Top to base"},
            { MultiLangKey.StrTopToTop , "Top to top"},
            { MultiLangKey.TransactGrMatchSlopeText , "TransactGrMatchSlope"},
            { MultiLangKey.TransactGrSelectionText , "TransactGrSelection"},
            { MultiLangKey.TxtItemSelectedText , "Items Selected:"},
            { MultiLangKey.ProgressBarTitle , "Match Slope"},
            {MultiLangKey.MsgNoSuitableFaces, "Existing shape has no suitable faces for matching!" }
        };
    public static void Initialize()
    {
        multiLan = new MultiLan.MultiLan(Path.Combine(GetThisAssemblyFolder(), "Translations/Labels.xml"));
    }
    public static System.Windows.Media.ImageSource GetIconSource()
    {
        try
        {
            // A new BitmapImage is built from the resource icon's URI, and any exception on the
            // way yields null.
            var icon = MultiLan.ResourceConfigurator.Icon;
            System.Windows.Media.Imaging.BitmapImage src = new System.Windows.Media.Imaging.BitmapImage();
            src.BeginInit();
            src.UriSource = icon.UriSource;
            src.EndInit();
            return src;
        }
        catch
        {
            return null;
        }
    }

    private static string GetThisAssemblyFolder()
    {
        // Walks up at most ten folders from the assembly, looking for one named MatchSlope.addin,
        // and returns its MatchSlope subfolder. For an assembly in X/MatchSlope.addin/bin, the
        // first pass sees bin and moves up, and the second pass matches and returns
        // X/MatchSlope.addin/MatchSlope. Reaching a root or using up the ten steps returns an
        // empty string.
        var dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        for (int i = 0; i < 10; i++)
        {
            var folderName = Path.GetFileName(dir);
            if (string.IsNullOrWhiteSpace(folderName))
            {
                return string.Empty;
            }    
            if (!folderName.Equals("MatchSlope.addin"))
            {
                dir = Directory.GetParent(dir)?.FullName;
                if (string.IsNullOrWhiteSpace(dir))
                {
                    return string.Empty;
                }
            }
            else
            {
                return Path.Combine(dir, "MatchSlope");
            }
        }

        return string.Empty;
    }

    public static string GetText(MultiLangKey multiLangKey)
    {
        // multiLan is null before Initialize, so the null-conditional call yields null and the
        // dictionary is used instead.
        var trans = multiLan?.Translate(multiLangKey.ToString());
        if (!string.IsNullOrWhiteSpace(trans))
        {
            return trans;
        }
        return GetFromDictionary(multiLangKey);
    }

    private static string GetFromDictionary(MultiLangKey multiLangKey)
    {
        // A key missing from the dictionary gives an empty string rather than throwing.
        if (!languagesDictionary.ContainsKey(multiLangKey))
        {
            return string.Empty;
        }
        return languagesDictionary[multiLangKey];
    }
}
