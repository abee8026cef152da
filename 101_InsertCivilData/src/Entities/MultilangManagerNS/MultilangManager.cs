/*
 * Supplies the display text for each MultiLangKey. Init walks up from the executing assembly's
 * folder to a directory named "Environment" and builds a MultiLan translator over the
 * "InsertCivilData" file in its "Lang" subfolder. GetValue asks that translator first, looking the
 * key up by its enum name. It falls back to the built-in English dictionary when the translator is
 * absent or returns blank text, and gives an empty string when the key is in neither. Export dumps
 * the default dictionary, and GetIconImageSource rewraps the library's icon as a BitmapImage.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MultiLan;

namespace InsertCivilData.Entities.MultilangManagerNS;

internal class MultiLangManager : IMultiLangManager
{
    /// <summary>
    /// Null until Init runs; GetValue's null-conditional call then yields null and every key falls
    /// through to the default dictionary.
    /// </summary>
    private MultiLan.MultiLan _multiLang;
    private const string DebugLangPathFolder = @"C:\Program Files (x86)\archintelligence\Lang";
    private const string FileName = "InsertCivilData";
    private const string EnvironmentDirectoryName = "Environment";
    private const string LangDirectoryName = "Lang";
    /// <summary>
    /// English fallback text, used whenever the translator gives null or whitespace, and the exact
    /// content Export writes. Entries written as verbatim strings (@"...") keep \n as the two
    /// characters backslash and n, and turn a doubled quote into one quote. Regular strings such as
    /// MsgChangePathView hold a real line break instead.
    /// </summary>
    private Dictionary<MultiLangKey, string> _defaultDict = new()
    {
        { MultiLangKey.TitleAddNewLinkFile, "Add Link file"},
        { MultiLangKey.LbPath, "Path: "},
        { MultiLangKey.BtnBrowse, "Browse..."},
        { MultiLangKey.LbVisibleElements, "Visible Elements:"},
        { MultiLangKey.HdCoordinateSystemBasis, "Coordinate System Basis:"},
        { MultiLangKey.GrBxShared, "Shared"},
        { MultiLangKey.GrBxInternal, "Internal"},
        { MultiLangKey.BtnCancel, "Cancel"},
        { MultiLangKey.BtnOk, "OK"},
        { MultiLangKey.MsgChangePathView, "Link file with the same name already exists. \n Would you like to replace?"},
        { MultiLangKey.BtnCheckAll, "Check all"},
        { MultiLangKey.BtnCheckNone, "Check none"},
        { MultiLangKey.TxtBlCivilElement, "Civil element"},
        { MultiLangKey.TxtBlMaterial, "Material"},
        { MultiLangKey.TxtBlCategory, "Category"},
        { MultiLangKey.BtnApply, "Apply"},
        { MultiLangKey.NmByType, "By type"},
        { MultiLangKey.NmByCategory, "By category"},
        { MultiLangKey.TransactionPrefix, "LorriRen: "},
        { MultiLangKey.TransactionAddNewCivilData, "Add new Civil data"},
        {MultiLangKey.TitleMainWindow, "LorriRen: "},
        {MultiLangKey.LbDisplayStyle, "Display style:"},
        {MultiLangKey.ToolTipRebuild, "Reload model"},
        {MultiLangKey.ToolTipChangeMaterial, "Change material"},
        {MultiLangKey.ToolTipElementComment, "Element comment"},
        {MultiLangKey.ToolTipDelete, "Delete"},
        {MultiLangKey.ToolTipExplode, "Convert to AC-3D"},
        {MultiLangKey.ToolTipReassignVisibility, "Change visibility"},
        {MultiLangKey.BtnAddMoreCivilData, "Add more Civil Data"},
        {MultiLangKey.LbSavedPath, "Saved path: "},
        {MultiLangKey.BtnReloadFrom, @"Reload from ..."},
        {MultiLangKey.BtnReload, @"Reload"},
        {MultiLangKey.BtnUnload, @"Unload"},
        {MultiLangKey.BtnRemove, @"Remove"},
        {MultiLangKey.MsgDoesntExist, @"File doesn't exist"},
        {MultiLangKey.TskExplodeMainMessage, @"Are you sure you want to convert this Torus for this Topography to Alignment22d?"},
        {MultiLangKey.TskExplodeCurCategory, @"For all the elements converted in the current revit window"},
        {MultiLangKey.TskExplodeAssignCategory, @"For  all the elements converted for all revit windows"},
        {MultiLangKey.TskExplodeCancel, "Cancel"},
        {MultiLangKey.TskExplodeCancelSupportContent, @"This conversion cannot be undone."},
        {MultiLangKey.DisplayStyleWireframe, @"Wireframe"},
        {MultiLangKey.DisplayStyleHiddenLine, @"Hidden line"},
        {MultiLangKey.DisplayStyleShaded, @"Shaded"},
        {MultiLangKey.DisplayStyleFlatColors, @"Flat colors"},
        {MultiLangKey.DisplayStyleRealistic, "Realistic"},
        {MultiLangKey.TransactionResetComments, @"Reset comments"},
        {MultiLangKey.TitleChangeComments, @"Change comments"},
        {MultiLangKey.LbPrevious, @"Previous"},
        {MultiLangKey.LbNew, @"New"},
        {MultiLangKey.TitleStationIntervalFirstPart, @"LorriRen: "},
        {MultiLangKey.TitleStationIntervalSecondPart, @"Topography station interval"},
        {MultiLangKey.LbStartAt, @"Start at"},
        {MultiLangKey.LbEndAt, @"End at"},
        {MultiLangKey.LinkElementTypeTopo, @"Topography"},
        {MultiLangKey.LinkElementTypeRoadway, @"Corridor"},
        {MultiLangKey.LinkElementTypeAlignment, @"Alignment 2D/3D"},
        {MultiLangKey.StatusComplete, @"Complete"},
        {MultiLangKey.StatusIncomplete, @"Incomplete"},
        {MultiLangKey.StatusDeleted, @"Deleted"},
        {MultiLangKey.StatusUnloaded, @"Unloaded"},
        {MultiLangKey.StationIntervalTypeWhole, @"Whole interval"},
        {MultiLangKey.StationIntervalTypeIntervals, @"Intervals"},
        {MultiLangKey.MsgFileDoesntContainValidData, @"Source file doesn't contain valid data."},
        {MultiLangKey.MsgGapedRoadMessage, @"Roadway has gaps. Baselines cannot be extracted. \n Please use individual feature line baselines."},
        {MultiLangKey.MsgLinkFileWillBeDeleted, @"Selected link file will be deleted from DB"},
        { MultiLangKey.LinkFileWillBeDeletedMessageRemove, @"Do you want to delete the selected civil objects from the revit model as well?"},
        { MultiLangKey.LinkFileWillBeDeletedMessageUnload, @"Do you want to unload the selected civil objects from the revit model as well?"},
        { MultiLangKey.LinkFileWillBeDeletedMessageUnloadSupport, @"Selecting ""Unload"" will not delete the objects from the revit model, "+ "\n but only unload objects from database."},
        { MultiLangKey.MsgLinkFileDelete, @"Action will delete the selected link file from AIMultiLinking db file. \nDo you want to continue?"},
        { MultiLangKey.TransactionDeleteTopo, @"Delete topography"},
        { MultiLangKey.TransactionPrepareTopo, @"Prepare topography"},
        { MultiLangKey.TransactionReload, @"Reload"},
        { MultiLangKey.CaptionDeleteTaskDialog, @"Delete"},
        { MultiLangKey.InstructionDeleteTaskDialog, @"Are you sure you want to remove the selected civil data      from the current file?"},
        { MultiLangKey.OkDeleteTaskDialog, @"OK"},
        { MultiLangKey.CancelDeleteTaskDialog, @"Cancel"},
        { MultiLangKey.TransactionDelete, @"Delete"},
        { MultiLangKey.NameForTopoInRoadway, @"FORNAME_802"},
        { MultiLangKey.NameForTopoInTopo, @"Topography"},
        { MultiLangKey.NoneElementsSelected, @"None elements sekected"},
        { MultiLangKey.AllElementsSelected, @"All elements are selected"},
        { MultiLangKey.AsSelected, @"As selected"},
        { MultiLangKey.GroupNameAlignment, @"Alignments"},
        { MultiLangKey.GroupNameRoadways, @"Roadways"},
        { MultiLangKey.GroupNameTopos, @"Topo/Surface Features"},
        { MultiLangKey.VariesName, @"*Multiple values"},
        { MultiLangKey.NotSetname, @"Not set"},
        { MultiLangKey.TransactionChangeMaterials, @"Change materials"},
        { MultiLangKey.TransactionRebuild, @"ReBuild"},
        { MultiLangKey.GroupNameExisted, @"Existing"},
        { MultiLangKey.GroupNameDesign, @"Design"},
        { MultiLangKey.TransactionFinishTopoExploding, @"Converting of the Civil elements"},
        { MultiLangKey.TransactionCreateTopoBorderLines, @"Creating boundaries"},
        { MultiLangKey.TransactionIsolateTopoAndBorders, @"Moving elements to the project containers"},
        { MultiLangKey.MainInstructionTopoAssistant, @"Verify extraction of boundaries in Dynamo.\nAfter the boundaries placed correctly the toporgraphies subregions can be split."},
        { MultiLangKey.LaunchTopoAssistant, @"Launch Topo Assistant"},
        { MultiLangKey.SplitManualy, @"Split Manually"},
        { MultiLangKey.TitleTopoAssistant, @"Topo Assistant"},
        { MultiLangKey.TransactionUnload, @"Unload"},
        { MultiLangKey.TitleSetVisibleElements, @"Change visible elements"},
        { MultiLangKey.TitleSetCategories, @"Change visible categories"},
        { MultiLangKey.TitleSetMaterials, @"Change visible materials"},
        { MultiLangKey.TitleFileContent, @"File content"},
        { MultiLangKey.NoContentSelected, @"No element selected"},
        { MultiLangKey.TransactionExplode, @"Convert to AC-3D"},
        { MultiLangKey.TransactionChangeVisibility, @"Change visibility"},
        { MultiLangKey.CoordSysCenterToCenter, @"Center-to-Center"},
        { MultiLangKey.CoordSysProjectInternal, @"Project Internal"},
        { MultiLangKey.CoordSysShared, @"Shared"}
    };
        
    /// <summary>
    /// Does nothing; translations are loaded only when Init is called.
    /// </summary>
    public MultiLangManager()
    { }

    /// <summary>
    /// Should run before GetValue to get translated text; calling it again replaces the translator.
    /// </summary>
    public void Init()
    {
        string folderPath = GetLangFolderPath();
        // When no Environment folder was found, folderPath is empty and Path.Combine returns just
        // the bare file name.
        _multiLang = new MultiLan.MultiLan(Path.Combine(folderPath, FileName));
    }

    /// <summary>
    /// Copies only the UriSource of the library icon into a new BitmapImage. Any exception,
    /// including a null icon, is swallowed and null is returned, so callers must accept a null
    /// image.
    /// </summary>
    public ImageSource GetIconImageSource()
    {
        try
        {
            var bitmap = MultiLan.ResourceConfigurator.Icon;

            BitmapImage bitmapImage = new BitmapImage();
            // UriSource may only be set between BeginInit and EndInit; EndInit is what starts
            // loading from that URI.
            bitmapImage.BeginInit();
            bitmapImage.UriSource = bitmap.UriSource;
            bitmapImage.EndInit();
            return bitmapImage;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Checks at most ten directory names, starting with the assembly's own folder, and compares
    /// each with "Environment" case-sensitively. For example, for an assembly in
    /// X\Environment\Bin\Addin the loop sees "Addin", then "Bin", then "Environment", and returns
    /// X\Environment\Lang. Reaching a drive root or exhausting the ten steps returns an empty
    /// string.
    /// </summary>
    private string GetLangFolderPath()
    {
        string currentDllPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
        int maxIterationCount = 10;

        for (int i = 0; i < maxIterationCount; i++)
        {
            string directoryName = Path.GetFileName(currentDllPath);

            // Path.GetFileName of a root such as "C:\" is empty, so the walk stops at the top of
            // the drive.
            if (string.IsNullOrWhiteSpace(directoryName))
                return string.Empty;

            if (directoryName.Equals(EnvironmentDirectoryName))
            {
                return Path.Combine(currentDllPath, LangDirectoryName);
            }

            // GetParent returns null at the root; the null-conditional turns that into null, which
            // the next check catches.
            currentDllPath = Directory.GetParent(currentDllPath)?.FullName;

            if (string.IsNullOrWhiteSpace(currentDllPath))
                return string.Empty;
        }

        return string.Empty;
    }

    /// <summary>
    /// A translation counts only if it has non-whitespace text; a whitespace-only translation is
    /// treated as missing.
    /// </summary>
    public string GetValue(MultiLangKey multiLangKey)
    {
        string result = _multiLang?.Translate(multiLangKey.ToString());
        if (!string.IsNullOrWhiteSpace(result))
            return result;

        return GetDefaultValue(multiLangKey);
    }

    /// <summary>
    /// Keys missing from the dictionary give an empty string instead of a KeyNotFoundException.
    /// </summary>
    private string GetDefaultValue(MultiLangKey multiLangKey)
    {
        if (!_defaultDict.ContainsKey(multiLangKey))
            return string.Empty;

        return _defaultDict[multiLangKey];
    }

    /// <summary>
    /// Writes one "Key=Value" line per default entry, using the enum name as the key, and
    /// overwrites the file at a fixed path. File.WriteAllText throws if the folder does not exist.
    /// A value that holds a real line break, such as MsgChangePathView, spans two lines in the
    /// output.
    /// </summary>
    public void Export()
    {
        StringBuilder sb = new(); 
        foreach (var kvp in _defaultDict)
        {
            sb.AppendLine($"{kvp.Key}={kvp.Value}");
        }
        File.WriteAllText(@"C:\Temp\tt.txt", sb.ToString());
    }
}
