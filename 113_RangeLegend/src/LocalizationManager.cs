/*
 * Supplies localized interface strings and the add-in icon. Initialize builds a MultiLan
 * translator over a LocalizedStrings folder, found by walking up from the assembly's folder.
 * Translate2 asks that translator first and falls back to the built-in English table.
 * LoadIconSource copies the configured icon's URI into a new BitmapImage and returns null on any
 * failure.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using RangeLegend.Common.MultilangManagerNS;

namespace RangeLegend; // the range legend's own texts: 122 holds another global class of the same name

static class LocalizationManager
{
    /// <summary>
    /// Null until Initialize runs, and Translate2 skips it through the null-conditional call.
    /// </summary>
    private static MultiLan.MultiLan _MLInstance;

    public static void Initialize()
    {
        // When GetAssemblyFolder finds nothing it returns an empty string, and Path.Combine then
        // yields the relative path "LocalizedStrings".
        _MLInstance =  new MultiLan.MultiLan(
            Path.Combine(
                GetAssemblyFolder(),
                @"LocalizedStrings")
            );
    }

    public static ImageSource LoadIconSource()
    {
        try
        {
            // Any exception while reading the configured icon or building the copy yields null.
            var bi3 = MultiLan.ResourceConfigurator.Icon;
            var bi3_freeze = new BitmapImage();

            bi3_freeze.BeginInit();
            bi3_freeze.UriSource = bi3.UriSource;
            bi3_freeze.EndInit();
            return bi3_freeze;
        }
        catch
        {
            return null;
        }

    }
    
    /// <summary>
    /// Checks up to ten folders, starting with the assembly's own folder, for one named exactly
    /// MyAPI, and returns its MultiLanProj subfolder. For an assembly in ...\MyAPI\Bin\Net the
    /// checks see Net, then Bin, then MyAPI, and return ...\MyAPI\MultiLanProj. Reaching a drive
    /// root or ten misses gives an empty string.
    /// </summary>
    private static string GetAssemblyFolder()
    {
        var location = Path.GetDirectoryName(
            Assembly.GetExecutingAssembly().Location);

        for (int i = 0; i < 10; i++)
        {
            var folderName = Path.GetFileName(location);

            if (string.IsNullOrWhiteSpace(folderName))
                return string.Empty;
            else if (!folderName.Equals("MyAPI"))
            {
                // GetParent is null at a root, so ?. turns that into a null location and the walk
                // ends.
                location = Directory.GetParent(location)?.FullName;

                if (string.IsNullOrWhiteSpace(location))
                    return string.Empty;
                else
                    continue;
            }
            else
                return Path.Combine(location, "MultiLanProj");
        }
        return string.Empty;
    }

    /// <summary>
    /// English fallback texts. A key missing here that MultiLan also leaves untranslated comes back
    /// as an empty string.
    /// </summary>
    static Dictionary<MultiLangKey, string> _englishTranslations
        = new Dictionary<MultiLangKey, string>()
    {
        { MultiLangKey.BtnApplyToExistingLegends, "Apply to existing legends" },
        { MultiLangKey.BtnCancel, "Cancel"},
        { MultiLangKey.BtnCreateDefaultTag, "Create default tag"},
        { MultiLangKey.BtnOk, "Ok"},
        { MultiLangKey.CaptionRangeLegend, "Range Legend settings" },
        { MultiLangKey.CaptionRangeLegendSettings, "Range Legend settings" },
        { MultiLangKey.GbMaterialTagSettings, "Material tag settings" },
        { MultiLangKey.GbThumbnailSizeSettings, "Thumbnail size settings"},
        { MultiLangKey.LbDistanceToThumbnail, "Distance to thumbnail"},
        { MultiLangKey.LbGapBetweenThumbnails, "Gap between thumbnails"},
        { MultiLangKey.LbRangeElementPreview, "Range element preview"},
        { MultiLangKey.LbSelectRangeElement, "Select range element"},
        { MultiLangKey.LbThumbnailHeight, "Thumbnail height" },
        { MultiLangKey.LbThumbnailStyle, "Thumbnail style"},
        { MultiLangKey.LbThumbnailWidth, "Thumbnail width" },
        { MultiLangKey.TdNoSelectedMaterialTag, "No selected material tag"},
        { MultiLangKey.TdThereAreNoProperObjects, "There are no proper material tag in project"},
        { MultiLangKey.TransactGrRangeLegend, "Changing settings Range Legend"},
        { MultiLangKey.ThumbStyleVerticalLeft, "Vertical left"},
        { MultiLangKey.ThumbStyleVerticalRight, "Vertical right"},
        { MultiLangKey.ThumbStyleHorizontalTop, "Horizontal top"},
        { MultiLangKey.ThumbStyleHorizontalBottom, "Horizontal bottom"},
        { MultiLangKey.ThumbStyleHorizontalCenter, "Horizontal center"},
        { MultiLangKey.ThumbStyleVerticalCenter, "Vertical center"},
        { MultiLangKey.ViewInNotLegend, "The active view is not a Range Legend"},
        { MultiLangKey.BtnNewLegend, "Create new legend" },
        { MultiLangKey.WarningTitle, "Warning"},
        { MultiLangKey.SaveSettingsEventName, "Save Range Legend settings"},
        { MultiLangKey.TransactGrCreateRangeLegend, "Create Range Legend"}
    };


    public static string Translate2(MultiLangKey key)
    {
        //return translation if MultiLan is initialized
        string trans = _MLInstance?.Translate(key.ToString());
        // A blank or whitespace-only translation also falls through to the English table, not only
        // an uninitialized translator.
        if (!string.IsNullOrWhiteSpace(trans))
            return trans;

        //Get default English traslation if MultiLan not initialized
        return GetEnDefault(key);
    }

    private static string GetEnDefault(MultiLangKey key)
    {
        var defaultTranslations = _englishTranslations;

        if (!defaultTranslations.ContainsKey(key))
            return string.Empty;
        else return defaultTranslations[key];
    }
}
