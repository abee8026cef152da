/*
 * Backs a window that lists linked civil data files, each followed by its link elements, and shows
 * a live preview of the selection inside the active Revit document. The constructor resolves
 * services from the IoC container, fills the list, selects the first item and applies the display
 * style stored for the document. Editing commands share one pattern: StopAction disposes the
 * preview and rolls back the open transaction group, the command runs its dialog or service, then
 * StartAction opens a fresh group, rebuilds the preview and reselects the previous item unless its
 * status is now Deleted. Setting SelectedListBoxItem recomputes the path text and every
 * availability flag the buttons bind to. Dialog results that ask for a restart skip StartAction
 * and raise CloseWindowEvent instead.
 */
#nullable enable

namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel
{
    using Annotations;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interop;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using Common;
    using Components;
    using Entities.CurrentStateNS;
    using Entities.InitialSettingsStorageNS;
    using Entities.MainViewItemNS;
    using Entities.ReBuilderNS;
    using Entities.ResetMaterialsNS;
    using Entities.VersionCheckerNS;
    using Entities.ViewItemsUnloaderNS;
    using Entities.Views.RenameVIewNS;
    using LinkFileManagerNS;
    using LinkFileReloaderNS;
    using ListBoxItemDeleterNS;
    using MessagesManagerNS.LinkFileWillBeDeletedMessageNS;
    using MultilangManagerNS;
    using PreviewCreatorNS;
    using ReturnEventNS;
    using Views;
    using Views.AddNewLinkFileViewNS;
    using Views.ChangeMaterialViewNS;
    using Views.ChangePathViewNS;
    using Views.ExplodeViewNS;
    using Views.Misc;
    using Views.Misc.Components;
    using Views.Misc.DTO;
    using VisibleElementsReassignerNS;

    /// <inheritdoc />
    internal class ExternalCivilDataViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Set once in the constructor. It is true only when the version checker reports a version
        /// above 2023, and it blocks Explode for topography elements.
        /// </summary>
        private readonly bool _isVersionHigher2023;
        private UIApplication _uiApp = null!;

        private IAddNewLinkFileView _addNewCivilDataView = null!;
        /// <summary>
        /// Holds the group opened by StartAction. StopTransactionGroup and OnWindowClose roll it
        /// back and never commit it, so changes committed inside it while it is open are undone.
        /// </summary>
        private TransactionGroup? _transactionGroup;
        private ILinkFileWillBeDeletedMessage _linkFileWillBeDeletedMessage = null!;
        /// <summary>
        /// A flat list in which each link file is followed directly by its link elements, in the
        /// order AddItemsFromLinkFile appends them.
        /// </summary>
        private ObservableCollection<ViewItem> _listBoxItems = null!;
        private ViewItem? _selectedListBoxItem;
        private UserControl? _previewControl;
        private IMultiLangManager? _multiLangManager;
        private IPreviewCreator _previewCreator = null!;
        /// <summary>
        /// Holds the displayed text, not just the path: the FilePath setter appends a localized
        /// "does not exist" suffix when the file is missing.
        /// </summary>
        private string _filePath = null!;
        private Document? _doc;
        private System.Windows.Media.SolidColorBrush _filePathBackgroundColor = null!;
        private bool _isRenameAvailable;
        private bool _isChangeMaterialAvailable;
        private bool _isExplodeAvailable;
        private bool _isDeleteAvailable;
        private bool _isRebuildAvailable;

        private bool _isReassignVisibleEnabled;
        private string _visibleElementsText = null!;

        private IList<DisplayStyleItem> _displayStyleItems = null!;
        private DisplayStyleItem _selectedDisplayStyleItem = null!;
        private bool _isRemoveAvailable;
        private bool _isUnloadAvailable;
        private bool _isReloadAvailable;
        private bool _isReloadFromAvailable;

        /// <inheritdoc />
        public ExternalCivilDataViewModel(UIApplication uiApplication)
        {
            // Must run first, because _doc, _previewCreator and _multiLangManager are used by the
            // steps below; the selection setter calls into the preview creator and the path suffix
            // builder.
            InitVariables(uiApplication);
            ListBoxItems = new ObservableCollection<ViewItem>();

            // The list is filled before selection, so FirstOrDefault picks the first link file. On
            // an empty list the selection stays null, the path is empty and every availability
            // flag is false.
            CollectListBoxItems();

            SelectedListBoxItem = ListBoxItems.FirstOrDefault();

            DisplayStyleItems = CollectDisplayStyleItems();
            // Picks the style stored in the document's initial settings and falls back to the
            // first valid style when none matches. The property setter also pushes the chosen
            // style to the preview creator.
            SelectedDisplayStyleItem = SetSelectedDisplayStyle();
            _isVersionHigher2023 = IsVersionHigher2023();
        }

        /// <summary>
        /// Wraps the localized "does not exist" text in the bracket constants. The FilePath setter
        /// puts a space before it.
        /// </summary>
        private string? GetFileNotExistPostFix()
        {
            return LangConstants.OPEN_BRACKET + _multiLangManager!.GetValue(MultiLangKey.MsgDoesntExist) + LangConstants.CLOSE_BRACKET;
        }

        /// <inheritdoc />
        public double Top { get; set; }

        /// <inheritdoc />
        public double Left { get; set; }

        /// <inheritdoc />
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <inheritdoc />
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// A missing version returns false, so an unknown version is treated like 2023 or lower.
        /// For example, 2024 gives true and 2023 gives false.
        /// </summary>
        private bool IsVersionHigher2023()
        {
            var version = IoC.IoCContainer.ResolveMain<IVersionChecker>().GetVersion();
            if (!version.HasValue)
                return false;
            return version.Value > 2023;
        }

        private DisplayStyleItem SetSelectedDisplayStyle()
        {
            var settings = IoC.IoCContainer.ResolveMain<IInitialSettingsStorage>().Get(_doc!);
            var selected = DisplayStyleItems.FirstOrDefault(x => x.DisplayStyle.Equals(settings.DisplayStyle));
            return selected ?? DisplayStyleItems.FirstOrDefault()!;
        }

        /// <summary>
        /// Creates one item per DisplayStyle value returned by Enum.GetValues and keeps only those
        /// whose IsValid is true.
        /// </summary>
        private IList<DisplayStyleItem> CollectDisplayStyleItems()
        {
            return Enum.GetValues(typeof(DisplayStyle)).Cast<DisplayStyle>()
                .Select(s => new DisplayStyleItem(s)).Where(x => x.IsValid).ToList();
        }

        private void CollectListBoxItems()
        {
            // Link files with status Deleted are skipped. ToList materializes the query before the
            // loop starts adding to ListBoxItems.
            foreach (var civilDataFile in IoC.IoCContainer.ResolveMain<ILinkFileManager>().GetAllLinkFiles(_doc!).Where(x => !x.Status.Equals(Status.Deleted)).ToList())
            {
                AddItemsFromLinkFile(civilDataFile);
            }
        }

        /// <inheritdoc />
        public void AddItemsFromLinkFile(LinkFile? linkFile)
        {
            // A null file, such as an add-dialog result that is not a LinkFile, adds nothing.
            if (linkFile == null)
                return;

            // The file is added first and then its elements, so the elements appear below their
            // file. Nothing here checks for duplicates.
            ListBoxItems.Add(linkFile);

            var linkElements = linkFile.LinkElements.ToList();
            foreach (var linkElement in linkElements)
            {
                ListBoxItems.Add(linkElement);
            }

        }

        /// <summary>
        /// Opens a new group only when no live one exists, so a second StartAction without a
        /// StopAction keeps the current group.
        /// </summary>
        private void StartTransactionGroup()
        {
            if (!IsTransactionValidToStart())
                return;

            _transactionGroup = new TransactionGroup(_doc!);
            _transactionGroup.Start(LangConstants.TRANSACTION_GROUP_NAME);
        }

        /// <summary>
        /// True when there is no group, when it is no longer a valid API object, or when it was
        /// never started. Only a valid, started group prevents a new one.
        /// </summary>
        private bool IsTransactionValidToStart()
        {
            if (_transactionGroup is null)
                return true;

            if (!_transactionGroup.IsValidObject)
                return true;

            if (!_transactionGroup.HasStarted())
                return true;

            return false;
        }

        /// <summary>
        /// Acts only on a valid, started group. RollBack undoes the transactions committed inside
        /// the group, then the group is disposed while the field keeps the object.
        /// </summary>
        private void StopTransactionGroup()
        {
            if (!IsTransactionGroupValidToFinish())
                return;

            _transactionGroup!.RollBack();
            _transactionGroup.Dispose();
        }

        private bool IsTransactionGroupValidToFinish()
        {
            if (_transactionGroup is null)
                return false;

            if (!_transactionGroup.IsValidObject)
                return false;

            if (!_transactionGroup.HasStarted())
                return false;
            return true;
        }

        /// <summary>
        /// The document is read from the active UI document once. All later document calls use this
        /// _doc, so the view model stays tied to the document that was active when it was built.
        /// </summary>
        private void InitVariables(UIApplication uiApplication)
        {
            _multiLangManager = IoC.IoCContainer.ResolveMain<IMultiLangManager>();
            _uiApp = uiApplication;
            _addNewCivilDataView = IoC.IoCContainer.ResolveMain<IAddNewLinkFileView>();
            _previewCreator = IoC.IoCContainer.ResolveMain<IPreviewCreator>();
            _doc = uiApplication.ActiveUIDocument.Document;

            _linkFileWillBeDeletedMessage = IoC.IoCContainer.ResolveMain<ILinkFileWillBeDeletedMessage>();

        }

        /// <summary>
        /// Each getter builds a new RelayCommand on every read. For the Window-typed commands, the
        /// parameter is the window whose native handle is passed to child dialogs.
        /// </summary>
        public RelayCommand<Window> ShowAddCivilDataWindowCommand => new RelayCommand<Window>(ShowAddCivilDataWindow);

        public RelayCommand<Window> RenameCommand => new RelayCommand<Window>(Rename);

        public RelayCommand<Window> ResetMaterialsCommand => new RelayCommand<Window>(ResetMaterials);

        public RelayCommand<Window> ExplodeCommand => new RelayCommand<Window>(Explode);

        public RelayCommand DeleteCommand => new RelayCommand(Delete);

        public RelayCommand RebuildCommand => new RelayCommand(Rebuild);

        public RelayCommand ShowReassignVisibilityWindowCommand => new RelayCommand(ShowReassignVisibilityWindow);

        public RelayCommand<Window> RestartCommand => new RelayCommand<Window>(Restart);

        /// <summary>
        /// Chooses the re-entry path from the shared start mode. A plain start only rebuilds the
        /// group and preview, while the restart modes reopen the material dialog or the add-new
        /// dialog with this window as owner. Any other mode does nothing.
        /// </summary>
        private void Restart(object? obj)
        {
            var currentState = IoC.IoCContainer.ResolveMain<ICurrentState>();
            switch (currentState.StartMode)
            {
                case StartMode.Start:
                    StartAction();
                    break;
                case StartMode.RestartMaterials:
                    RestartMaterialsWindow(obj as Window);
                    break;
                case StartMode.RestartAddNew:
                    RestartAddNewWindow(obj as Window);
                    break;
            }
        }

        /// <summary>
        /// Resumes the add-new dialog and handles its result exactly as a first showing does, so it
        /// can restart to the material browser again.
        /// </summary>
        private void RestartAddNewWindow(Window? window)
        {
            var handle = new WindowInteropHelper(window).Handle;
            var (linkFile, viewResult) = _addNewCivilDataView.Restart(handle);
            AddNewLinkFilePostProcessing((linkFile, viewResult));
        }

        /// <summary>
        /// Resumes the material dialog. PostProcessing handles the result, so it may close this
        /// window again or resume the preview.
        /// </summary>
        private void RestartMaterialsWindow(Window? window)
        {
            var handle = new WindowInteropHelper(window).Handle;
            var viewResult = IoC.IoCContainer.ResolveMain<IChangeMaterialView>().Restart(handle);
            PostProcessing(viewResult);
        }


        /// <summary>
        /// Stops first so the reassigner works on the document outside this view model's
        /// transaction group, then restarts the preview to show the result.
        /// </summary>
        private void ShowReassignVisibilityWindow(object? obj)
        {
            if (SelectedListBoxItem == null)
                return;
            StopAction();
            ReassignVisibility();
            StartAction();
        }

        private void ReassignVisibility()
        {
            IoC.IoCContainer.ResolveMain<IVisibleElementsReassigner>().ReassignVisibleElements(_uiApp, SelectedListBoxItem!);
        }

        private void Rebuild(object? obj)
        {
            if (SelectedListBoxItem == null)
                return;
            StopAction();
            RebuildSelectedItem();
            StartAction();
        }

        /// <summary>
        /// The as cast gives null when the selection is not a LinkElement. IsRebuildAvailable is
        /// true only for a non-deleted LinkElement whose file exists.
        /// </summary>
        private void RebuildSelectedItem()
        {
            IoC.IoCContainer.ResolveMain<IReBuilder>()
                .Rebuild(_doc!, SelectedListBoxItem as LinkElement);
        }

        private void Delete(object? obj)
        {
            if (SelectedListBoxItem == null)
                return;
            StopAction();
            DeleteSelectedItem();
            StartAction();
        }

        /// <summary>
        /// After deletion, StartAction reselects the item only if its status is not Deleted, so a
        /// removed item leaves no selection.
        /// </summary>
        private void DeleteSelectedItem()
        {
            IoC.IoCContainer.ResolveMain<IListBoxItemDeleter>().Delete(_doc!, SelectedListBoxItem!);
        }

        private void Explode(object? obj)
        {
            if (SelectedListBoxItem == null)
                return;
            // The choice dialog runs before StopAction, so cancelling leaves the preview and the
            // transaction group untouched.
            var explodeAction = ShowPreliminaryTaskDialog(SelectedListBoxItem);

            if (explodeAction.Equals(ExplodeAction.Cancel))
                return;

            StopAction();
            var viewResult = ExplodeSelectedItem(explodeAction, obj as Window);
            // PostProcessing decides whether the window closes for a restart or the preview
            // resumes.
            PostProcessing(viewResult);
        }

        /// <summary>
        /// Maps command links to actions. Link 1 explodes, link 2 explodes with view and is offered
        /// only when the item has IsCategoryApplicable, and link 3 or closing the dialog in any
        /// other way cancels.
        /// </summary>
        private ExplodeAction ShowPreliminaryTaskDialog(ViewItem listBoxItem)
        {
            var taskDialog = new TaskDialog(LangConstants.EXPLODE_OPERATIONS_TASK_DIALOG)
            {
                MainInstruction = _multiLangManager!.GetValue(MultiLangKey.TskExplodeMainMessage)
            };
            taskDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink1,
                _multiLangManager.GetValue(MultiLangKey.TskExplodeCurCategory));

            if (listBoxItem.IsCategoryApplicable)
            {
                taskDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink2,
                    _multiLangManager.GetValue(MultiLangKey.TskExplodeAssignCategory));
            }

            taskDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink3,
                _multiLangManager.GetValue(MultiLangKey.TskExplodeCancel),
                _multiLangManager.GetValue(MultiLangKey.TskExplodeCancelSupportContent));

            switch (taskDialog.Show())
            {
                case TaskDialogResult.CommandLink1:
                    return ExplodeAction.Explode;
                case TaskDialogResult.CommandLink2:
                    return ExplodeAction.ExplodeWithView;
                case TaskDialogResult.CommandLink3:
                    return ExplodeAction.Cancel;
                default:
                    return ExplodeAction.Cancel;
            }
        }

        private ViewResult ExplodeSelectedItem(ExplodeAction explodeAction, Window? window)
        {
            // Passes the owner window's native handle so the explode view opens in front of this
            // window.
            var handle = new WindowInteropHelper(window).Handle;
            return IoC.IoCContainer.ResolveMain<IExplodeView>()
                .Show(_uiApp, SelectedListBoxItem!, explodeAction, handle);
        }

        private void ResetMaterials(object? obj)
        {
            if (SelectedListBoxItem == null)
                return;
            StopAction();
            var viewResult = ShowChangeMaterialWindow(obj as Window);
            PostProcessing(viewResult);
        }

        /// <summary>
        /// RestartToMaterialBrowser opens the material browser and closes this window, while
        /// CloseAndStartTopoSplitter only closes it. In both cases the group and preview stay
        /// stopped. Any other result restarts them.
        /// </summary>
        private void PostProcessing(ViewResult viewResult)
        {
            switch (viewResult)
            {
                case ViewResult.RestartToMaterialBrowser:
                    PrepareToRestart();
                    break;
                case ViewResult.CloseAndStartTopoSplitter:
                    PrepareToRestartFromExplode();
                    break;
                default:
                    StartAction();
                    break;
            }
        }

        private void PrepareToRestartFromExplode()
        {
            CloseWindowEvent?.Invoke();
        }

        private void StartAction()
        {
            // Order matters here. The group opens before the preview is created, and the display
            // style is applied to the new preview before the view refreshes.
            StartTransactionGroup();

            PreviewControl = _previewCreator.Init(_uiApp);

            _previewCreator.SetCurrentDisplayStyle(SelectedDisplayStyleItem.DisplayStyle);
            _uiApp.ActiveUIDocument.RefreshActiveView();

            // Setting the selection to null and then back reruns the setter, so the preview ids,
            // path text and flags reflect the changed document. For example, after Delete the
            // item's status is Deleted, so the selection stays null and every flag becomes false.
            var lastItem = SelectedListBoxItem;
            SelectedListBoxItem = null;
            if (lastItem is not null)
                if (!lastItem.Status.Equals(Status.Deleted))
                    SelectedListBoxItem = lastItem;
        }

        private void StopAction()
        {
            // The preview is disposed before the rollback, and PreviewControl is cleared so the
            // view drops the disposed control.
            _previewCreator.Dispose();
            PreviewControl = null;
            StopTransactionGroup();
        }

        private ViewResult ShowChangeMaterialWindow(Window? window)
        {
            var handle = new WindowInteropHelper(window).Handle;
            return IoC.IoCContainer.ResolveMain<IChangeMaterialView>()
                .Show(_uiApp, SelectedListBoxItem!, handle);
        }

        private void PrepareToRestart()
        {
            // Passes the external event from IReturnEvent to the material browser, then raises
            // CloseWindowEvent without restarting the preview or group.
            var externalEvent = IoC.IoCContainer.ResolveMain<IReturnEvent>().GetInstance();
            MaterialBrowser.Commands.MaterialBrowserManager.OpenMaterialBrowser(_uiApp, externalEvent);
            CloseWindowEvent?.Invoke();
        }

        private void Rename(object? obj)
        {
            if (SelectedListBoxItem == null)
                return;
            StopAction();
            ShowRenameWindow(obj as Window);
            StartAction();
        }

        private void ShowRenameWindow(Window? window)
        {
            var handle = new WindowInteropHelper(window).Handle;
            IoC.IoCContainer.ResolveMain<IRenameView>()
                .RenameElements(_uiApp, SelectedListBoxItem!, handle);
        }
        
        /// <inheritdoc />
        public RelayCommand<ICloseable?> OkCommand => new RelayCommand<ICloseable?>(Ok);

        /// <inheritdoc />
        public RelayCommand<ICloseable?> CancelCommand => new RelayCommand<ICloseable?>(Cancel);

        /// <inheritdoc />
        public RelayCommand RemoveCommand => new RelayCommand(Delete);

        /// <inheritdoc />
        public RelayCommand UnloadCommand => new RelayCommand(Unload);

        /// <inheritdoc />
        public RelayCommand ReloadCommand => new RelayCommand(Reload);

        /// <inheritdoc />
        public RelayCommand ReloadFromCommand => new RelayCommand(ReloadFrom);

        private void ReloadFrom(object obj)
        {
            // Offers the paths of every listed link file to the path dialog. When the returned
            // path does not exist on disk, including a null or empty result, the method returns
            // before anything is stopped or reloaded.
            var existedPaths = CollectExistedPaths();
            var newPath = IoC.IoCContainer.ResolveMain<IChangePathView>()
             .GetPath(string.Empty, existedPaths);
            if (!File.Exists(newPath))
                return;
            StopAction();
            ReloadSelectedLinkFile(newPath);
            StartAction();
        }

        private void Reload(object obj)
        {
            // Reloads from the selection's own stored path. The Reload button is enabled only when
            // a link-file item is selected.
            StopAction();
            ReloadSelectedLinkFile(SelectedListBoxItem!.FilePath);
            StartAction();
        }

        private void ReloadSelectedLinkFile(string path)
        {
            // Only a LinkFile instance is reloaded. For any other item the reloader is not called,
            // although the caller still stops and restarts the preview.
            if (SelectedListBoxItem is not LinkFile linkFile)
                return;
            IoC.IoCContainer.ResolveMain<ILinkFileReloader>().Reload(_doc!, linkFile, path);
        }


        private void Unload(object obj)
        {
            // Same stop, act, start pattern. Unload is enabled only for a link-file item whose
            // status is valid.
            StopAction();
            UnloadSelectedItem();
            StartAction();
        }
        
        private void UnloadSelectedItem()
        {
            IoC.IoCContainer.ResolveMain<IViewItemUnloader>().Unload(_doc!, SelectedListBoxItem!);
        }


        private void Ok(ICloseable? obj)
        {
            // Only closes the window; neither Ok nor Cancel commits or rolls back anything itself.
            if (obj != null) obj.Close();
        }

        private void Cancel(ICloseable? obj)
        {
            if (obj != null) obj.Close();
        }

        private void ShowAddCivilDataWindow(object? obj)
        {
            // The preview and group are stopped before the add dialog opens. The dialog receives
            // the current list of items.
            StopAction();
            var showResult = ShowWindowAndAddNewLinkFile(obj as Window);
            AddNewLinkFilePostProcessing(showResult);
        }

        private void AddNewLinkFilePostProcessing((ViewItem item, ViewResult viewResult) showResult)
        {
            // A restart request closes the window without adding the returned item to the list.
            if (showResult.viewResult == ViewResult.RestartToMaterialBrowser)
            {
                PrepareToRestart();
                return;
            }

            var civilDataFile = showResult.item as LinkFile;
            // Appends the new file and its elements, then restarts. The new file is selected after
            // StartAction has reselected the previous item, so the new file wins.
            AddItemsFromLinkFile(civilDataFile);
            StartAction();
            if (civilDataFile != null)
                SelectedListBoxItem = civilDataFile;
        }

        private (ViewItem item, ViewResult viewResult) ShowWindowAndAddNewLinkFile(Window? window)
        {
            var handle = new WindowInteropHelper(window).Handle;
            var (linkFile, viewResult) = _addNewCivilDataView.Show(_uiApp, ListBoxItems, handle);
            return (linkFile, viewResult);
        }

        /// <inheritdoc />
        public ObservableCollection<ViewItem> ListBoxItems
        {
            get => _listBoxItems;
            set
            {
                // Replacing the collection raises the change so the list control rebinds to the
                // new instance.
                _listBoxItems = value;
                OnPropertyChanged();
            }
        }

        /// <inheritdoc />
        public ViewItem? SelectedListBoxItem
        {
            get => _selectedListBoxItem;
            set
            {
                // The field is assigned first because every helper below reads
                // SelectedListBoxItem.
                _selectedListBoxItem = value;
                ChangePreview();
                // ChangeFilePath must run before CheckIsRebuildAvailable, which tests FilePath on
                // disk.
                ChangeFilePath();
                IsRenameAvailable = CheckIsRenameAvailable();
                IsChangeMaterialAvailable = CheckIsMaterialChangeAvailable();
                IsExplodeAvailable = CheckIsExplodeAvailable();
                IsDeleteAvailable = CheckIsDeleteAvailable();
                IsRebuildAvailable = CheckIsRebuildAvailable();


                // Must be set before ChangeVisibleElementsText, which reads
                // IsReassignVisibleEnabled.
                IsReassignVisibleEnabled = CheckIsReassignVisibleEnabled();

                IsRemoveAvailable = CheckIsRemoveAvailable();
                IsUnloadAvailable = CheckIsUnloadAvailable();

                VisibleElementsText = ChangeVisibleElementsText();
                IsReloadAvailable = CheckIsReloadAvailable();
                IsReloadFromAvailable = CheckIsReloadFromAvailable();
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Reload From, Reload and Remove accept any link-file item, whatever its status.
        /// </summary>
        private bool CheckIsReloadFromAvailable()
        {
            return IsLinkFile();
        }

        private bool CheckIsReloadAvailable()
        {
            return IsLinkFile();
        }

        private bool CheckIsUnloadAvailable()
        {
            // Unlike Remove and Reload, Unload also requires a valid status.
            return IsLinkFile() && SelectedListBoxItem!.Status.IsValid();
        }

        private bool CheckIsRemoveAvailable()
        {
            return IsLinkFile();
        }

        private bool IsLinkFile()
        {
            // Uses the item's IsLinkFileItem flag rather than a type test, so this can differ from
            // the LinkFile type checks used elsewhere.
            return SelectedListBoxItem != null && SelectedListBoxItem.IsLinkFileItem;
        }

        private string ChangeVisibleElementsText()
        {
            // Returns empty unless reassignment is enabled. A link-file item that is not a
            // LinkFile instance also gives empty.
            if (!IsReassignVisibleEnabled)
                return string.Empty;
            return ((SelectedListBoxItem as LinkFile)?.GetVisibleElementsString()) ?? string.Empty;
        }

        private bool CheckIsReassignVisibleEnabled()
        {
            if (SelectedListBoxItem == null)
                return false;

            // Requires a link-file item with a valid status, the same condition Unload uses.
            return SelectedListBoxItem.IsLinkFileItem && SelectedListBoxItem.Status.IsValid();
        }

        private bool CheckIsRebuildAvailable()
        {
            // Rebuild also requires the file on disk. FilePath gets its suffix only when the path
            // does not exist.
            return IsValidLinkElement() && File.Exists(FilePath);
        }

        private bool CheckIsDeleteAvailable()
        {
            return IsValidLinkElement();
        }

        private bool CheckIsExplodeAvailable()
        {
            // Topography can be exploded only when the version is 2023 or lower or unknown, an
            // alignment with profile never can, and any other valid link element can. For example,
            // a topography element under 2024 gives false.
            if (IsValidLinkElement())
            {
                if (SelectedListBoxItem!.CivilElementType.Equals(CivilElementType.Topography))
                    return !_isVersionHigher2023;
                return !SelectedListBoxItem.CivilElementType.Equals(CivilElementType.AlignmentWithProfile);
            }

            return false;
        }

        private bool CheckIsMaterialChangeAvailable()
        {
            // Every valid link element allows material changes except an alignment with profile.
            if (IsValidLinkElement())
            {
                return !SelectedListBoxItem!.CivilElementType.Equals(CivilElementType.AlignmentWithProfile);
            }

            return false;
        }

        private bool IsValidLinkElement()
        {
            // "Valid" means selected, not Deleted and a LinkElement instance, so link files never
            // qualify.
            if (SelectedListBoxItem == null)
                return false;
            if (SelectedListBoxItem.Status.Equals(Status.Deleted))
                return false;
            return SelectedListBoxItem is LinkElement;
        }


        private bool CheckIsRenameAvailable()
        {
            if (SelectedListBoxItem == null)
                return false;
            // Gives the same result as IsValidLinkElement: a LinkElement whose status is not
            // Deleted.
            if (SelectedListBoxItem is LinkElement)
                return !SelectedListBoxItem.Status.Equals(Status.Deleted);
            return false;
        }

        private void ChangeFilePath()
        {
            // A null selection gives an empty path, which the setter stores with the valid brush.
            FilePath = SelectedListBoxItem == null
                 ? string.Empty
                 : SelectedListBoxItem.FilePath;
        }

        private void ChangePreview()
        {
            // A null selection leaves the preview's previous visible ids in place.
            if (SelectedListBoxItem == null)
                return;

            var ids = SelectedListBoxItem.ElementIds;
            _previewCreator.SetVisibleElementIds(ids);
        }

        /// <inheritdoc />
        public UserControl? PreviewControl
        {
            get => _previewControl;
            set
            {
                _previewControl = value;
                OnPropertyChanged();
            }
        }

        /// <inheritdoc />
        public string FilePath
        {
            get => _filePath;
            set
            {
                // With a selection, a missing file gets a space and the bracketed marker appended
                // and the invalid brush. Without a selection the value is stored unchanged with
                // the valid brush.
                if (SelectedListBoxItem != null)
                {
                    var fileExist = File.Exists(value);
                    var postFix = fileExist
                        ? string.Empty
                        : LangConstants.SPACE_CHARACTER + GetFileNotExistPostFix();

                    _filePath = value + postFix;
                    FilePathBackgroundColor = fileExist ? Data.ValidBrush : Data.InvalidBrush;
                }
                else
                {
                    _filePath = value;
                    FilePathBackgroundColor = Data.ValidBrush;
                }

                OnPropertyChanged();
            }
        }

        /// <inheritdoc />
        public System.Windows.Media.SolidColorBrush FilePathBackgroundColor
        {
            get => _filePathBackgroundColor;
            set
            {
                _filePathBackgroundColor = value;
                OnPropertyChanged();
            }
        }

        /// <inheritdoc />
        public delegate void VoidDelegate();

        /// <inheritdoc />
        public event VoidDelegate? CloseWindowEvent;

        /// <inheritdoc />
        public void OnWindowClose(object? sender, EventArgs e)
        {
            // Disposes the preview and rolls back the group as StopAction does, but leaves
            // PreviewControl as it is.
            _previewCreator?.Dispose();
            StopTransactionGroup();
        }

        /// <inheritdoc />
        public bool IsRenameAvailable
        {
            get => _isRenameAvailable;
            set
            {
                _isRenameAvailable = value;
                OnPropertyChanged();
            }
        }

        /// <inheritdoc />
        public bool IsChangeMaterialAvailable
        {
            get => _isChangeMaterialAvailable;
            set
            {
                _isChangeMaterialAvailable = value;
                OnPropertyChanged();
            }
        }

        /// <inheritdoc />
        public bool IsExplodeAvailable
        {
            get => _isExplodeAvailable;
            set
            {
                _isExplodeAvailable = value;
                OnPropertyChanged();
            }
        }

        /// <inheritdoc />
        public bool IsDeleteAvailable
        {
            get => _isDeleteAvailable;
            set
            {
                _isDeleteAvailable = value;
                OnPropertyChanged();
            }
        }

        /// <inheritdoc />
        public bool IsRebuildAvailable
        {
            get => _isRebuildAvailable;
            set
            {
                _isRebuildAvailable = value;
                OnPropertyChanged();
            }
        }

        /// <inheritdoc />
        public bool IsReassignVisibleEnabled
        {
            get => _isReassignVisibleEnabled;
            set
            {
                _isReassignVisibleEnabled = value;
                OnPropertyChanged();
            }
        }

        /// <inheritdoc />
        public string VisibleElementsText
        {
            get => _visibleElementsText;
            set
            {
                _visibleElementsText = value;
                OnPropertyChanged();
            }
        }

        /// <inheritdoc />
        public IList<DisplayStyleItem> DisplayStyleItems
        {
            get => _displayStyleItems;
            set
            {
                _displayStyleItems = value;
                OnPropertyChanged();
            }
        }

        /// <inheritdoc />
        public DisplayStyleItem SelectedDisplayStyleItem
        {
            get => _selectedDisplayStyleItem;
            set
            {
                _selectedDisplayStyleItem = value;
                // Every assignment pushes the style to the preview creator, so this requires
                // InitVariables to have resolved it first, which the constructor ensures.
                _previewCreator.SetCurrentDisplayStyle(SelectedDisplayStyleItem.DisplayStyle);
                OnPropertyChanged();
            }
        }

        /// <inheritdoc />
        public bool IsRemoveAvailable
        {
            get => _isRemoveAvailable;
            set
            {
                _isRemoveAvailable = value;
                OnPropertyChanged();
            }
        }

        /// <inheritdoc />
        public bool IsUnloadAvailable
        {
            get => _isUnloadAvailable;
            set
            {
                _isUnloadAvailable = value;
                OnPropertyChanged();
            }
        }

        /// <inheritdoc />
        public bool IsReloadAvailable
        {
            get => _isReloadAvailable;
            set
            {
                _isReloadAvailable = value;
                OnPropertyChanged();
            }
        }

        private IList<string> CollectExistedPaths()
        {
            // Returns the paths of all link-file items in the list, including any whose status has
            // become Deleted since loading.
            return ListBoxItems.Where(x => x.IsLinkFileItem).Select(s => s.FilePath).ToList();
        }

        /// <inheritdoc />
        public bool IsReloadFromAvailable
        {
            get => _isReloadFromAvailable;
            set
            {
                _isReloadFromAvailable = value;
                OnPropertyChanged();
            }
        }
    }
}
