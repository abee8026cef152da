/*
 * Supplies translated interface text and the add-in icon. Initialize walks up from the executing
 * assembly's folder to find a resource folder and loads Resources.txt from it into MultiLan.
 * Translate2 looks up the enum member's name in MultiLan. If that gives nothing usable, it falls
 * back to the built-in _keys table, and then to an empty string. Calling Translate2 before
 * Initialize still works, but every lookup then comes from the fallback table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using RevitFloorHoleCaps.Entities.MultilangManagerNS;

namespace RevitFloorHoleCaps; // the floor hole caps' own classes: other parts hold global classes of the same names

internal class LocalizedTextProvider : ITextTranslator
{
    private MultiLan.MultiLan _multiLan;

    /// <summary>
    /// Fallback text, used when MultiLan has no translation. Most values repeat the key's name, but
    /// ProgressBarTitle shares "CaptionCompleteFloor".
    /// </summary>
    private Dictionary<MultiLangKey, string> _keys = new Dictionary<MultiLangKey, string>
    {
        { MultiLangKey.LabelType, "LabelType" },
        { MultiLangKey.BtnCancelText, "BtnCancelText" },
        { MultiLangKey.BtnOkText, "BtnOkText" },
        { MultiLangKey.CaptionCompleteFloor, "CaptionCompleteFloor" },
        { MultiLangKey.FilterSelectFloorsText, "FilterSelectFloorsText" },
        { MultiLangKey.FilterSelectFloorText, "FilterSelectFloorText" },
        { MultiLangKey.FilterSelectHoleText, "FilterSelectHoleText" },
        { MultiLangKey.GrSpecialSettingsText, "GrSpecialSettingsText" },
        { MultiLangKey.LbIncludeInteriorPointsText, "LbIncludeInteriorPointsText" },
        { MultiLangKey.LbLevelText, "LbLevelText" },
        { MultiLangKey.LbOffsetFromLevelText, "LbOffsetFromLevelText" },
        { MultiLangKey.LbRelatedElevationText, "LbRelatedElevationText" },
        { MultiLangKey.TransactionName, "TransactionName" },
        { MultiLangKey.ProgressBarTitle, "CaptionCompleteFloor" },
        { MultiLangKey.ComboboxFloorTypeGroup, "ComboboxFloorTypeGroup" },
        { MultiLangKey.ComboboxRoofTypeGroup, "ComboboxRoofTypeGroup" },
        { MultiLangKey.ComboboxOthersTypeGroup, "ComboboxOthersTypeGroup" },
        { MultiLangKey.ComboboxToposolidTypeGroup, "ComboboxToposolidTypeGroup" },
        { MultiLangKey.LbBoundaryOffset, "LbBoundaryOffset" },
        { MultiLangKey.FailingMessage, "FailingMessage" }
    };

    public void Initialize()
    {
        string dll = GetMainDllPath();
        // If no folder was found, the path is empty and Path.Combine yields a bare
        // "Resources.txt".
        _multiLan = new MultiLan.MultiLan(Path.Combine(dll, "Resources.txt"));
    }

    public System.Windows.Media.ImageSource GetIconSource()
    {
        try
        {
            System.Windows.Media.Imaging.BitmapImage icon = MultiLan.ResourceConfigurator.Icon;

            // Builds a fresh image from the configured icon's UriSource. Any exception here
            // returns null instead of an icon.
            System.Windows.Media.Imaging.BitmapImage bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.UriSource = icon.UriSource;
            bitmapImage.EndInit();

            return bitmapImage;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Climbs at most 10 levels looking for a folder named exactly "VersionSpecial"
    /// (case-sensitive), then returns its MultilanFloorHoleCaps\Entities subfolder. For example,
    /// from ...\VersionSpecial\Build\bin it checks bin, then Build, then VersionSpecial. It returns
    /// an empty string at the root, when there is no parent, or after 10 levels.
    /// </summary>
    private string GetMainDllPath()
    {
        string startDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        const int maxDepth = 10;
        int depth = 0;

        while (depth < maxDepth)
        {
            string folderName = Path.GetFileName(startDir);
            if (string.IsNullOrWhiteSpace(folderName)) return string.Empty;
            if (!folderName.Equals("VersionSpecial"))
            {
                startDir = Directory.GetParent(startDir)?.FullName;
                if (string.IsNullOrWhiteSpace(startDir)) return string.Empty;
            }
            else
            {
                return Path.Combine(startDir, @"MultilanFloorHoleCaps\Entities");
            }
            depth++;
        }

        return string.Empty;
    }

    public string Translate2(MultiLangKey multiLangKey)
    {
        // Returns null when Initialize has not run, and a null or whitespace-only translation
        // falls through to the constants.
        string res = _multiLan?.Translate(multiLangKey.ToString());
        if (!string.IsNullOrWhiteSpace(res)) return res;
        return GetFromConstants(multiLangKey);
    }
    private string GetFromConstants(MultiLangKey multiLangKey)
    {
        // A key missing from the table gives an empty string, not an exception.
        if (!_keys.ContainsKey(multiLangKey)) return string.Empty;
        return _keys[multiLangKey];
    }
}
