/*
 * Drives a WPF window that lists the link files of the active Revit document, each followed by its
 * link elements, and shows a preview of the selected item. Each editing command follows the same
 * pattern. StopAction disposes the preview and rolls back the open TransactionGroup. A service
 * resolved from IoCContainer then does the work. StartAction opens a fresh group, rebuilds the
 * preview and reselects the item. Selecting an item recomputes the file path text and every
 * availability flag the view binds to. Some results close the window instead, through
 * CloseWindowEvent, so that another tool such as the material browser can take over.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using InsertCivilData.Annotations;
using InsertCivilData.Common;
using InsertCivilData.Entities;
using InsertCivilData.Entities.CurrentStateNS;
using InsertCivilData.Entities.InitialSettingsStorageNS;
using InsertCivilData.Entities.LinkFileManagerNS;
using InsertCivilData.Entities.LinkFileReloaderNS;
using InsertCivilData.Entities.ListBoxItemDeleterNS;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.MessagesManagerNS.LinkFileWillBeDeletedMessageNS;
using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.Entities.PreviewCreatorNS;
using InsertCivilData.Entities.ReBuilderNS;
using InsertCivilData.Entities.ReturnEventNS;
using InsertCivilData.Entities.VersionCheckerNS;
using InsertCivilData.Entities.ViewItemsUnloaderNS;
using InsertCivilData.Entities.Views.AddNewLinkFileViewNS;
using InsertCivilData.Entities.Views.ChangeMaterialViewNS;
using InsertCivilData.Entities.Views.ChangePathViewNS;
using InsertCivilData.Entities.Views.ExplodeViewNS;
using InsertCivilData.Entities.Views.Misc;
using InsertCivilData.Entities.Views.Misc.Components;
using InsertCivilData.Entities.Views.Misc.DTO;
using InsertCivilData.Entities.Views.RenameVIewNS;
using InsertCivilData.Entities.VisibleElementsReassignerNS;
using InsertCivilData.IoC;
using MaterialBrowser.Commands;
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
using System.Windows.Media;

namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel
{
    /// <summary>
    /// View model bound to the main window. The preview and transaction group are not created by
    /// the constructor; they first appear when Restart runs in StartMode.Start or after a
    /// post-processing step calls StartAction.
    /// </summary>
    internal class ExternalCivilDataViewModel : INotifyPropertyChanged
    {
        private UIApplication _uiApp;
        private IAddNewLinkFileView _addNewCivilDataView;
        /// <summary>
        /// Group opened by StartAction and rolled back by StopAction or OnWindowClose; null until
        /// the first start.
        /// </summary>
        private TransactionGroup? _transactionGroup;
        private ILinkFileWillBeDeletedMessage _linkFileWillBeDeletedMessage;
        private ObservableCollection<ViewItem> _listBoxItems;
        private ViewItem? _selectedListBoxItem;
        private UserControl _previewControl;
        private IPreviewCreator _previewCreator;
        private string _filePath;
        private Document _doc;
        private SolidColorBrush _filePathBackgroundColor;
        private bool _isRenameAvailable;
        private bool _isChangeMaterialAvailable;
        private bool _isExplodeAvailable;
        private bool _isDeleteAvailable;
        private bool _isRebuildAvailable;
        private bool _isReassignVisibleEnabled;
        private string _visibleElementsText;
        private IList<DisplayStyleItem> _displayStyleItems;
        private DisplayStyleItem? _selectedDisplayStyleItem;
        private bool _isRemoveAvailable;
        private bool _isUnloadAvailable;
        private bool _isReloadAvailable;
        private bool _isReloadFromAvailable;
        /// <summary>
        /// True only when the detected host version is above 2023; used to disable Explode for
        /// topography items.
        /// </summary>
        private readonly bool _isVersionHigher2023;
        private IMultiLangManager _multiLangManager;

        /// <summary>
        /// Order matters: InitVariables must run first because later steps read _doc and
        /// _previewCreator. ListBoxItems must exist before it is filled, and DisplayStyleItems must
        /// be filled before SetSelectedDisplayStyle searches it.
        /// </summary>
        public ExternalCivilDataViewModel(UIApplication uiApplication)
        {
            InitVariables(uiApplication);
            ListBoxItems = new ObservableCollection<ViewItem>();
            CollectListBoxItems();
            SelectedListBoxItem = ListBoxItems.FirstOrDefault();
            DisplayStyleItems = CollectDisplayStyleItems();
            SelectedDisplayStyleItem = SetSelectedDisplayStyle();
            _isVersionHigher2023 = IsVersionHigher2023();
        }

        /// <summary>
        /// Returns a space, the localized "doesn't exist" text and an exclamation mark; the
        /// FilePath setter appends it to missing paths.
        /// </summary>
        private string GetFileNotExistPostFix()
        {
            return " " + _multiLangManager.GetValue(MultiLangKey.MsgDoesntExist) + "!";
        }

        public delegate void VoidDelegate();

        /// <summary>
        /// Raised by PrepareToRestart and PrepareToRestartFromExplode so the hosting window can
        /// close itself.
        /// </summary>
        public event VoidDelegate? CloseWindowEvent;

        public double Top { get; set; }

        public double Left { get; set; }

        public event PropertyChangedEventHandler? PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// A null version counts as not higher; for example 2024 gives true, while 2023 and null
        /// give false.
        /// </summary>
        private bool IsVersionHigher2023()
        {
            int? version = IoCContainer.ResolveMain<IVersionChecker>().GetVersion();
            if (version is null)
                return false;
            return version.Value > 2023;
        }

        /// <summary>
        /// Picks the display style stored in the document's initial settings, or the first valid
        /// style if none matches. It returns null only when DisplayStyleItems is empty.
        /// </summary>
        private DisplayStyleItem? SetSelectedDisplayStyle()
        {
            InitialSettings initialSettings = IoCContainer.ResolveMain<IInitialSettingsStorage>().Get(_doc);
            return DisplayStyleItems.FirstOrDefault(x => x.DisplayStyle.Equals(initialSettings.DisplayStyle)) ?? DisplayStyleItems.FirstOrDefault();
        }

        private IList<DisplayStyleItem> CollectDisplayStyleItems()
        {
            // Enumerates every DisplayStyle enum value and keeps only those whose wrapper reports
            // IsValid.
            return Enum.GetValues(typeof(DisplayStyle)).Cast<DisplayStyle>().Select(s => new DisplayStyleItem(s)).Where(x => x.IsValid).ToList();
        }


        /// <summary>
        /// Link files with Deleted status are skipped, together with all their elements.
        /// </summary>
        private void CollectListBoxItems()
        {
            foreach (LinkFile source in IoCContainer.ResolveMain<ILinkFileManager>().GetAllLinkFiles(_doc).Where(x => !x.Status.Equals(Status.Deleted)).ToList())
            {
                AddItemsFromLinkFile(source);
            }
        }

        /// <summary>
        /// Appends the link file and then each of its elements, so the list stays flat with every
        /// file directly followed by its children. A null argument is ignored, which lets add-new
        /// post-processing pass a failed cast straight through.
        /// </summary>
        public void AddItemsFromLinkFile(LinkFile? linkFile)
        {
            if (linkFile == null)
                return;

            ListBoxItems.Add(linkFile);
            foreach (LinkElement civilElement in linkFile.LinkElements.ToList())
            {
                ListBoxItems.Add(civilElement);
            }
        }
        
        /// <summary>
        /// Skipped while a valid group is already running, so repeated StartAction calls never open
        /// a second group on the document.
        /// </summary>
        private void StartTransactionGroup()
        {
            if (!IsTransactionValidToStart())
            {
                return;
            }

            _transactionGroup = new TransactionGroup(_doc);
            _transactionGroup.Start("Group");
        }

        /// <summary>
        /// A new group may start when there is none, when the old one is no longer a valid Revit
        /// object, or when it never started.
        /// </summary>
        private bool IsTransactionValidToStart()
        {
            if (_transactionGroup == null)
            {
                return true;
            }

            if (!_transactionGroup.IsValidObject)
            {
                return true;
            }

            if (!_transactionGroup.HasStarted())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Rolls back rather than commits, so every change made inside the group is discarded. It
        /// does nothing unless a valid, started group exists.
        /// </summary>
        private void StopTransactionGroup()
        {
            if (!IsTransactionGroupValidToFinish())
            {
                return;
            }

            _transactionGroup!.RollBack();
            _transactionGroup.Dispose();
        }

        private bool IsTransactionGroupValidToFinish()
        {
            if (_transactionGroup == null)
            {
                return false;
            }

            if (!_transactionGroup.IsValidObject)
            {
                return false;
            }

            if (!_transactionGroup.HasStarted())
            {
                return false;
            }

            return true;
        }

        private void InitVariables(UIApplication uiApplication)
        {
            _multiLangManager = IoCContainer.ResolveMain<IMultiLangManager>();
            _uiApp = uiApplication;
            _addNewCivilDataView = IoCContainer.ResolveMain<IAddNewLinkFileView>();
            _previewCreator = IoCContainer.ResolveMain<IPreviewCreator>();
            _doc = uiApplication.ActiveUIDocument.Document;
            _linkFileWillBeDeletedMessage = IoCContainer.ResolveMain<ILinkFileWillBeDeletedMessage>();
        }


        /// <summary>
        /// Each command getter builds a new RelayCommand on every read; the commands hold no state
        /// of their own.
        /// </summary>
        public RelayCommand<Window> ShowAddCivilDataWindowCommand
        {
            get { return new RelayCommand<Window>(ShowAddCivilDataWindow); }
        }


        public RelayCommand<Window> RenameCommand
        {
            get
            {
                return new RelayCommand<Window>(Rename);
            }
        }

        public RelayCommand<Window> ResetMaterialsCommand
        {
            get { return new RelayCommand<Window>(ResetMaterials); }
        }

        public RelayCommand<Window> ExplodeCommand
        {
            get { return new RelayCommand<Window>(Explode); }
        }


        public RelayCommand DeleteCommand
        {
            get { return new RelayCommand(Delete); }
        }

        public RelayCommand RebuildCommand
        {
            get { return new RelayCommand(Rebuild); }
        }

        public RelayCommand ShowReassignVisibilityWindowCommand
        {
            get { return new RelayCommand(ShowReassignVisibilityWindow); }
        }

        public RelayCommand<Window> RestartCommand
        {
            get { return new RelayCommand<Window>(Restart); }
        }

        /// <summary>
        /// Dispatches on the start mode kept in ICurrentState. A plain start only opens the preview
        /// and group, while the two restart modes reopen the material or add-new window owned by
        /// the given window.
        /// </summary>
        private void Restart(object? obj)
        {
            var startMode = IoCContainer.ResolveMain<ICurrentState>().StartMode;
            switch (startMode)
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
            };
        }

        /// <summary>
        /// Reopens the add-new window owned by this window's handle and handles its result exactly
        /// like a first-time add.
        /// </summary>
        private void RestartAddNewWindow(Window? window)
        {
            var windowHandle = new WindowInteropHelper(window).Handle;
            var result = _addNewCivilDataView.Restart(windowHandle);
            AddNewLinkFilePostProcessing(result);
        }

        private void RestartMaterialsWindow(Window? window)
        {
            var windowHandle = new WindowInteropHelper(window).Handle;
            var viewResult = IoCContainer.ResolveMain<IChangeMaterialView>().Restart(windowHandle);
            PostProcessing(viewResult);
        }

        /// <summary>
        /// Each edit command here follows the same sandwich: stop the preview and roll back the
        /// group, run the service on the selected item, then restart preview and group.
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
            IoCContainer.ResolveMain<IVisibleElementsReassigner>().ReassignVisibleElements(_uiApp, SelectedListBoxItem!);
        }

        private void Rebuild(object? obj)
        {
            if (SelectedListBoxItem is null)
                return;
            StopAction();
            RebuildSelectedItem();
            StartAction();
        }

        private void RebuildSelectedItem()
        {
            // The cast yields null when the selection is a link file rather than a LinkElement;
            // the rebuilder receives that null as is.
            IoCContainer.ResolveMain<IReBuilder>().Rebuild(_doc, SelectedListBoxItem as LinkElement);
        }

        private void Delete(object obj)
        {
            if (SelectedListBoxItem is null)
                return;

            StopAction();
            DeleteSelectedItem();
            StartAction();
        }

        private void DeleteSelectedItem()
        {
            IoCContainer.ResolveMain<IListBoxItemDeleter>().Delete(_doc, SelectedListBoxItem!);
        }

        /// <summary>
        /// The dialog runs before StopAction, so cancelling leaves the preview and transaction
        /// group untouched. Only a chosen explode action stops them, and PostProcessing decides
        /// whether they restart or the window closes.
        /// </summary>
        private void Explode(object? obj)
        {
            if (SelectedListBoxItem == null)
                return;

            ExplodeAction explodeAction = ShowPreliminaryTaskDialog(SelectedListBoxItem);
            if (explodeAction.Equals(ExplodeAction.Cancel))
                return;

            StopAction();
            var viewResult = ExplodeSelectedItem(explodeAction, obj as Window);
            PostProcessing(viewResult);
        }

        /// <summary>
        /// Returns Explode for the first link and ExplodeWithView for the second, which is only
        /// offered when the item's category is applicable. The third link and closing the dialog
        /// both give Cancel.
        /// </summary>
        private ExplodeAction ShowPreliminaryTaskDialog(ViewItem listBoxItem)
        {
            TaskDialog dialog = new("ID 13");
            dialog.MainInstruction = _multiLangManager.GetValue(MultiLangKey.TskExplodeMainMessage);
            dialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, _multiLangManager.GetValue(MultiLangKey.TskExplodeCurCategory));
            if (listBoxItem.IsCategoryApplicable)
            {
                dialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink2, _multiLangManager.GetValue(MultiLangKey.TskExplodeAssignCategory));
            }

            dialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink3, _multiLangManager.GetValue(MultiLangKey.TskExplodeCancel), _multiLangManager.GetValue(MultiLangKey.TskExplodeCancelSupportContent));

            TaskDialogResult tResult = dialog.Show();

            switch (tResult)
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
            var windowHandle = new WindowInteropHelper(window).Handle;
            return IoCContainer.ResolveMain<IExplodeView>().Show(_uiApp, SelectedListBoxItem, explodeAction, windowHandle);
        }


        private void ResetMaterials(object? obj)
        {
            if (SelectedListBoxItem is null)
                return;
            StopAction();
            var viewResult = ShowChangeMaterialWindow(obj as Window);
            PostProcessing(viewResult);
        }

        /// <summary>
        /// RestartToMaterialBrowser opens the material browser and closes the window.
        /// CloseAndStartTopoSplitter only closes it. In both cases the preview and group stay
        /// stopped. Any other result resumes normal work through StartAction.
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

        /// <summary>
        /// Reselection is done by clearing and then restoring SelectedListBoxItem. This forces the
        /// setter to rerun against the newly created preview, pushing the item's element ids into
        /// it and recomputing every flag. An item whose status became Deleted during the action
        /// stays unselected, so selection becomes null.
        /// </summary>
        private void StartAction()
        {
            StartTransactionGroup();
            PreviewControl = _previewCreator.Init(_uiApp);
            _previewCreator.SetCurrentDisplayStyle(SelectedDisplayStyleItem.DisplayStyle);
            _uiApp.ActiveUIDocument.RefreshActiveView();
            ViewItem? vi = SelectedListBoxItem;
            SelectedListBoxItem = null;
            if (vi is not null && !vi.Status.Equals(Status.Deleted))
                SelectedListBoxItem = vi;
        }

        /// <summary>
        /// Must run before any service changes the document, because it rolls back the preview
        /// group first.
        /// </summary>
        private void StopAction()
        {
            _previewCreator.Dispose();
            PreviewControl = null;
            StopTransactionGroup();
        }

        private ViewResult ShowChangeMaterialWindow(Window? window)
        {
            var windowHandle = new WindowInteropHelper(window).Handle;
            return IoCContainer.ResolveMain<IChangeMaterialView>().Show(_uiApp, SelectedListBoxItem!, windowHandle);
        }

        /// <summary>
        /// Passes the return event to the material browser so control can come back later, then
        /// closes this window. StartAction is not called here.
        /// </summary>
        private void PrepareToRestart()
        {
            var eve = IoCContainer.ResolveMain<IReturnEvent>().GetInstance();
            MaterialBrowserManager.OpenMaterialBrowser(_uiApp, eve);
            CloseWindowEvent?.Invoke();
        }


        private void Rename(object? obj)
        {
            if (SelectedListBoxItem is null)
                return;
            StopAction();
            ShowRenameWindow(obj as Window);
            StartAction();
        }

        private void ShowRenameWindow(Window? window)
        {
            var windowHandle = new WindowInteropHelper(window).Handle;
            IoCContainer.ResolveMain<IRenameView>().RenameElements(_uiApp, SelectedListBoxItem!, windowHandle);
        }


        public RelayCommand<ICloseable> OkCommand
        {
            get { return new RelayCommand<ICloseable>(Ok); }
        }

        public RelayCommand<ICloseable?> CancelCommand
        {
            get { return new RelayCommand<ICloseable?>(Cancel); }
        }


        /// <summary>
        /// Remove shares the Delete handler and its null check; only the enabling flag,
        /// IsRemoveAvailable rather than IsDeleteAvailable, differs.
        /// </summary>
        public RelayCommand RemoveCommand
        {
            get { return new RelayCommand(Delete); }
        }

        public RelayCommand UnloadCommand
        {
            get { return new RelayCommand(Unload); }
        }

        public RelayCommand ReloadCommand
        {
            get { return new RelayCommand(Reload); }
        }

        public RelayCommand ReloadFromCommand
        {
            get { return new RelayCommand(ReloadFrom); }
        }

        /// <summary>
        /// Offers the paths of all listed link files to the path picker, starting from an empty
        /// initial path. If the returned path does not exist, including when no path is returned,
        /// it exits before StopAction, leaving the preview running.
        /// </summary>
        private void ReloadFrom(object? obj)
        {
            var existedPaths = CollectExistedPaths();
            var path = IoCContainer.ResolveMain<IChangePathView>().GetPath(string.Empty, existedPaths);
            if (!File.Exists(path))
                return;

            StopAction();
            ReloadSelectedLinkFile(path);
            StartAction();
        }

        /// <summary>
        /// There is no null check here; IsReloadAvailable is only true while a link-file item is
        /// selected. The item's stored path is reused, which may be a file that no longer exists.
        /// </summary>
        private void Reload(object? obj)
        {
            StopAction();
            ReloadSelectedLinkFile(SelectedListBoxItem!.FilePath);
            StartAction();
        }

        /// <summary>
        /// Only link-file selections are reloaded; for a link element this does nothing, though
        /// StopAction and StartAction still run around it.
        /// </summary>
        private void ReloadSelectedLinkFile(string path)
        {
            if (SelectedListBoxItem is not LinkFile linkFile)
                return;
            IoCContainer.ResolveMain<ILinkFileReloader>().Reload(_doc, linkFile, path);
        }

        /// <summary>
        /// Like Reload, this has no null check of its own; IsUnloadAvailable guards it.
        /// </summary>
        private void Unload(object? obj)
        {
            StopAction();
            UnloadSelectedItem();
            StartAction();
        }

        private void UnloadSelectedItem()
        {
            IoCContainer.ResolveMain<IViewItemUnloader>().Unload(_doc, SelectedListBoxItem!);
        }

        private void Ok(ICloseable? obj)
        {
            obj?.Close();
        }

        private void Cancel(ICloseable? obj)
        {
            obj?.Close();
        }

        /// <summary>
        /// The current ListBoxItems are handed to the add-new window, which can read the already
        /// listed files.
        /// </summary>
        private void ShowAddCivilDataWindow(object? obj)
        {
            StopAction();
            var showResult = ShowWindowAndAddNewLinkFile(obj as Window);
            AddNewLinkFilePostProcessing(showResult);
        }

        /// <summary>
        /// On a normal result the new file's items are appended, then StartAction runs. The new
        /// link file is selected only after StartAction, because StartAction restores the previous
        /// selection and would otherwise override it. A null result still restarts the preview.
        /// </summary>
        private void AddNewLinkFilePostProcessing((ViewItem? patternLinkFile, ViewResult viewResult) showResult)
        {
            if (showResult.viewResult == ViewResult.RestartToMaterialBrowser)
            {
                PrepareToRestart();
            }
            else
            {
                var linkFile = showResult.patternLinkFile as LinkFile;
                AddItemsFromLinkFile(linkFile);
                StartAction();
                if (linkFile is not null)
                    SelectedListBoxItem = linkFile;
            }
        }

        private (ViewItem? linkFile, ViewResult viewResult) ShowWindowAndAddNewLinkFile(Window? window)
        {
            var windowHandle = new WindowInteropHelper(window).Handle;
            var showResult = _addNewCivilDataView.Show(_uiApp, ListBoxItems, windowHandle);
            return (showResult.linkFile, showResult.viewResult);
        }


        public ObservableCollection<ViewItem> ListBoxItems
        {
            get => _listBoxItems;
            set
            {
                _listBoxItems = value;
                OnPropertyChanged("ListBoxItems");
            }
        }

        /// <summary>
        /// Every derived state is recomputed on each set, and the order is significant.
        /// ChangeFilePath runs before CheckIsRebuildAvailable, which tests FilePath.
        /// IsReassignVisibleEnabled is set before ChangeVisibleElementsText, which reads it.
        /// </summary>
        public ViewItem? SelectedListBoxItem
        {
            get => _selectedListBoxItem;
            set
            {
                _selectedListBoxItem = value;
                ChangePreview();
                ChangeFilePath();
                IsRenameAvailable = CheckIsRenameAvailable();
                IsChangeMaterialAvailable = CheckIsMaterialChangeAvailable();
                IsExplodeAvailable = CheckIsExplodeAvailable();
                IsDeleteAvailable = CheckIsDeleteAvailable();
                IsRebuildAvailable = CheckIsRebuildAvailable();
                IsReassignVisibleEnabled = CheckIsReassignVisibleEnabled();
                IsRemoveAvailable = CheckIsRemoveAvailable();
                IsUnloadAvailable = CheckIsUnloadAvailable();
                VisibleElementsText = ChangeVisibleElementsText();
                IsReloadAvailable = CheckIsReloadAvailable();
                IsReloadFromAvailable = CheckIsReloadFromAvailable();

                OnPropertyChanged("SelectedListBoxItem");
            }
        }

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
            // Requires a link-file item whose status passes IsValid, which is the same condition
            // used by CheckIsReassignVisibleEnabled.
            return IsLinkFile() && SelectedListBoxItem!.Status.IsValid();
        }

        private bool CheckIsRemoveAvailable()
        {
            return IsLinkFile();
        }

        private bool IsLinkFile()
        {
            return SelectedListBoxItem is not null && SelectedListBoxItem.IsLinkFileItem;
        }

        /// <summary>
        /// Empty unless reassignment is enabled. Then it shows the visible-elements summary of the
        /// selected link file, or empty when the selection is not a LinkFile.
        /// </summary>
        private string ChangeVisibleElementsText()
        {
            if (!IsReassignVisibleEnabled)
                return String.Empty;
            return ((SelectedListBoxItem as LinkFile)?.GetVisibleElementsString() ?? String.Empty);
        }

        private bool CheckIsReassignVisibleEnabled()
        {
            if (SelectedListBoxItem == null)
                return false;

            return SelectedListBoxItem.IsLinkFileItem && SelectedListBoxItem.Status.IsValid();
        }

        private bool CheckIsRebuildAvailable()
        {
            // Uses the displayed FilePath, which gets a suffix whenever the file is missing. So an
            // existing file passes unchanged, and a missing one still fails the check.
            return IsValidLinkElement() && File.Exists(FilePath);
        }

        private bool CheckIsDeleteAvailable()
        {
            return IsValidLinkElement();
        }

        /// <summary>
        /// Even a valid link element is excluded if it is an alignment with profile, or topography
        /// on host versions above 2023. For example, topography on 2023 stays explodable, but on
        /// 2024 it does not.
        /// </summary>
        private bool CheckIsExplodeAvailable()
        {
            if (IsValidLinkElement())
            {
                if (SelectedListBoxItem!.CivilElementType.Equals(CivilElementType.Topography) && _isVersionHigher2023)
                    return false;
                if (SelectedListBoxItem!.CivilElementType.Equals(CivilElementType.AlignmentWithProfile))
                    return false;
                return true;
            }

            return false;
        }

        private bool CheckIsMaterialChangeAvailable()
        {
            if (IsValidLinkElement())
            {
                if (SelectedListBoxItem!.CivilElementType.Equals(CivilElementType.AlignmentWithProfile))
                    return false;
                return true;
            }

            return false;
        }


        /// <summary>
        /// Shared test for element-only commands: a non-null selection that is a LinkElement and is
        /// not Deleted. Link-file items never pass.
        /// </summary>
        private bool IsValidLinkElement()
        {
            if (SelectedListBoxItem == null)
                return false;

            if (SelectedListBoxItem.Status.Equals(Status.Deleted))
                return false;

            return SelectedListBoxItem is LinkElement;
        }

        /// <summary>
        /// Gives the same result as IsValidLinkElement: only non-deleted link elements can be
        /// renamed.
        /// </summary>
        private bool CheckIsRenameAvailable()
        {
            if (SelectedListBoxItem == null)
                return false;

            if (SelectedListBoxItem is LinkElement)
                return !SelectedListBoxItem.Status.Equals(Status.Deleted);

            return false;
        }

        private void ChangeFilePath()
        {
            FilePath = SelectedListBoxItem?.FilePath ?? String.Empty;
        }

        /// <summary>
        /// With no selection, the preview keeps whatever element ids it showed last.
        /// </summary>
        private void ChangePreview()
        {
            if (SelectedListBoxItem is null)
                return;

            IList<ElementId>? elementIds = SelectedListBoxItem.ElementIds;
            _previewCreator.SetVisibleElementIds(elementIds);
        }


        public UserControl PreviewControl
        {
            get => _previewControl;
            set
            {
                _previewControl = value;
                OnPropertyChanged("PreviewControl");
            }
        }


        /// <summary>
        /// For a selected item with a missing file, the stored text becomes the path plus "  —  "
        /// and the postfix. For example, a missing "a.xml" becomes "a.xml  —   &lt;message&gt;!" on
        /// the invalid brush. An existing file keeps its plain path and the valid brush. With no
        /// selection the empty path is shown on the valid brush.
        /// </summary>
        public string FilePath
        {
            get => _filePath;
            set
            {
                if (SelectedListBoxItem is not null)
                {
                    bool isFileExist = File.Exists(value);
                    string postFix = isFileExist ? string.Empty : "  —  " + GetFileNotExistPostFix();
                    _filePath = value + postFix;
                    FilePathBackgroundColor = isFileExist ? Data.ValidBrush : Data.InvalidBrush;
                }
                else
                {
                    _filePath = value;
                    FilePathBackgroundColor = Data.ValidBrush;
                }
                OnPropertyChanged("FilePath");
            }
        }

        public SolidColorBrush FilePathBackgroundColor
        {
            get => _filePathBackgroundColor;
            set
            {
                _filePathBackgroundColor = value;
                OnPropertyChanged("FilePathBackgroundColor");
            }
        }

        /// <summary>
        /// Cleanup when the window closes: releases the preview and rolls back any still-open
        /// group, discarding its changes.
        /// </summary>
        public void OnWindowClose(object sender, EventArgs e)
        {
            _previewCreator?.Dispose();
            StopTransactionGroup();
        }

        public bool IsRenameAvailable
        {
            get { return _isRenameAvailable; }
            set
            {
                _isRenameAvailable = value;
                OnPropertyChanged("IsRenameAvailable");
            }
        }

        public bool IsChangeMaterialAvailable
        {
            get => _isChangeMaterialAvailable;
            set
            {
                _isChangeMaterialAvailable = value;
                OnPropertyChanged("IsChangeMaterialAvailable");
            }
        }

        public bool IsExplodeAvailable
        {
            get => _isExplodeAvailable;
            set
            {
                _isExplodeAvailable = value;
                OnPropertyChanged("IsExplodeAvailable");
            }
        }

        public bool IsDeleteAvailable
        {
            get => _isDeleteAvailable;
            set
            {
                _isDeleteAvailable = value;
                OnPropertyChanged("IsDeleteAvailable");
            }
        }

        public bool IsRebuildAvailable
        {
            get => _isRebuildAvailable;
            set
            {
                _isRebuildAvailable = value;
                OnPropertyChanged("IsRebuildAvailable");
            }
        }

        public bool IsReassignVisibleEnabled
        {
            get => _isReassignVisibleEnabled;
            set
            {
                _isReassignVisibleEnabled = value;
                OnPropertyChanged("IsReassignVisibleEnabled");
            }
        }

        public string VisibleElementsText
        {
            get => _visibleElementsText;
            set
            {
                _visibleElementsText = value;
                OnPropertyChanged("VisibleElementsText");
            }
        }

        public IList<DisplayStyleItem> DisplayStyleItems
        {
            get => _displayStyleItems;
            set
            {
                _displayStyleItems = value;
                OnPropertyChanged("DisplayStyleItems");
            }
        }

        /// <summary>
        /// Forwards the new style to the preview immediately; the constructor relies on
        /// _previewCreator already being resolved by InitVariables.
        /// </summary>
        public DisplayStyleItem? SelectedDisplayStyleItem
        {
            get => _selectedDisplayStyleItem;
            set
            {
                _selectedDisplayStyleItem = value;
                _previewCreator.SetCurrentDisplayStyle(SelectedDisplayStyleItem.DisplayStyle);
                OnPropertyChanged("SelectedDisplayStyleItem");
            }
        }

        public bool IsRemoveAvailable
        {
            get => _isRemoveAvailable;
            set
            {
                _isRemoveAvailable = value;
                OnPropertyChanged("IsRemoveAvailable");
            }
        }

        public bool IsUnloadAvailable
        {
            get => _isUnloadAvailable;
            set
            {
                _isUnloadAvailable = value;
                OnPropertyChanged("IsUnloadAvailable");
            }
        }

        public bool IsReloadAvailable
        {
            get => _isReloadAvailable;
            set
            {
                _isReloadAvailable = value;
                OnPropertyChanged("IsReloadAvailable");
            }
        }

        /// <summary>
        /// Gathers only link-file paths, which ReloadFrom passes to the path picker.
        /// </summary>
        private IList<string> CollectExistedPaths()
        {
            return ListBoxItems.Where(x => x.IsLinkFileItem).Select(s => s.FilePath).ToList();
        }

        public bool IsReloadFromAvailable
        {
            get => _isReloadFromAvailable;
            set
            {
                _isReloadFromAvailable = value;
                OnPropertyChanged("IsReloadFromAvailable");
            }
        }
    }
}
