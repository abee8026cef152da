/*
 * Supplies UI strings by enum key. A MultiLan translation file is tried first, then a built-in
 * English dictionary, then an empty string. BuildTranslationLib loads that file from a language
 * folder found by walking up from the assembly location; until it runs, or when the file has no
 * usable entry, GetText falls back to English. ExportDefaults writes the English defaults as
 * Name=Text lines, using the same enum names GetText passes to MultiLan. GetIcon copies the icon
 * URI from MultiLan's resource configuration.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.AccessControl;
using System.Text;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ColorAnalyseCommonSchemas;
using ColorAnalyseCommonSchemas.Entities.MultilangManagerNS;

namespace ColorAnalyseCommonSchemas;

internal sealed class Translator : IMultilangProvider
{
    /// <summary>
    /// Null until BuildTranslationLib runs; GetText reads it with ?. so it also works before that.
    /// </summary>
    private MultiLan.MultiLan _multiLan = null;

    /// <summary>
    /// English fallback keyed by enum; keys missing here make GetText return an empty string when
    /// no translation exists. It is also the only source for ExportDefaults.
    /// </summary>
    private Dictionary<MultiLangKey, string> _defaultLanguageDictionary =
        new Dictionary<MultiLangKey, string>() {
            { MultiLangKey.BtnApply, "Apply" },
            { MultiLangKey.BtnCancel, "Cancel" },
            { MultiLangKey.BtnChange, "Change" },
            { MultiLangKey.BtnCreateNewRange, "Create New Range" },
            { MultiLangKey.BtnDeleteLine, "Delete Line" },
            { MultiLangKey.BtnGetFromExistingRange, "Get From Existing Range" },
            { MultiLangKey.BtnOk, "OK" },
            { MultiLangKey.BtnRebuildRange, "Rebuild Range" },
            { MultiLangKey.BtnResetRangeSettings, "Reset Range Settings" },
            { MultiLangKey.BtnSetPreviousRange, "Set Previous Range" },
            { MultiLangKey.BtnSplit, "Split" },
            { MultiLangKey.CaptionElevationAnalysis, "Elevation Analysis" },
            { MultiLangKey.CaptionSlopeAnalysis, "Slope Analysis" },
            { MultiLangKey.DgtcEndValue, "End Value" },
            { MultiLangKey.DgtcRangeColor, "Range Color" },
            { MultiLangKey.DgtcStartValue, "Start Value" },
            { MultiLangKey.FilterSelectTopographySurface, "Filter: Select Topography surface" },
            { MultiLangKey.GbAdvancedSplitSettings, "Advanced Split Settings" },
            { MultiLangKey.GbRangeSettings, "Range Settings" },
            { MultiLangKey.LbApplyAdvancedRangeSplit, "Apply advanced range split?" },
            { MultiLangKey.LbDoYouWantToRebuildIt, "Do you want to rebuild it?" },
            { MultiLangKey.LbNumberOfRanges, "Number of Ranges:" },
            { MultiLangKey.LbRangeCapacity, "Range Capacity:" },
            { MultiLangKey.LbSlopeAnalysisTool, "Slope Analysis Tool" },
            { MultiLangKey.LbSplitRangeInterval, "Split Range Interval:" },
            { MultiLangKey.LbSplitRangeValue, "Split Range Value:" },
            { MultiLangKey.LbToContinue, "To continue an analysis please select one of the ranges in Range" +
            "Settings panel of Analysis Tool window and then press Reset Range Settings button." },
            { MultiLangKey.LbToposurfaceIsAlreadyExist, "Topo surface is already exist. Please select or delete it an try again" },
            { MultiLangKey.LinePatternName, "ArchIntelligence_Surface Analysis Line Pattern" },
            { MultiLangKey.LineStyleName, "ArchIntelligence_Surface Analysis" },
            { MultiLangKey.TransactCreateDirShape, "Create direct shape" },
            { MultiLangKey.TransactGrElevationAnalysis, "Elevation Analysis" },
            { MultiLangKey.TransactGrSlopeAnalysis, "Slope Analysis" },
            { MultiLangKey.TransactSaveRangeLegendSettings, "Revision levels apply" },
            { MultiLangKey.MsgDirectShapeDeleteWarning, "To rebuild analysis scheme, applied to base surface you have to first delete it and all its dependent elements.\r\n\r\n Do you want to delete it?" },
            { MultiLangKey.MsgDefaultSettingWarning, "Do you want to revert all ranges in Current Selection section, including all \"Name\" field, to initial values?" },
            { MultiLangKey.GrpBoxTitleCurrentSelection, "Current Selection" },
            { MultiLangKey.LbMaxValueElevation, "Max elevation:" },
            { MultiLangKey.LbMinValueElevation, "Min elevation:" },
            { MultiLangKey.LbMaxValueSlope, "Max value:" },
            { MultiLangKey.LbMinValueSlope, "Min value:" },
            { MultiLangKey.LbBaseElevation, "Base elevation:" },
            { MultiLangKey.GroupInternalOrigin, "Internal origin" },
            { MultiLangKey.GroupProjectBasePoint, "Project base point" },
            { MultiLangKey.GroupRelativeSurface, "Relative surface:" },
            { MultiLangKey.GroupSurveyPoint, "Survey point" },
            { MultiLangKey.BtnFinish, "Finish" },
            { MultiLangKey.GrpBoxTitleScheme, "Scheme" },
            { MultiLangKey.LbAnalysisScheme, "Analysis Scheme:" },
            { MultiLangKey.BtnEditScheme, "Edit Scheme:" },
            { MultiLangKey.LbPreview, "Preview:" },
            { MultiLangKey.TxtBelow, "Below" },
            { MultiLangKey.TxtAbove, "Above" },
            { MultiLangKey.TitleEditAnalyseScheme, "Edit Analyse Schem" },
            { MultiLangKey.LbAnalysisType, "Analysis Type:"},
            { MultiLangKey.BtnDelete, "Delete"},
            { MultiLangKey.BtnDuplicate, "Duplicate" },
            { MultiLangKey.BtnRename, "Rename"},
            { MultiLangKey.GrpBoxTitleRangeSettings, "Range Settings"},
            { MultiLangKey.LbColorScale, "Color Scale:"},
            { MultiLangKey.LbStartValue, "Start Value:"},
            { MultiLangKey.LbEndValue, "End Value:"},
            { MultiLangKey.LbSchemeRule, "Scheme Rule:"},
            { MultiLangKey.BtnPreviewRanges, "Preview Ranges"},
            { MultiLangKey.AnalysisTypeElevation, "Elevation"},
            { MultiLangKey.AnalysisTypeSlope, "Slope"},
            { MultiLangKey.NameNumberOfRanges, "Number of Ranges:"},
            { MultiLangKey.NameRangeInterval, "Range Interval:"},
            { MultiLangKey.LbPreviousName, "Previous name:" },
            { MultiLangKey.LbNewName, "New name:" },
            { MultiLangKey.TitleRename, "Rename" },
            { MultiLangKey.TitleName, "Name" },
            { MultiLangKey.ClrRainbow, "Rainbow"},
            { MultiLangKey.ClrBlues, "Blues" },
            { MultiLangKey.ClrGreens, "Greens" },
            { MultiLangKey.ClrHydro, "Hydro" },
            { MultiLangKey.ClrLand, "Land" },
            { MultiLangKey.ClrPastels, "Pastels" },
            { MultiLangKey.ClrReds, "Reds" },
            { MultiLangKey.ClrCustom, "Custom" },
            { MultiLangKey.WarningTitle, "Warning" },
            { MultiLangKey.DeleteSchemeWarningMessageText, "This scheme is in use in one or more families.\r\n\r\n Deleting it now is likely to cause strange results when the project is reloaded.\r\n\r\n Do you want to continue?" },
            { MultiLangKey.DefaultSlopeSchemaName, "Default slope" },
            { MultiLangKey.DefaultElevationSchemaName, "Default elevation" },
            { MultiLangKey.TxtChangeValueForOneRange, "You have changed value of one range by pressing \"Change\" button." },
            { MultiLangKey.TxtRecalculateAllRanges, "To recalculate all of the remaining ranges, please press the \"Rebuild Range\" button in the Range Settings section after this message" },
            { MultiLangKey.TxtValuesWillBeErased, "Please note: all Edit Analysis Schemes values will be erased!" },
            { MultiLangKey.TxtColorsWereChanged, "You have changed all or several colors of the ranges using \"Change color\" popup menu." },
            { MultiLangKey.MsgChangeDisplayStyle, "Display style of a view with the analysis project opened will be changed and saved in Revit" },
            { MultiLangKey.MsgSaveChoice, "Do you want to save these changes?" },
            { MultiLangKey.MsgMainMessageStartEndValueEdited, "You have changed Start Value in one range and End Value in another range or changed both values" },
            { MultiLangKey.BtnUseViewTemplate, "Use View Template"},
            { MultiLangKey.MsgNotAllElementsAreVisible, "Not all elements were visible in the view by current Visibility/Graphic Overrides.\r\n" +
                                                        "Unfortunately, hidden elements will not be included in the analysis." +
                                                        "\r\n" +
                                                        "Do you want to apply a special View Template to the view?"},
            { MultiLangKey.NameAnalysis, "Analysis"},
            { MultiLangKey.MsgUseViewTemplateForFloor, "It is better to use (or create new) View Template to prevent shading of other elements from floor." },
            { MultiLangKey.MsgRunAnalysis, "Do you want to run analysis?" },
            { MultiLangKey.BtnRecalculateValues, "Recalculate values"},
            { MultiLangKey.MsgSchemeValuesWereChanged, "Values in the Analysis Scheme were changed" }
        };

    public Translator()
    {

    }

    /// <summary>
    /// Each call builds a new MultiLan and replaces the previous one.
    /// </summary>
    public void BuildTranslationLib()
    {

        string currentLang = GetLangCode();
        // When no language folder was found, currentLang is empty and Path.Combine yields just
        // Constants.LanguageFile, so only the bare file name is passed on.
        _multiLan = new MultiLan.MultiLan($"{Path.Combine(currentLang, Constants.LanguageFile)}");
    }


    public ImageSource GetIcon()
    {
        try
        {
            // Any failure here, including a missing or unreadable resource, ends in the catch
            // below.
            var defaultIcon = MultiLan.ResourceConfigurator.Icon;
            BitmapImage icon = new BitmapImage();
            icon.BeginInit();
            // Only the source URI is taken over, set between BeginInit and EndInit as BitmapImage
            // requires.
            icon.UriSource = defaultIcon.UriSource;
            icon.EndInit();
            return icon;
        }
        catch
        {
            // Callers get null instead of an exception and must handle a missing icon.
            return null;
        }
    }

    /// <summary>
    /// Returns a directory path: the nearest folder named Constants.ConnectorsDirectoryName,
    /// starting with the assembly folder itself, joined with Constants.LanguageDirectory, or an
    /// empty string when none is found. Example: for an assembly in R\&lt;connectors&gt;\P, the
    /// first pass sees P and climbs, and the second matches and returns
    /// R\&lt;connectors&gt;\&lt;language dir&gt;.
    /// </summary>
    private string GetLangCode()
    {
        string currentAssemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        // At most ten folders are checked, the assembly folder and up to nine parents; a match
        // higher up is not found.
        for (int i = 0; i < 10; i++)
        {
            string dirName= Path.GetFileName(currentAssemblyPath);
            // GetFileName of a drive root such as "C:\" is empty, so reaching the root ends the
            // search.
            if (string.IsNullOrWhiteSpace(dirName))
                return string.Empty;
            // An exact, case-sensitive comparison of the folder name.
            if (!dirName.Equals(Constants.ConnectorsDirectoryName))
            {
                // GetParent returns null at the root, and ?. turns that into null so the check
                // below ends the search.
                currentAssemblyPath = Directory.GetParent(currentAssemblyPath)?.FullName;
                if (string.IsNullOrWhiteSpace(currentAssemblyPath))
                    return string.Empty;
            }
            else
            {
                return Path.Combine(currentAssemblyPath, Constants.LanguageDirectory);
            }
        }
        return string.Empty;

    }


    /// <summary>
    /// Example: before BuildTranslationLib, GetText(MultiLangKey.BtnOk) finds _multiLan null, gets
    /// null, and returns "OK" from the defaults.
    /// </summary>
    public string GetText(MultiLangKey key)
    {
        // The lookup key is the enum member's name, the same form ExportDefaults writes.
        string translate = _multiLan?.Translate(key.ToString());

        // Translations that are empty or whitespace count as missing and fall back to English.
        if (!string.IsNullOrWhiteSpace(translate))
            return translate;
        return GetEnglishLangValue(key);
    }

    private string GetEnglishLangValue(MultiLangKey key)
    {
        // A key without a default gives an empty string rather than a KeyNotFoundException.
        if (!_defaultLanguageDictionary.ContainsKey(key))
            return string.Empty;
        return _defaultLanguageDictionary[key];
    }

    /// <summary>
    /// Writes one line per default entry as Name=Text and overwrites any existing file at path.
    /// </summary>
    public void ExportDefaults(string path)
    {
        StringBuilder sb = new StringBuilder();
        foreach (var keyValuePair in _defaultLanguageDictionary)
        {
            // Values are written verbatim, including any "\r\n" they contain.
            sb.AppendLine(keyValuePair.Key.ToString()+"="+ keyValuePair.Value);
        }
        File.WriteAllText(path,sb.ToString());
    }
}
