namespace InsertCivilData.Entities.MultilangManagerNS;

internal class MultiLangManager : IMultiLangManager
{
    private MultiLan _multiLang;

    private const string DebugLangPathFolder = "C:\\Users\\developer\\Lang";
    private const string FileName = "InsertCivilData";
    private const string EnvironmentDirectoryName = "Environment";
    private const string LangDirectoryName = "Lang";

    private System.Collections.Generic.Dictionary<MultiLangKey, string> _defaultDict
        = new System.Collections.Generic.Dictionary<MultiLangKey, string>
        {
            { MultiLangKey.TitleAddNewLinkFile,"Add new link to civil data" },
            { MultiLangKey.LbPath,"Path:" },
            { MultiLangKey.BtnBrowse,"Browse"},
            { MultiLangKey.LbVisibleElements,"Visible civil elements:" },
            { MultiLangKey.HdCoordinateSystemBasis,"Coordinate System Basis (for civil elements)" },
            { MultiLangKey.GrBxShared,"Shared" },
            { MultiLangKey.GrBxInternal,"Internal" },
            { MultiLangKey.BtnCancel,"Cancel"},
            { MultiLangKey.BtnOk,"Ok"},
            { MultiLangKey.MsgChangePathView,"Save the project to be safe that link file will be saved in the same folder as project"},
            { MultiLangKey.BtnCheckAll,"Check all"},
            { MultiLangKey.BtnCheckNone, "Check none"},
            { MultiLangKey.TxtBlCivilElement, "Civil Element" },
            { MultiLangKey.TxtBlMaterial, "Material" },
            { MultiLangKey.TxtBlCategory, "Category" },
            { MultiLangKey.BtnApply, "Apply" },
            { MultiLangKey.NmByType, "By elements" },
            { MultiLangKey.NmByCategory, "By categories" },
            { MultiLangKey.TransactionPrefix, "Insert civil data - " },
            { MultiLangKey.TransactionAddNewCivilData, "Add new civil data file" },
            { MultiLangKey.TitleMainWindow, "Insert civil data - " },
            { MultiLangKey.LbDisplayStyle, "Display style:" },
            { MultiLangKey.ToolTipRebuild, "Rebuild topo. Rebuild is needed to discover changes in the coordinates of civil elements" },
            { MultiLangKey.ToolTipChangeMaterial, "Change material" },
            { MultiLangKey.ToolTipElementComment, "Change comment" },
            { MultiLangKey.ToolTipDelete, "Remove element" },
            { MultiLangKey.ToolTipExplode, "Explode elements" },
            { MultiLangKey.ToolTipReassignVisibility, "Change visibility" },
            { MultiLangKey.BtnAddMoreCivilData, "Add more civil data" },
            { MultiLangKey.LbSavedPath, "Saved path: " },
            { MultiLangKey.BtnReloadFrom, "Reload from..." },
            { MultiLangKey.BtnReload, "Reload" },
            { MultiLangKey.BtnUnload, "Unload" },
            { MultiLangKey.BtnRemove, "Remove" },
            { MultiLangKey.MsgDoesntExist, "Please check the path - file doesn't exist:\r\n" },
            { MultiLangKey.TskExplodeMainMessage, "These elements are going to be elements of..." },
            { MultiLangKey.TskExplodeCurCategory, "Current category: {0}" },
            { MultiLangKey.TskExplodeAssignCategory, "Parameter 'Category': {0}" },
            { MultiLangKey.TskExplodeCancel, "Cancel" },
            { MultiLangKey.TskExplodeCancelSupportContent, "If there are current Revit categories then cancel. If these elements shouldn't be here then create any category with required material" },
            { MultiLangKey.DisplayStyleWireframe, "Wireframe" },
            { MultiLangKey.DisplayStyleHiddenLine, "Hidden line" },
            { MultiLangKey.DisplayStyleShaded, "Shaded" },
            { MultiLangKey.DisplayStyleFlatColors, "Flat colors" },
            { MultiLangKey.DisplayStyleRealistic, "Realistic" },
            { MultiLangKey.TransactionResetComments, "Reset comments" },
            { MultiLangKey.TitleChangeComments, "Change comments" },
            { MultiLangKey.LbPrevious, "Previous:" },
            { MultiLangKey.LbNew, "New:" },
            { MultiLangKey.TitleStationIntervalFirstPart, "Insert civil data - " },
            { MultiLangKey.TitleStationIntervalSecondPart, "Stationing interval" },
            { MultiLangKey.LbStartAt, "Start at:" },
            { MultiLangKey.LbEndAt, "End at:" },
            { MultiLangKey.LinkElementTypeTopo, "Topography" },
            { MultiLangKey.LinkElementTypeRoadway, "Roadway" },
            { MultiLangKey.LinkElementTypeAlignment, "Alignment" },
            { MultiLangKey.StatusComplete, "Complete" },
            { MultiLangKey.StatusIncomplete, "Incomplete" },
            { MultiLangKey.StatusDeleted, "Deleted" },
            { MultiLangKey.StatusUnloaded, "Unloaded" },
            { MultiLangKey.StationIntervalTypeWhole, "Whole" },
            { MultiLangKey.StationIntervalTypeIntervals, "Intervals" },
            { MultiLangKey.MsgFileDoesntContainValidData, "File doesn't contain valid civil data" },
            { MultiLangKey.MsgGapedRoadMessage, "Road file can contain only single road-way" },
            { MultiLangKey.MsgLinkFileWillBeDeleted, "The link file will be deleted, but its visibility status will be updated." },
            { MultiLangKey.LinkFileWillBeDeletedMessageRemove, "The link file will be removed with all its elements." },
            { MultiLangKey.LinkFileWillBeDeletedMessageUnload, "But visibility status will be updated." },
            { MultiLangKey.LinkFileWillBeDeletedMessageUnloadSupport, "The link file will be unloaded, but visibility status will be updated, ready for file for revert(reload)." },
            { MultiLangKey.MsgLinkFileDelete, "The link file will be deleted, with all civil elements" },
            { MultiLangKey.TransactionDeleteTopo,"Delete topo civil data" },
            { MultiLangKey.TransactionPrepareTopo, "Prepare topo civil data" },
            { MultiLangKey.TransactionReload, "Reload" },
            { MultiLangKey.CaptionDeleteTaskDialog, "Remove element" },
            { MultiLangKey.InstructionDeleteTaskDialog, "Everything is going to be deleted" },
            { MultiLangKey.OkDeleteTaskDialog, "Ok" },
            { MultiLangKey.CancelDeleteTaskDialog, "Cancel" },
            { MultiLangKey.TransactionDelete, "Remove element" },
            { MultiLangKey.NameForTopoInRoadway, "{STATIONING} - {TOPONAME}" },
            { MultiLangKey.NameForTopoInTopo, "{TOPONAME} - {STATIONING}" },
            { MultiLangKey.NoneElementsSelected, "None"},
            { MultiLangKey.AllElementsSelected,"All"},
            { MultiLangKey.AsSelected, "As selected" },
            { MultiLangKey.GroupNameAlignment, "Alignment" },
            { MultiLangKey.GroupNameRoadways, MultiLangKey.LinkElementTypeRoadway.ToString() },
            { MultiLangKey.GroupNameTopos, "Topographies" },
            { MultiLangKey.VariesName, "...Varies..."},
            { MultiLangKey.NotSetname,"...N.S..."},
            { MultiLangKey.TransactionChangeMaterials, "Change hosts material for civil parts"},
            { MultiLangKey.TransactionRebuild, MultiLangKey.BtnRebuild.ToString() },
            { MultiLangKey.GroupNameExisted, "Existed" },
            { MultiLangKey.GroupNameDesign, "Design" },
            { MultiLangKey.TransactionFinishTopoExploding, "Split topography by categories" },
            { MultiLangKey.TransactionCreateTopoBorderLines, "Create topo border shapes" },
            { MultiLangKey.TransactionIsolateTopoAndBorders, "Isolate each topo and border" },
            { MultiLangKey.MainInstructionTopoAssistant, "How do you want to split the topo surface?" },
            { MultiLangKey.LaunchTopoAssistant, "Launch the Topo-Assistant plugin" },
            { MultiLangKey.SplitManualy, "Split manually" },
            { MultiLangKey.TransactionUnload,"Unload" },
            { MultiLangKey.TitleSetVisibleElements, "Set visible civil elements" },
            { MultiLangKey.TitleSetCategories, "Set assign Revit's categories" },
            { MultiLangKey.TitleSetMaterials, "Set civil material values" },
            { MultiLangKey.TitleFileContent, "File content" },
            { MultiLangKey.NoContentSelected, "File content is not displayed" },
            { MultiLangKey.TransactionExplode, "Explode elements" },
            { MultiLangKey.TransactionChangeVisibility, "Change visibility" },
        };

