/*
 * Supplies UI strings and an icon for the export dialog. InitializeMultilingual loads a
 * translation source from a Deploy_Information.json file, in a folder found by walking up from the
 * assembly's directory. Translate2 asks that source first and falls back to the built-in English
 * table when the source is missing or returns blank text. GetImageSource copies the icon's
 * UriSource into a new BitmapImage and returns null on any exception.
 */
using ExportLandXmlIoC.Entities.MultilangManagerNS;
using MultiLan;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Media;
namespace ExportLandXmlIoC; // the export's own classes: other parts hold global classes of the same names

internal sealed class LocalizationProvider : Localizer
{
    private MultiLan.MultiLan _multiLan;

    /// <summary>
    /// Holds the fallback texts keyed by MultiLangKey. A key absent from this table yields an empty
    /// string from GetActualString.
    /// </summary>
    private Dictionary<MultiLangKey, string> DictToForm = new Dictionary<MultiLangKey, string>()
    {
        {MultiLangKey.BottomText, "Bottom of slab: "},
        {MultiLangKey.BtnCancel, "BtnCancel"},
        {MultiLangKey.BtnExport, "Export"},
        {MultiLangKey.CaptionExportLandXML, "ExportLandXML"},
        {MultiLangKey.FailedIdsText, "Failed Ids:"},
        {MultiLangKey.FilterSelectTopographySurfaces, "Select topography surfaces or toposolids:"},
        {MultiLangKey.GbCoordinateSystemBasis, "Coordinate System Basis:"},
        {MultiLangKey.GbSelection, "Selection"},
        {MultiLangKey.InHostText, "Files are added to host model"},
        {MultiLangKey.LbSystemOfMeasurement, "System of Measurement"},
        {MultiLangKey.MsgFollowingElementsFailed, "Following elements failed to be exported"},
        {MultiLangKey.MsgPartiallyCompleted, "Finished partially"},
        {MultiLangKey.MsgSuccessfullyCompleted, "Finished successfully"},
        {MultiLangKey.RbProjectInternal, "Project Internal"},
        {MultiLangKey.RbShared, "Shared"},
        {MultiLangKey.TdExportCompleted, "Export completed successfully"},
        {MultiLangKey.TopText, "Top of slab"},
        {MultiLangKey.TransactExportLandXMLText, "Export LandXML"},
        {MultiLangKey.TransactGrLandXmlSelection, "Export LandXML Exception"},
        {MultiLangKey.RbUseTopSurface, "Use top surface" },
        {MultiLangKey.RbUseBottomSurface, "Use bottom surface" },
        {MultiLangKey.RbSpecifyFace, "Specify face"},
        {MultiLangKey.LbItemsSelected, "Items selected" },
        {MultiLangKey.NameTopographySurface, "TopographySurface" },
        {MultiLangKey.GbSlabSelectionSettings, "Slab Selection Settings" },
        {MultiLangKey.LbSelectAlignmentTopographySlab, "Select Alignment and Topography Slab"}
    };
    public void InitializeMultilingual()
    {
        // If no Software ancestor is found, the path is empty and Path.Combine yields just the
        // file name, which is then resolved relative to the current directory.
        string localPath = GetSharedParametersLocalPath();

        _multiLan = new MultiLan.MultiLan(Path.Combine(localPath, "Deploy_Information.json"));
    }

    public ImageSource GetImageSource()
    {
        try
        {
            var img = MultiLan.ResourceConfigurator.Icon;

            System.Windows.Media.Imaging.BitmapImage imageSource = new System.Windows.Media.Imaging.BitmapImage();
            imageSource.BeginInit();

            imageSource.UriSource = img.UriSource;

            imageSource.EndInit();

            return imageSource;
        }
        catch (Exception e)
        {
            return null;
        }
    }

    private string  GetSharedParametersLocalPath()
    {
        string assemblyLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        // Climbs at most ten levels. For a start of C:\A\Software\B\bin, the names checked are
        // bin, B and then Software, so the result is C:\A\Software\Template Files. Reaching a
        // drive root, where GetFileName is empty, ends the search with an empty string.
        for (var i = 0; i < 10; i++)
        {
            var directoryName = Path.GetFileName(assemblyLocation);
            if (string.IsNullOrWhiteSpace(directoryName))
                return string.Empty;
            // The comparison is ordinal and case-sensitive, so a folder named software in lower
            // case does not match.
            if (!directoryName.Equals("Software"))
            {
                assemblyLocation = Directory.GetParent(assemblyLocation)?.FullName;
                if (string.IsNullOrWhiteSpace(assemblyLocation))
                    return string.Empty;
            }
            else
            {
                return Path.Combine(assemblyLocation, "Template Files");
            }
        }

        return string.Empty;
    }

    public string Translate2(MultiLangKey whichString)
    {
        // _multiLan stays null until InitializeMultilingual runs, and until then every call falls
        // back to the table.
        string translatedString = _multiLan?.Translate(whichString.ToString());
        if (string.IsNullOrWhiteSpace(translatedString))
         return   GetActualString(whichString); 
        return translatedString;
    }


    private string GetActualString(MultiLangKey whichString)
    {
        if (!DictToForm.ContainsKey(whichString))
            return string.Empty;

        return DictToForm[whichString];
    }
}
