using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TopoToolLocalizer : IMultiLanBehavior
{
    /// <summary>
    /// Stays null until LoadLanguages runs. Until then Translate2's ?. yields null, and every key
    /// is answered from the built-in table.
    /// </summary>
    MultiLan _multiLan;
    /// <summary>
    /// Built-in English fallback table, keyed by MultiLangKey. A key that has no entry here and no
    /// text in the XML makes Translate2 return an empty string, so a newly added key needs an entry
    /// here to show anything without the XML. Some values, such as "0 Lines selected." and "Points
    /// selected: 0", are starting label texts rather than numbers the code reads.
    /// </summary>
    readonly Dictionary<MultiLangKey, string> _multiLangKeys = new Dictionary<MultiLangKey, string>
    {
        {MultiLangKey.TitleMainWindow               , "Relief Edit Tool"},
        {MultiLangKey.BtnPlacePoint                 , "Place Point"},
        {MultiLangKey.BtnAddLine                    , "Add Line"},
        {MultiLangKey.BtnFromEdge                   , "From Edge"},
        {MultiLangKey.BtnPickFace                   , "Pick Face"},
        {MultiLangKey.BtnInsertMidPoints            , "Insert Mid Points"},
        {MultiLangKey.BtnSlopePath                  , "Slope Path"},
        {MultiLangKey.BtnCancel                     , "Cancel"},
        {MultiLangKey.BtnFinish                     , "Finish"},
        {MultiLangKey.BtnInsertPoints               , "Insert Points"},
        {MultiLangKey.LbAccuracy                    , "Accuracy"},
        {MultiLangKey.RbWholeFace                   , "Whole face"},
        {MultiLangKey.RbSpecifyMesh                 , "Specify Mesh"},
        {MultiLangKey.LbHeightOffset                , "Height offset"},
        {MultiLangKey.BtnAddLines                   , "Add Lines"},
        {MultiLangKey.LbCadSource                   , "Cad source"},
        {MultiLangKey.LbSelectCadSource             , "Select Cad Source"},
        {MultiLangKey.LbLinesSelected               , "0 Lines selected."},
        {MultiLangKey.LbPoints                      , "Points"},
        {MultiLangKey.RbSmartPoint                  , "Smart Point (Min 4 points on Arc)"},
        {MultiLangKey.RbCustomSettings              , "Custom Settings"},
        {MultiLangKey.LbDensity                     , "Density"},
        {MultiLangKey.LbArc                         , "Arc"},
        {MultiLangKey.LbPointsOnBoundary            , "0 points on boundary."},
        {MultiLangKey.LbGetConnectedPoints          , "Get Connected Points"},
        {MultiLangKey.LbElevation                   , "Elevation"},
        {MultiLangKey.LbChangeElevation             , "Change Elevation"},
        {MultiLangKey.LbPointsSelected              , "Points selected: 0"},
        {MultiLangKey.BtnInterpolate                , "Interpolate"},
        {MultiLangKey.ChkMultiple                   , "Multiple"},
        {MultiLangKey.LbVerticalAlign               , "Vertical Align"},
        {MultiLangKey.RbElevation                   , "Elevation"},
        {MultiLangKey.RbSlope                       , "Slope"},
        {MultiLangKey.LbStart                       , "Start"},
        {MultiLangKey.LbEnd                         , "End"},
        {MultiLangKey.LbSlope                       , "Slope"},
        {MultiLangKey.RbWholeEdge                   , "Whole Edge"},
        {MultiLangKey.RbOnePoint                    , "One Point"},
        {MultiLangKey.ChkChain                      , "Chain"},
        {MultiLangKey.ChkContours                   , "Contours"},
        {MultiLangKey.BtnCheckAll                   , "Check All"},
        {MultiLangKey.BtnCheckNone                  , "Check None"},
        {MultiLangKey.BtnInvert                     , "Invert"},
        {MultiLangKey.BtnOk                         , "Ok"},
        {MultiLangKey.MsgTopoLessThanThreePoints    , "Relief with less than 3 points cannot be edited."},
        {MultiLangKey.MsgOutsideRevitBoundaries     , "Outside the Revit boundaries."},
        {MultiLangKey.MsgPointNotInTopoBoundary     , "The temp point is not inside topo boundary, please change the elevation and try again, \r\nor click [OK] button and move the top point to your wanted place."},
        {MultiLangKey.BtnPointNotInTopoBoundary     , "The point should be inside the Revit boundaries."},
        {MultiLangKey.TransactionCaption            , "UltimateTopographyEditTool"},
        {MultiLangKey.GroupBoundaryPoints           , "Boundary Points."},
        {MultiLangKey.GroupInternalPoints           , "Internal Points."},
        {MultiLangKey.SlCadImport                   , "(Cad Import)"},
        {MultiLangKey.TxbThereAreNoCadImport        , "There are no Cad Import/Link in this Project."},
        {MultiLangKey.TxbInsertHighlightPoints      , "Insert points where the line crossing the highlights"},
        {MultiLangKey.SlFirstTopoSurfPoint          , "Select first relief edge point."},
        {MultiLangKey.SlSecondTopoSurfPoint         , "Select second relief edge point."},
        {MultiLangKey.SlSelectFaceOrTopo            , "Select a face or a relief to add points."},
        {MultiLangKey.SlClickToAddPoint             , "Click to add point"},
        { MultiLangKey.SlSecondBorderTopoSurfPoint  , "Select second relief border point."},
        { MultiLangKey.SlFirstBorderTopoSurfPoint   , "Select first relief border point."},
        { MultiLangKey.SlSelectFace                 , "Select a face to add points."},
        { MultiLangKey.SlFirstPoint                 , "Select first point."},
        { MultiLangKey.SlSecondPoint                , "Select second point."},
        { MultiLangKey.SlTopographySurfPoints       , "Relief - Points"},
        { MultiLangKey.SlSpecifyPoint               , "Select a point to add."},
        { MultiLangKey.DstBetweenPoints             , "Dst. between points"},
        { MultiLangKey.DivideLineIntoSegments       , "Divide line into segments"},
        { MultiLangKey.LbApplySelectionRegion       , "Apply Selection Region"},
        { MultiLangKey.LbDrawSelectionRegion        , "Draw Selection Region"},
        { MultiLangKey.LbVaries                     , "Varies"},
        { MultiLangKey.TxbThereAreNoSuitableElementsInsideCad, "There are no suitable elements inside the selected CAD."},
        { MultiLangKey.GroupInternalOrigin          , "Internal Origin"},
        { MultiLangKey.GroupProjectBasePoint        , "Project Base Point"},
        { MultiLangKey.GroupRelativeSurface         , "Relative Surface"},
        { MultiLangKey.GroupSurveyPoint             , "Survey Point"},
        { MultiLangKey.BtnAddPointsImportList       , "Add points from Import List" },
    };

    public void LoadLanguages()
    {
        var assemblyPath = GetAssemblyPath();

        // If GetAssemblyPath finds nothing it returns an empty string, and Path.Combine then
        // yields the bare relative path Resources\MultiLan.xml.
        _multiLan = new MultiLan(Path.Combine(assemblyPath, @"Resources\MultiLan.xml"));
    }

    public ImageSource GetImage()
    {
        try
        {
            // The icon is read from a static member of MultiLan, not from the _multiLan instance,
            // so this call does not depend on LoadLanguages.
            var imageSource = MultiLan.ResourceConfigurator.Icon;
            var result = new BitmapImage();

            result.BeginInit();
            // Only the UriSource is copied. Setting it between BeginInit and EndInit makes the new
            // BitmapImage load from that URI, independent of the original image object.
            result.UriSource = imageSource.UriSource;
            result.EndInit();

            return result;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Climbs from the executing assembly's folder towards the root looking for the folder named
    /// "TorvavikAdddinsDll_A"; returns its "ASCOSLOCALMANAGER" subfolder, or an empty string if not
    /// found.
    /// </summary>
    private string GetAssemblyPath()
    {
        //find asset folder by add-in name
        var dlllocationfolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        // At most ten folders are checked: the assembly's own folder and up to nine parents.
        // Example: for a DLL in A\TorvavikAdddinsDll_A\x\y, pass one checks y, pass two checks x,
        // and pass three matches and returns A\TorvavikAdddinsDll_A\ASCOSLOCALMANAGER.
        for (int i = 0; i < 10; i++)
        {
            var folderName = Path.GetFileName(dlllocationfolder);
            // At a drive root Path.GetFileName returns an empty string, which ends the search
            // there.
            if (string.IsNullOrWhiteSpace(folderName))
                return string.Empty;

            // string.Equals here is ordinal and case-sensitive, so a folder whose name differs
            // only in letter case is not a match.
            if (!folderName.Equals("TorvavikAdddinsDll_A"))
            {
                // GetParent returns null at the root. The ?. turns that into a null path, which
                // the next check catches.
                dlllocationfolder = Directory.GetParent(dlllocationfolder)?.FullName;
                if (string.IsNullOrWhiteSpace(dlllocationfolder))
                    return string.Empty;
            }
            else
            {
                return Path.Combine(dlllocationfolder, @"ASCOSLOCALMANAGER");
            }
        }

        // Reached only when ten folders pass without a match.
        return string.Empty;
    }

    /// <summary>
    /// Lookup runs in two steps: the XML reader first, then the built-in table.
    /// </summary>
    public string Translate2(MultiLangKey key)
    {
        // The lookup key is the enum member's name, for example "BtnOk" for MultiLangKey.BtnOk, so
        // entries in the language file have to use those names.
        var inlang = _multiLan?.Translate(key.ToString());
        // Empty or whitespace-only translations count as missing and fall through to the built-in
        // text.
        if (!string.IsNullOrWhiteSpace(inlang))
            return inlang;

        return GetFromResources(key);
    }
    private string GetFromResources(MultiLangKey key)
    {
        // ContainsKey guards the indexer below, which would throw KeyNotFoundException for a key
        // missing from the table.
        if (!_multiLangKeys.ContainsKey(key))
            return string.Empty;

        return _multiLangKeys[key];
    }
}