    public void Init()
    {
        string rootFolder = GetLangFolderPath();
        _multiLang = new MultiLan(System.IO.Path.Combine(rootFolder,FileName));
    }

    public System.Windows.Media.ImageSource GetIconImageSource()
    {
        try
        {
            var icon = MultiLan.ResourceConfigurator.Icon;

            var bitmap = new System.Windows.Media.Imaging.BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = icon.UriSource;
            bitmap.EndInit();
            return bitmap;
        }
        catch
        {
            return null;
        }
    }

    private string GetLangFolderPath()
    {
#if DEBUG
        return DebugLangPathFolder;
#else
        string dllPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
        for (int i = 0; i < 10; i++)
        {
            string folderName = System.IO.Path.GetFileName(dllPath);
            if (string.IsNullOrWhiteSpace(folderName))
                return string.Empty;

            if (!folderName.Equals(EnvironmentDirectoryName))
            {
                dllPath = System.IO.Directory.GetParent(dllPath)?.FullName;
                if (string.IsNullOrWhiteSpace(dllPath))
                    return string.Empty;

                continue;
            }

            return System.IO.Path.Combine(dllPath, LangDirectoryName);
        }

        return string.Empty;
#endif
    }

    public string GetValue(MultiLangKey multiLangKey)
    {
        string value = _multiLang?.Translate(multiLangKey.ToString());
        return string.IsNullOrWhiteSpace(value) ? GetDefaultValue(multiLangKey) : value;
    }

    private string GetDefaultValue(MultiLangKey multiLangKey)
    {
        if (!_defaultDict.ContainsKey(multiLangKey))
            return string.Empty;

        return _defaultDict[multiLangKey];
    }

    public void Export()
    {
        var builder = new System.Text.StringBuilder();
        foreach (var kvp in _defaultDict)
            builder.AppendLine($"{kvp.Key.ToString()}={kvp.Value}");

        System.IO.File.WriteAllText("CivilInsertDataLangTable.txt",
            builder.ToString());
    }
}
