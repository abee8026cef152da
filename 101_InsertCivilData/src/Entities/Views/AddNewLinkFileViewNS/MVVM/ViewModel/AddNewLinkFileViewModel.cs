/*
 * Holds the state behind the dialog for adding a link file and decides its outcome. Setting Path
 * imports a link file from the document. Setting LinkFile recomputes the enabled flags and the
 * visible-elements text, so every change of file updates the bound controls. The import command
 * marks the result Succeed before closing, while cancel leaves the NotSucceed set by
 * ResetViewResult. The visibility and restart commands open a nested dialog; when that dialog asks
 * for a restart, the model records RestartToMaterialBrowser, sets the start mode and raises
 * CloseWindowEvent so its owner closes the window.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using InsertCivilData.Annotations;
using InsertCivilData.Common;
using InsertCivilData.Entities.CurrentStateNS;
using InsertCivilData.Entities.InitialSettingsStorageNS;
using InsertCivilData.Entities.LinkFileImporterNS;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.Entities.Views.ChangePathViewNS;
using InsertCivilData.Entities.Views.CivilElementViewNS;
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using InsertCivilData.Entities.Views.Misc.Components;
using InsertCivilData.IoC;
using System;
using Window = System.Windows.Window;
using WindowInteropHelper = System.Windows.Interop.WindowInteropHelper;

namespace InsertCivilData.Entities.Views.AddNewLinkFileViewNS.MVVM.ViewModel;

internal class AddNewLinkFileViewModel : INotifyPropertyChanged
{
    private ILinkFileImporter _linkFileImporter = null!;
    private UIApplication _uiApp = null!;
    private Document _doc = null!;
    /// <summary>
    /// Paths of link-file items already in the list, excluding deleted ones; handed to the path
    /// picker.
    /// </summary>
    private IList<string> _existedPaths = null!;
    private ViewResult _viewResult;
    private string _path = null!;
    private string _visibleElementsString = null!;
    private bool _isImportEnabled;
    private LinkFile? _linkFile;
    private bool _isChangeVisibilityWindowEnable;
    private IList<ComboBoxCoordinateSystemElement> _comboBoxSource = null!;
    private ComboBoxCoordinateSystemElement _selectedComboBoxItem = null!;
    

    public AddNewLinkFileViewModel(UIApplication uiApp,
        InitialSettings initialSettings,
        ObservableCollection<ViewItem> listBoxItems)
    {
        // Must run first, because the Path setter below uses the importer and document it assigns.
        InitVariables(uiApp, listBoxItems);
        
        // Assigning Path calls the importer with an empty path, so LinkFile and the flags take
        // whatever that import returns.
        Path = string.Empty;
        ComboBoxSource = InitComboBoxItems();
        // Preselects the item matching the stored system; a stored value outside the three offered
        // items matches none and leaves the selection null.
        SelectedComboBoxItem = ComboBoxSource.FirstOrDefault(x => x.CoordinateSystem.Equals(initialSettings.CoordinateSystem))!;
        _uiApp = uiApp;
    }
    /// <summary>
    /// Raised to close the window from inside the model, because the nested-dialog handlers do not
    /// hold the dialog window itself.
    /// </summary>
    public event InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.ExternalCivilDataViewModel.VoidDelegate? CloseWindowEvent;
    public event PropertyChangedEventHandler? PropertyChanged;
    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    private IList<ComboBoxCoordinateSystemElement> InitComboBoxItems()
    {
        // Only these three systems are offered, in this order; Inversed is never listed.
        var list = new[]
        {
            CoordinateSystem.CenterToCenter,
            CoordinateSystem.ProjectInternal,
            CoordinateSystem.Shared
        };
        return list
            .Select(s => new ComboBoxCoordinateSystemElement(s))
            .ToList();
    }
    private void InitVariables(UIApplication uiApplication, ObservableCollection<ViewItem> listBoxItems)
    {
        // Goes through the setter so the flags and text start consistent with no file.
        LinkFile = null;
        _linkFileImporter = IoCContainer.ResolveMain<ILinkFileImporter>();
        _uiApp = uiApplication;
        _doc = uiApplication.ActiveUIDocument.Document;
        _existedPaths = CollectExistedPaths(listBoxItems);
    }

    /// <summary>
    /// Example: items A (link file, active), B (link file, Deleted) and C (not a link file) give
    /// only A's path.
    /// </summary>
    private IList<string> CollectExistedPaths(ObservableCollection<ViewItem> listBoxItems)
    {
        return listBoxItems
            .Where(x => x.IsLinkFileItem)
            .Where(x => !x.Status.Equals(Status.Deleted))
            .Select(s => s.FilePath)
            .ToList();
    }

    public string Path
    {
        get => _path;
        set
        {
            _path = value; 
            // Reimports on every assignment, even of the same path, replacing the current link
            // file.
            LinkFile = _linkFileImporter.Import(_doc, Path);
            OnPropertyChanged(nameof(Path));
        }
    }
    public string VisibleElementsString
    {
        get => _visibleElementsString; 
        set
        {
            _visibleElementsString = value;
            OnPropertyChanged(nameof(VisibleElementsString));
        }
    }
    public RelayCommand<ICloseable> CancelCommand
    {
        get
        {
            // A new command object is built on each read; the ICloseable passed as parameter is
            // what gets closed.
            return new RelayCommand<ICloseable>(Cancel);
        }
    }
    public RelayCommand<ICloseable> ImportCommand
    {
        get
        {
            return new RelayCommand<ICloseable>(Import);
        }
    }
    private void Import(ICloseable obj)
    {
        // Set before closing so the owner reads Succeed once ShowDialog returns.
        _viewResult = ViewResult.Succeed;
        obj?.Close();
    }
    private void Cancel(ICloseable obj)
    {
        obj?.Close();
    }
    public bool IsImportEnabled
    {
        get
        {
            return _isImportEnabled;
        }
        set
        {
            _isImportEnabled = value;
            OnPropertyChanged(nameof(IsImportEnabled));
        }
    }
    public LinkFile? LinkFile 
    { 
        get => _linkFile;
        set
        {
            _linkFile = value;
            // Import needs at least one link element with a selected part, while the visibility
            // window only needs a loaded file.
            IsImportEnabled = CheckIsImportEnabled();
            IsChangeVisibilityWindowEnable = CheckIsChangeVisibilityEnabled();
            VisibleElementsString = GetVisibleElementsStringFromLinkFile();
            OnPropertyChanged(nameof(LinkFile));
        }
    }

    private string GetVisibleElementsStringFromLinkFile()
    {
        return LinkFile == null ? string.Empty : LinkFile.GetVisibleElementsString();
    }

    private bool CheckIsChangeVisibilityEnabled()
    {
        return LinkFile != null;
    }
    private bool CheckIsImportEnabled()
    {
        return LinkFile is not null && LinkFile.LinkElements.Any(x => x.IsAnyPartSelected());
    }
    public RelayCommand ChangePathCommand
    {
        get
        {
            // Always opens the picker with an empty initial path; the chosen path then flows
            // through the Path setter and is imported.
            return new RelayCommand(x => ChangePath(string.Empty));
        }
    }
    private void ChangePath(string iniPath)
    {
        Path = IoCContainer.ResolveMain<IChangePathView>().GetPath(iniPath, _existedPaths);
    }
    public RelayCommand<Window> ChangeLinkElementsVisibilityCommand
    {
        get
        {
            return new RelayCommand<Window>(ChangeLinkElementsVisibility);
        }
    }
    private void ChangeLinkElementsVisibility(object obj)
    {
        // Passes the current file, which must be non-null, and the handle of the given window as
        // owner of the nested dialog.
        var (viewItem, viewResult) = IoCContainer
            .ResolveMain<IChangeVisibilityView>()
            .Show(_uiApp, LinkFile!, new WindowInteropHelper(obj as Window).Handle);
        // A restart request takes priority over any returned item: the result is recorded, the
        // start mode becomes RestartAddNew, and the window closes.
        if (IsRestartNeeded((viewItem, viewResult)))
        {
            _viewResult = ViewResult.RestartToMaterialBrowser;
            IoCContainer.ResolveMain<ICurrentState>().StartMode = StartMode.RestartAddNew;
            CloseWindowEvent?.Invoke();
            return;
        }
        // A null or non-LinkFile item leaves the current file unchanged.
        if (viewItem is not LinkFile linkFile)
        {
            return;
        }
        LinkFile = linkFile;
    }
    private bool IsRestartNeeded((ViewItem? ViewItem, ViewResult ViewResult) showResult)
    {
        return showResult.ViewResult.Equals(ViewResult.RestartToMaterialBrowser);
    }
    public bool IsChangeVisibilityWindowEnable
    {
        get
        {
            return _isChangeVisibilityWindowEnable;
        }
        set
        {
            _isChangeVisibilityWindowEnable = value;
            OnPropertyChanged(nameof(IsChangeVisibilityWindowEnable));
        }
    }
    public ViewResult GetViewResult()
    {
        return _viewResult;
    }
    public void ResetViewResult()
    {
        _viewResult = ViewResult.NotSucceed;
    }
    /// <summary>
    /// Window position read by AddNewLinkFileView when it reopens the dialog through Restart.
    /// </summary>
    public int Top { get; set; }
    public int Left { get; set; }
    
    public RelayCommand<Window> RestartCommand
    {
        get
        {
            return new RelayCommand<Window>(Restart);
        }
    }
    private void Restart(object obj)
    {
        // Acts only when the start mode is something other than Start, such as the RestartAddNew
        // set below.
        if (IoCContainer.ResolveMain<ICurrentState>().StartMode.Equals(StartMode.Start))
        {
            return;
        }
        // The result is handled the same way as in ChangeLinkElementsVisibility.
        var restartResult = IoCContainer
            .ResolveMain<IChangeVisibilityView>()
            .Restart(new WindowInteropHelper(obj as Window).Handle);
        if (IsRestartNeeded(restartResult))
        {
            _viewResult = ViewResult.RestartToMaterialBrowser;
            IoCContainer.ResolveMain<ICurrentState>().StartMode = StartMode.RestartAddNew;
            CloseWindowEvent?.Invoke();
            return;
        }
        if (restartResult.viewItem is not LinkFile linkFile)
        {
            return;
        }
        LinkFile = linkFile;
    }
    public IList<ComboBoxCoordinateSystemElement> ComboBoxSource
    {
        get => _comboBoxSource;
        set
        {
            _comboBoxSource = value;
            OnPropertyChanged(nameof(ComboBoxSource));
        }
    }
    public ComboBoxCoordinateSystemElement SelectedComboBoxItem
    {
        get => _selectedComboBoxItem;
        set
        {
            _selectedComboBoxItem = value;
            OnPropertyChanged(nameof(SelectedComboBoxItem));
        }
    }
}
/// <summary>
/// Combo box entry pairing a coordinate system with its localized display name, fixed at
/// construction.
/// </summary>
internal class ComboBoxCoordinateSystemElement
{
    public ComboBoxCoordinateSystemElement(CoordinateSystem coordinateSystem)
    {
        CoordinateSystem = coordinateSystem;
        Name = GetName(CoordinateSystem);
    }

    public string Name { get; }
    public CoordinateSystem CoordinateSystem { get; }

    private string GetName(CoordinateSystem coordinateSystem)
    {
        var multiLangManager = IoCContainer.ResolveMain<IMultiLangManager>();
        switch (coordinateSystem)
        {
            case CoordinateSystem.Shared:
                return multiLangManager.GetValue(MultiLangKey.CoordSysShared);
            case CoordinateSystem.ProjectInternal:
                return multiLangManager.GetValue(MultiLangKey.CoordSysProjectInternal);
            // Inversed and any unlisted value get an empty name.
            case CoordinateSystem.Inversed:
                return string.Empty;
            case CoordinateSystem.CenterToCenter:
                return multiLangManager.GetValue(MultiLangKey.CoordSysCenterToCenter);
            default:
                return string.Empty;
        }
    }
}
