/*
 * Supplies translated interface text and the add-in icon. InitTranslator finds the resource folder
 * by walking up from the running assembly and opens the translator there. Translate2 asks that
 * translator first, falls back to a built-in key table, and then to an empty string. Before
 * InitTranslator runs, or when the translator returns blank text, only the table is used.
 */
using AlignToSurface;
using AlignToSurface.Entities.MultilangManagerNS;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Media.Imaging;

/// <summary>
/// Provides translation of user interface
/// </summary>
internal sealed class MultiLangResources : IMultiLangManager
{
    private MultiLan.MultiLan _multiLan;
    /// <summary>
    /// Fallback text per key, used when the translator returns nothing. A key missing here yields
    /// an empty string.
    /// </summary>
    private Dictionary<MultiLangKey, string> _dict = new Dictionary<MultiLangKey, string>()
    {
        { MultiLangKey.FilterSelectElementsToAlign, "ACTION_FilterSelectElementsToAlign_474952607_VisualTranslationHinted"},
        { MultiLangKey.TransactAlignToSurface, "ACTION_TransactAlignToSurface_474952596_VisualTranslationHinted"},
        { MultiLangKey.FilterSelectHostElements, "ACTION_FilterSelectHostElements_474952648_VisualTranslationHinted"},
        { MultiLangKey.MsgNotAllElementsFoundHost, "ACTION_MsgNotAllElementsFoundHost_474952677_VisualTranslationHinted"},
        { MultiLangKey.NoText, "ACTION_NoText_474952727_VisualTranslationHinted"},
        { MultiLangKey.CaptionAlignToSurface, "ACTION_CaptionAlignToSurface_474952718_VisualTranslationHinted"},
        { MultiLangKey.LbSurfaceElemetSelected, "ACTION_LbSurfaceElemetSelected_474952759_VisualTranslationHinted"},
        { MultiLangKey.LbOffsetFromSurface, "ACTION_LbOffsetFromSurface_474952789_VisualTranslationHinted"},
        { MultiLangKey.LbFindMyHost, "ACTION_LbFindMyHost_474952803_VisualTranslationHinted"},
        { MultiLangKey.BtnOk, "ACTION_BtnOk_474952816_VisualTranslationHinted"},
        { MultiLangKey.BtnCancel, "ACTION_BtnCancel_474952831_VisualTranslationHinted"},
    };

    public MultiLangResources()
    {
    }

    /// <inheritdoc/>
    public void InitTranslator()
    {
        var path = GetLibraryWithResourcesPath();
        // If no resource folder was found, the path is empty and Path.Combine yields the relative
        // path MultiLang.
        _multiLan = new MultiLan.MultiLan(Path.Combine(path, "MultiLang"));
    }

    /// <inheritdoc/>
    public ImageSource GetIcon()
    {
        // Any failure while reading or loading the icon returns null instead of throwing.
        try
        {
            var image = MultiLan.ResourceConfigurator.Icon;
            var result = new BitmapImage();
            result.BeginInit();
            result.UriSource = image.UriSource;
            result.EndInit();
            return result;
        }
        catch
        {
            return null;
        }
    }

    private string GetLibraryWithResourcesPath()
    {
        const string baseFolderName = "AlignToSurface_2024";

        string baseBath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        // Climbs at most ten directory levels looking for a folder named exactly
        // AlignToSurface_2024, compared case-sensitively. For example, starting from
        // a\AlignToSurface_2024\bin, the first pass sees bin and moves up. The second pass matches
        // and returns a\AlignToSurface_2024\Addin.AlignToSurface_2024.
        for (int index = 0; index < 10; index++)
        {
            var folderName = Path.GetFileName(baseBath);
            // A root or blank path has no folder name, so the search stops with an empty result.
            if (string.IsNullOrWhiteSpace(folderName))
            {
                return string.Empty;
            }

            if (!folderName.Equals(baseFolderName))
            {
                baseBath = Directory.GetParent(baseBath)?.FullName;
                if (string.IsNullOrWhiteSpace(baseBath))
                {
                    return string.Empty;
                }
            }
            else
            {
                return Path.Combine(baseBath, "Addin.AlignToSurface_2024");
            }
        }

        return string.Empty;
    }

    /// <inheritdoc/>
    public string Translate2(MultiLangKey key)
    {
        // Without InitTranslator the translator is null, the value is null, and the table fallback
        // is used.
        var value = _multiLan?.Translate(key.ToString());
        if (!string.IsNullOrWhiteSpace(value))
        {
            return value;
        }

        return GetDictValue(key);
    }

    private string GetDictValue(MultiLangKey key)
    {
        if (!_dict.ContainsKey(key))
        {
            return string.Empty;
        }

        return _dict[key];
    }
}
