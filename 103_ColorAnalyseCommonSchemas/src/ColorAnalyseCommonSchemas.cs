/*
 * Lets a user pick, preview and maintain colour analyses in the active Revit document.
 * AnalysisViewModel wraps saved analysis records as list entries, splits them into slope and
 * elevation lists, sends the selected entry's element to an injected preview controller, and
 * records whether the dialog ended with OK or Create. TemplateViewImporter opens a version-matched
 * donor project from a folder next to the user's temp directory and copies one view template from
 * it into the active document. DeletedElementUpdater reacts to element deletions: it removes the
 * legends and materials of analyses whose element is gone and re-saves the surviving records. The
 * remaining types compare range schemas by Guid, hold one colour scheme, map legend styles to tag
 * positions and show a modal prompt.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Interop;
using ColorAnalyseCommonSchemas.App.Views;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using ColorAnalyseCommonSchemas;
using ColorAnalyseCommonSchemas.Entities;
using ColorAnalyseCommonSchemas.Entities.MultilangManagerNS;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.ViewModel;
using ColorAnalyseCommonSchemas.Entities.SchemaRecordsJournalNS;
using ColorAnalyseCommonSchemas.IoCContainerNS;
using ColorAnalyseCommonSchemas.Misc;
using RevitLegendGenerator.Entities;
using RevitLegendGenerator.Entities.Options;

/// <summary>
/// Bound to the analysis dialog. The constructor fixes the order of work: services first, then the
/// preview, then the entry lists, and finally the filter, whose setter fills the visible list and
/// picks a selection.
/// </summary>
internal sealed class AnalysisViewModel : INotifyPropertyChanged
{
    private PropertyChangedEventHandler propertyChanged;
    private UIApplication uiapp;
    private Document arDoc;
    private IList<AnalysisEntry> itemsContainer;
    private IViewController viewerWindow;
    private UserControl previewControl;
    private DisplayAnalysType selectedDisplayAnalysType;
    private AnalysisEntry selectedListBoxItem;
    private IList<DisplayAnalysType> displayAnalysTypes;
    private IList<AnalysisEntry> listBoxItems;
    /// <summary>
    /// Built once in the constructor with opposite predicates, so together these two lists hold
    /// every entry of itemsContainer exactly once.
    /// </summary>
    private readonly List<AnalysisEntry> slopeItems;
    private readonly List<AnalysisEntry> elevationItems;
    private bool isOkEnabled;
    /// <summary>
    /// Starts as Nothing. Only the OK and Create commands change it, and Cancel leaves it as it
    /// was.
    /// </summary>
    private DialogState requestTypeProp;
    public AnalysisViewModel(UIApplication uiapp, IList<AnalysisRecord> analysisRecords)
    {
        // Must run first, because it resolves viewerWindow and arDoc, and CreateView and
        // GetListBoxItem use them below.
        Initializer(uiapp);
        PreviewControl = viewerWindow.CreateView(uiapp);
        viewerWindow.SetDisplayStyle(DisplayStyle.Shading);
        itemsContainer = analysisRecords.Select(GetListBoxItem).ToList();
        slopeItems = itemsContainer.Where(p => p.IsSlopeFigure()).ToList();
        elevationItems = itemsContainer.Where(p => !p.IsSlopeFigure()).ToList();
        DisplayAnalysTypes = Enum.GetValues(typeof(DisplayAnalysType)).Cast<DisplayAnalysType>().ToList();
        // Goes through the property setter, not the field, so ListBoxItems is filled and the first
        // entry is selected. For example, with 3 records of which 2 are slopes, All shows all 3
        // and selects the first, which is then shown in the preview.
        SelectedDisplayAnalysType = DisplayAnalysType.All;
    }

    /// <summary>
    /// Lock-free add and remove. Each pass snapshots the current delegate and builds the combined
    /// or reduced one. CompareExchange stores it only if the field still holds the snapshot;
    /// otherwise the loop retries with the value another thread stored.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged
    {
        add
        {
            var handler2 = propertyChanged;
            PropertyChangedEventHandler handler3;
            do
            {
                handler3 = handler2;
                var handler4 = (PropertyChangedEventHandler)System.Delegate.Combine(handler3, value);
                handler2 = System.Threading.Interlocked.CompareExchange(ref propertyChanged, handler4, handler3);
            } while (handler2 != handler3);
        }
        remove
        {
            var handler2 = propertyChanged;
            PropertyChangedEventHandler handler3;
            do
            {
                handler3 = handler2;
                var handler4 = (PropertyChangedEventHandler)System.Delegate.Remove(handler3, value);
                handler2 = System.Threading.Interlocked.CompareExchange(ref propertyChanged, handler4, handler3);
            } while (handler2 != handler3);
        }
    }

    /// <summary>
    /// Each read builds a new command. The argument is the window-side IRefreshCommand, whose
    /// Execute runs only after the dialog state has been recorded.
    /// </summary>
    public RelayCommand<IRefreshCommand> CreateNewCommand => new RelayCommand<IRefreshCommand>(SetCreateNewRequest);
    public RelayCommand<IRefreshCommand> CancelCommand => new RelayCommand<IRefreshCommand>(CancelDialog);
    public RelayCommand<IRefreshCommand> OkCommand => new RelayCommand<IRefreshCommand>(SetOkRequest);

    private void SetOkRequest(IRefreshCommand windowIn)
    {
        requestTypeProp = DialogState.Ok;
        windowIn.Execute();
    }

    private void CancelDialog(IRefreshCommand windowIn)
    {
        windowIn.Execute();
    }

    private void SetCreateNewRequest(IRefreshCommand windowIn)
    {
        requestTypeProp = DialogState.Create;
        windowIn.Execute();
    }

    protected void RaisePropertyChanged(string propName)
    {
        propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
    }

    private void Initializer(UIApplication uiapp)
    {
        this.uiapp = uiapp;
        arDoc = uiapp.ActiveUIDocument.Document;
        requestTypeProp = DialogState.Nothing;
        viewerWindow = IoCContainer.ResolveMain<IViewController>();
    }

    public UserControl PreviewControl
    {
        get => previewControl;
        set
        {
            previewControl = value;
            RaisePropertyChanged(nameof(PreviewControl));
        }
    }

    /// <summary>
    /// ListBoxItems is replaced before CheckItemsContainment runs, so the current selection is
    /// checked against the new list, not the old one.
    /// </summary>
    public DisplayAnalysType SelectedDisplayAnalysType
    {
        get => selectedDisplayAnalysType;
        set
        {
            selectedDisplayAnalysType = value;
            ListBoxItems = GetAllItems(SelectedDisplayAnalysType);
            CheckItemsContainment();
            RaisePropertyChanged(nameof(SelectedDisplayAnalysType));
        }
    }

    /// <summary>
    /// Keeps the current selection if the new list still contains it. Otherwise it selects the
    /// first entry, or null for an empty list, which also clears IsOkEnabled. For example,
    /// switching from All to Slope while an elevation entry is selected moves the selection to the
    /// first slope entry.
    /// </summary>
    private void CheckItemsContainment()
    {
        if (SelectedListBoxItem != null && ListBoxItems.Contains(SelectedListBoxItem))
        {
            return;
        }
        SelectedListBoxItem = ListBoxItems.FirstOrDefault();
    }

    public AnalysisEntry SelectedListBoxItem
    {
        get => selectedListBoxItem;
        // The OK state is updated on every assignment. Only a non-null entry is sent to the
        // preview, as a one-element id list.
        set
        {
            selectedListBoxItem = value;
            EnableOkButtonIfItemSelected();
            if (SelectedListBoxItem != null)
            {
                viewerWindow.SetElements(new List<ElementId>
                {
                    SelectedListBoxItem.GetElementId()
                });
            }
            RaisePropertyChanged(nameof(SelectedListBoxItem));
        }
    }

    private void EnableOkButtonIfItemSelected()
    {
        IsOkEnabled = SelectedListBoxItem != null;
    }

    /// <summary>
    /// Returns the shared list instances built in the constructor, not copies. Any value other than
    /// the three known kinds throws.
    /// </summary>
    private IList<AnalysisEntry> GetAllItems(DisplayAnalysType displayAnalysType)
    {
        switch (displayAnalysType)
        {
            case DisplayAnalysType.All:
                return itemsContainer;
            case DisplayAnalysType.Slope:
                return slopeItems;
            case DisplayAnalysType.Elevation:
                return elevationItems;
            default:
                throw new ArgumentOutOfRangeException(nameof(displayAnalysType), displayAnalysType, null);
        }
    }

    public IList<DisplayAnalysType> DisplayAnalysTypes
    {
        get => displayAnalysTypes;
        set
        {
            displayAnalysTypes = value;
            RaisePropertyChanged(nameof(DisplayAnalysTypes));
        }
    }

    public IList<AnalysisEntry> ListBoxItems
    {
        get => listBoxItems;
        set
        {
            listBoxItems = value;
            RaisePropertyChanged(nameof(ListBoxItems));
        }
    }

    public bool IsOkEnabled
    {
        get => isOkEnabled;
        set
        {
            isOkEnabled = value;
            RaisePropertyChanged(nameof(IsOkEnabled));
        }
    }
    public DialogState GetDialogState()
    {
        return requestTypeProp;
    }

    /// <summary>
    /// Expects a current selection, which is what IsOkEnabled reports to the view.
    /// </summary>
    public AnalysisRecord GetSelectedRecord()
    {
        return SelectedListBoxItem.GetSourceRecord();
    }

    public void ApplyAnalysis()
    {
        viewerWindow.Reset();
    }

    private AnalysisEntry GetListBoxItem(AnalysisRecord analysis)
    {
        return new AnalysisEntry(arDoc, analysis);
    }
}

/// <summary>
/// For each main schema, finds the first incoming schema with the same Guid and keeps it only if
/// AreEqual reports a difference. Unmatched or equal schemas are dropped, incoming-only schemas
/// never appear, and the output follows the order of the main list. For example, main A, B, C
/// against incoming A' (changed) and B (equal) yields just A'.
/// </summary>
internal sealed class RangeSchemaDiffer : IRangeMerger
{
    public IList<EnvRangeSchema> MergeRanges(IList<EnvRangeSchema> listRangeSchemaMain,
        IList<EnvRangeSchema> listRangeSchemaIn)
    {
        var list = new List<EnvRangeSchema>();

        foreach (var schemaMain in listRangeSchemaMain)
        {
            var schemaInProject = listRangeSchemaIn.FirstOrDefault(schemIn => schemIn.Guid == schemaMain.Guid);
            if (schemaInProject != null && !schemaInProject.AreEqual(schemaMain))
            {
                list.Add(schemaInProject);
            }
        }
        return list;
    }
}

/// <summary>
/// Everything but IsVisible is fixed at construction. The constructor stores the colour list it is
/// given and makes every scheme visible at first.
/// </summary>
internal sealed class ColorScheme : INotifyPropertyChanged
{
    private readonly string nameProp;
    private readonly string uniqueIdProp;
    private bool isVisibleProp;
    private readonly IList<Color> colorsProp = new List<Color>();
    private readonly ColorSchemeKind colorSchemeProp;
    public ColorScheme(string name, IList<Color> colors, string uniqueId, ColorSchemeKind colorScheme)
    {
        nameProp = name;
        colorsProp = colors;
        uniqueIdProp = uniqueId;
        colorSchemeProp = colorScheme;
        IsVisible = true;
    }

    public string Name => nameProp;

    public IList<Color> Colors => colorsProp;

    /// <summary>
    /// A scheme counts as custom only by its kind, not by its name or id.
    /// </summary>
    public bool IsCustom => ColorSchemeType.Equals(ColorSchemeKind.Custom);

    public string UniqueId => uniqueIdProp;

    public ColorSchemeKind ColorSchemeType => colorSchemeProp;

    public bool IsVisible
    {
        get => isVisibleProp;
        set
        {
            isVisibleProp = value;
            RaisePropertyChanged(nameof(IsVisible));
        }
    }

    /// <summary>
    /// Builds the single custom entry: a localized name, an empty colour list and the fixed id
    /// "CustomColor".
    /// </summary>
    public static ColorScheme CreateCustom()
    {
        var langManager = IoCContainer.ResolveMain<IMultilangProvider>();
        return new ColorScheme(langManager.GetText(MultiLangKey.ClrCustom),
            new List<Color>(),
            "CustomColor",
            ColorSchemeKind.Custom);
    }
    public event PropertyChangedEventHandler PropertyChanged;

    protected void RaisePropertyChanged(string propName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
    }
}

internal sealed class TemplateViewImporter : IDefaultTemplateResolver
{
    private readonly IStringTransformer stringTransformer;
    private UIApplication uiapp;
    private Document arDoc;
    public TemplateViewImporter(IStringTransformer stringTransformer)
    {
        this.stringTransformer = stringTransformer;
    }
    /// <summary>
    /// Any exception from opening, copying or saving is turned into InvalidElementId, so callers
    /// test for that value instead of catching exceptions.
    /// </summary>
    public ElementId ResolveDefaultTemplateId(UIApplication uiappIn)
    {
        Initializer(uiappIn);
        try
        {
            return PlaceView();
        }
        catch
        {
            return ElementId.InvalidElementId;
        }
    }
    /// <summary>
    /// Returns InvalidElementId when the host version cannot be parsed, is below 2020, or no donor
    /// file is found. Otherwise it opens the donor, copies the template, and closes the donor
    /// without saving.
    /// </summary>
    private ElementId PlaceView()
    {
        var currentVersion = GetCurrentRevitVersion();
        if (!currentVersion.HasValue)
        {
            return ElementId.InvalidElementId;
        }
        if (currentVersion.Value < 2020)
        {
            return ElementId.InvalidElementId;
        }
        var tempFolderNew = GetTempFolderViewer();
        // Searches for a versioned file first and falls back to the transformed folder path. For
        // example, on version 2023 it tries the _2023, _2022, _2021 and _2020 files in that order.
        var resourceLibraryPath = GetResourceFullName(tempFolderNew, currentVersion.Value) ??
                                  GetResourceFullName(tempFolderNew);
        if (string.IsNullOrWhiteSpace(resourceLibraryPath))
        {
            return ElementId.InvalidElementId;
        }

        var donorDocument = uiapp.Application.OpenDocumentFile(resourceLibraryPath);
        var elementId = GetElementId(donorDocument);
        // If the donor was found under an older version's name or through the fallback, a copy is
        // saved under the current version's name, so the next call finds an exact match first.
        var buildingTable =
            Path.Combine(tempFolderNew, GetRevitName(currentVersion.Value));
        if (!File.Exists(buildingTable))
        {
            donorDocument.SaveAs(buildingTable);
        }

        donorDocument.Close(false);
        return elementId;
    }

    /// <summary>
    /// Copies the chosen template from the donor into arDoc with an identity transform. It keeps
    /// the first copied id that resolves in arDoc to a view template.
    /// </summary>
    private ElementId GetElementId(Document donorDocument)
    {
        var kostul = GetViewerRevitHandle(donorDocument);
        if (kostul.Equals(ElementId.InvalidElementId))
        {
            return ElementId.InvalidElementId;
        }
        var elementId = ElementTransformUtils.CopyElements(donorDocument,
                new List<ElementId>
                {
                    kostul
                }, arDoc, Transform.Identity, new CopyPasteOptions())
            .FirstOrDefault(IsElementViewType);
        return elementId;
    }

    /// <summary>
    /// Takes the first view template in the donor that has a parameter named "Scale" whose integer
    /// value is 50, or InvalidElementId if there is none.
    /// </summary>
    private static ElementId GetViewerRevitHandle(Document donorDocument)
    {
        var viewer = new FilteredElementCollector(donorDocument).OfClass(typeof(View))
            .Cast<View>().Where(a => a.IsTemplate).Where(b =>
            {
                return b.GetParameters("Scale").Any(p =>
                {
                    var aa = p.AsInteger();
                    return aa == 50;
                });
            }).FirstOrDefault()?.Id;
        return viewer ?? ElementId.InvalidElementId;
    }
    /// <summary>
    /// Counts down from the given version to 2020 inclusive and returns the first existing file
    /// path, or null if none exists.
    /// </summary>
    private string GetResourceFullName(string resourceLibraryPath, int version)
    {
        for (var i = version; i >= 2020; i--)
        {
            var rvtResourceNameWithVersion = GetRevitName(i);
            var resourceLibraryPathWithVersion = Path.Combine(resourceLibraryPath, rvtResourceNameWithVersion);
            if (File.Exists(resourceLibraryPathWithVersion))
            {
                return resourceLibraryPathWithVersion;
            }
        }
        return null;
    }

    /// <summary>
    /// Produces "&lt;resource name&gt;_&lt;version&gt;.&lt;suffix&gt;", the pattern used both to
    /// look up and to save donor files.
    /// </summary>
    private string GetRevitName(int version)
    {
        return
            $"{ResourceNames.RevitLegendGenerator_ResourceName}_{version}.{ResourceNames.rvtSuffix}";
    }
    /// <summary>
    /// Parses with the invariant culture, so the version number does not depend on the user's
    /// locale. Returns null when the text is not a number.
    /// </summary>
    private int? GetCurrentRevitVersion()
    {
        return int.TryParse(uiapp.Application.VersionNumber, NumberStyles.Any,
            CultureInfo.InvariantCulture, out var result)
            ? result
            : null;
    }

    private string GetResourceFullName(string resourceLibraryPath)
    {
        return stringTransformer.Transform(resourceLibraryPath);
    }
    /// <summary>
    /// Path.GetTempPath ends with a separator, so the first GetParent only strips it and the second
    /// climbs one level. For example, C:\a\b\Temp\ gives C:\a\b, and the two resource folder names
    /// are appended to that.
    /// </summary>
    private string GetTempFolderViewer()
    {
        return Path.Combine(
            Directory.GetParent(Directory.GetParent(Path.GetTempPath()).FullName)
                .FullName,
            ResourceNames.PathLocalFromTemp,
            ResourceNames.PathRevitLegendGenerator);
    }

    private void Initializer(UIApplication uiappIn)
    {
        uiapp = uiappIn;
        this.arDoc = uiapp.ActiveUIDocument.Document;
    }

    /// <summary>
    /// Confirms that a copied id is a view template in arDoc, since the copy can return more than
    /// one id.
    /// </summary>
    private bool IsElementViewType(ElementId id)
    {
        var view = arDoc.GetElement(id) as View;

        return view != null && view.IsTemplate;
    }
}

/// <summary>
/// The two centre styles have no tag position of their own: the horizontal centre style maps to Top
/// and the vertical one to Left. Any other value throws.
/// </summary>
internal sealed class TagPositionMapper
{
    public static TagPosition MapStyleToTagPosition(Style style)
    {
        switch (style)
        {
            case Style.VertLeft:
                return TagPosition.Left;
            case Style.VertRight:
                return TagPosition.Right;
            case Style.HorTop:
                return TagPosition.Top;
            case Style.HorBottom:
                return TagPosition.Bottom;
            case Style.HorCenter:
                return TagPosition.Top;
            case Style.VertCenter:
                return TagPosition.Left;
        }
        throw new ArgumentOutOfRangeException(nameof(style), style, null);
    }
}

internal sealed class DeletedElementUpdater : IDocumentChangeUpdater, IUpdater
{
    private readonly IElementFilterFactory filterFactory;
    private readonly IAnalysisRecordsJournal recordsJournal;
    private readonly IElementFilterProvider filterProvider;
    private readonly IDocumentUpdater documentUpdater;
    /// <summary>
    /// Set while a synchronize-with-central is running, and cleared when it finishes. While it is
    /// set, Execute does nothing.
    /// </summary>
    private UpdaterId updaterId;
    private bool isSynchronizing;
    private readonly Guid updaterGuid = new Guid("00000000-0000-0000-0000-000000000000");

    public DeletedElementUpdater(IElementFilterFactory filterFactory, IAnalysisRecordsJournal recordsJournal,
        IElementFilterProvider filterProvider, IDocumentUpdater documentUpdater)
    {
        this.filterFactory = filterFactory;
        this.recordsJournal = recordsJournal;
        this.filterProvider = filterProvider;
        this.documentUpdater = documentUpdater;
    }

    /// <summary>
    /// Registers the updater as optional and triggers it only on deletion of elements passing the
    /// factory's filter. The sync handlers keep isSynchronizing up to date for the whole session.
    /// </summary>
    public void Initialize(UIControlledApplication application)
    {
        updaterId = new UpdaterId(application.ActiveAddInId, updaterGuid);
        UpdaterRegistry.RegisterUpdater(this, true);
        var filter = filterFactory.CreateFilter();
        UpdaterRegistry.AddTrigger(updaterId, filter, Element.GetChangeTypeElementDeletion());
        isSynchronizing = false;
        application.ControlledApplication.DocumentSynchronizingWithCentral += OnSynchronizingWithCentral;
        application.ControlledApplication.DocumentSynchronizedWithCentral += OnSynchronizedWithCentral;
    }

    private void OnSynchronizedWithCentral(object sender, DocumentSynchronizedWithCentralEventArgs e)
    {
        isSynchronizing = false;
    }

    private void OnSynchronizingWithCentral(object sender, DocumentSynchronizingWithCentralEventArgs e)
    {
        isSynchronizing = true;
    }

    /// <summary>
    /// Exits early during a sync, when nothing was deleted, or when the document has no saved
    /// records. After that, each record is either kept or has its legends and materials collected
    /// for deletion.
    /// </summary>
    public void Execute(UpdaterData data)
    {
        if (isSynchronizing)
        {
            return;
        }
        if (!data.GetDeletedElementIds().Any())
        {
            return;
        }
        var document = data.GetDocument();
        var savedRecords = recordsJournal.GetAllSavedRecords(document);
        if (!savedRecords.Any())
        {
            return;
        }

        var remainingRecords = new List<AnalysisRecord>();
        var idsToDelete = new List<ElementId>();
        // Computed before the loop so each record's materials are found by a dictionary lookup
        // instead of a new collector per record.
        var materialsByAnalysis = GetMaterialsByAnalysis(document);

        foreach (var record in savedRecords)
        {
            // A record whose analysed element still resolves is kept unchanged here; its legend
            // list is pruned after the deletions.
            var analysedElement = document.GetElement(record.ColorAnalyseElementUniqueId);
            if (IsValidElement(analysedElement))
            {
                remainingRecords.Add(record);
                continue;
            }

            // The analysed element is gone, so every legend of the record that still exists is
            // queued for deletion.
            foreach (var legendData in record.RangeLegendData)
            {
                var legend = document.GetElement(legendData.RangeLegendUniqueId);
                if (IsValidElement(legend))
                {
                    idsToDelete.Add(legend.Id);
                }
            }

            // Materials are grouped by the value the filter provider reads from them. The group
            // whose key equals the record's element unique id belongs to this analysis.
            if (materialsByAnalysis.ContainsKey(record.ColorAnalyseElementUniqueId))
            {
                idsToDelete.AddRange(materialsByAnalysis[record.ColorAnalyseElementUniqueId]);
            }
        }

        // Delete is called only when something was collected.
        if (CollectionHelper.HasItems(idsToDelete))
        {
            document.Delete(idsToDelete);
        }

        // Runs after the deletions, so surviving records drop legend entries whose legend no
        // longer resolves, including legends the user deleted directly. For example, a record with
        // 3 legends, one of them deleted, is saved with 2.
        Func<RangeLegendData, bool> predicate =
            legendData => IsValidElement(document.GetElement(legendData.RangeLegendUniqueId));
        foreach (var record in remainingRecords)
        {
            record.RangeLegendData = record.RangeLegendData.Where(predicate).ToList();
        }

        // The saved list leaves out records of deleted elements, so those records disappear from
        // the journal before the document updater runs.
        recordsJournal.SaveRecords(document, remainingRecords);
        documentUpdater.Update(document);
    }

    /// <summary>
    /// Maps each read key to the ids of all materials that pass the provider's filter and carry
    /// that key.
    /// </summary>
    private Dictionary<string, IList<ElementId>> GetMaterialsByAnalysis(Document document)
    {
        var filter = filterProvider.GetFilter();
        return new FilteredElementCollector(document)
            .OfClass(typeof(Material))
            .WherePasses(filter)
            .GroupBy(GetGroupKey)
            .ToDictionary(group => group.Key,
                group => (IList<ElementId>)group.Select(element => element.Id).ToList());
    }

    private bool IsValidElement(Element element)
    {
        return element != null && element.IsValidObject;
    }

    public UpdaterId GetUpdaterId()
    {
        return updaterId;
    }

    public ChangePriority GetChangePriority()
    {
        return ChangePriority.Annotations;
    }

    public string GetUpdaterName()
    {
        return "DeletedElementUpdater";
    }

    public string GetAdditionalInformation()
    {
        return "Removes legends and materials of deleted analysed elements";
    }

    private string GetGroupKey(Element element)
    {
        return filterProvider.ReadValue(element);
    }
}

/// <summary>
/// Shows PromptDialog modally and returns its result once it closes. The explicit interface member
/// forwards to Resolve.
/// </summary>
internal sealed class DialogService : IExporterResolver
{
    public AnalysisSelection Resolve(UIApplication uiapp)
    {
        var dialog = new PromptDialog();
        SetStartupLocation(uiapp, dialog);
        // Makes the host process's main window the owner of this WPF dialog, so the dialog stays
        // in front of it.
        SetOwner(dialog, Process.GetCurrentProcess().MainWindowHandle);
        dialog.ShowDialog();
        return dialog.GetResult();
    }

    AnalysisSelection IExporterResolver.GetSelection(UIApplication uiapp) => Resolve(uiapp);

    private void SetStartupLocation(UIApplication uiapp, System.Windows.Window window)
    {
        window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
    }

    private void SetOwner(System.Windows.Window window, IntPtr ownerHandle)
    {
        new WindowInteropHelper(window).Owner = ownerHandle;
    }
}
