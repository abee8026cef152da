/*
 * View model for the add-link-file dialog. Setting Path imports a link file from that path, and
 * setting LinkFile recomputes whether Import and the visibility window are enabled and rebuilds
 * the visible-elements text, so every import refreshes all three. Import records Succeed and
 * closes the window, while Cancel only closes it and leaves the NotSucceed set by the caller. The
 * visibility and restart commands open the change-visibility view; they either take back a new
 * LinkFile or record RestartToMaterialBrowser, set the start mode to RestartAddNew and close
 * through CloseWindowEvent.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using InsertCivilData.Annotations;
using InsertCivilData.Common;
using InsertCivilData.Entities.CurrentStateNS;
using InsertCivilData.Entities.InitialSettingsStorageNS;
using InsertCivilData.Entities.LinkFileImporterNS;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.Views.AddNewLinkFileViewNS.MVVM.View;
using InsertCivilData.Entities.Views.ChangePathViewNS;
using InsertCivilData.Entities.Views.Misc.Components;
using InsertCivilData.Entities.Views.CivilElementViewNS;
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using InsertCivilData.IoC;

namespace InsertCivilData.Entities.Views.AddNewLinkFileViewNS.MVVM.ViewModel
{
    internal class AddNewLinkFileViewModel : INotifyPropertyChanged
    {
        private ILinkFileImporter _linkFileImporter;
        private UIApplication _uiApp;
        private Document _doc;
        private IList<string> _existedPaths;
        private ViewResult _viewResult;

        public AddNewLinkFileViewModel(UIApplication uiApp, 
            InitialSettings initialSettings, 
            ObservableCollection<ViewItem> listBoxItems)
        {
            InitVariables(uiApp, listBoxItems);
            // Assigning Path runs the importer on an empty path and through it sets LinkFile and
            // the dependent flags, so InitVariables must set _linkFileImporter and _doc before
            // this line.
            Path = string.Empty;
            ComboBoxSource = InitComboBoxItems();
            // Preselects the entry that matches the stored coordinate system. If the stored value
            // is not one of the three entries, for example Inversed, nothing is selected.
            SelectedComboBoxItem = ComboBoxSource.FirstOrDefault(x => x.CoordinateSystem.Equals(initialSettings.CoordinateSystem));
            _uiApp = uiApp;
        }

        /// <summary>
        /// The array order is the order of ComboBoxSource.
        /// </summary>
        private IList<ComboBoxCoordinateSystemElement> InitComboBoxItems()
        {
            return new[]
                {
                    CoordinateSystem.CenterToCenter,
                    CoordinateSystem.ProjectInternal,
                    CoordinateSystem.Shared
                }
                .Select(s => new ComboBoxCoordinateSystemElement(s))
                .ToList();
        }
        
        private void InitVariables(UIApplication uiApplication, ObservableCollection<ViewItem> listBoxItems)
        {
            LinkFile = null;
            _linkFileImporter = IoCContainer.ResolveMain<ILinkFileImporter>();
            _uiApp = uiApplication;
            _doc = uiApplication.ActiveUIDocument.Document;
            _existedPaths = CollectExistedPaths(listBoxItems);
        }

        /// <summary>
        /// Paths of link-file items still in the list; they are passed to the path picker with
        /// every request.
        /// </summary>
        private IList<string> CollectExistedPaths(ObservableCollection<ViewItem> listBoxItems)
        {
            return listBoxItems
                .Where(x => x.IsLinkFileItem)
                .Where(x => !x.Status.Equals(Status.Deleted)) // ignore deleted items. user can replace deleted file with existed file
                .Select(s => s.FilePath)
                .ToList();
        }

        /// <summary>
        /// Raised only by the visibility and restart commands when a restart is needed, because
        /// those commands receive a Window rather than an ICloseable.
        /// </summary>
        public event ExternalCivilDataViewNS.MVVM.VIewModel.ExternalCivilDataViewModel.VoidDelegate CloseWindowEvent;
        public event PropertyChangedEventHandler PropertyChanged;
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Every assignment, even of the same value, re-imports the file and so replaces LinkFile
        /// and its dependent flags.
        /// </summary>
        public string Path
        {
            get => _path;
            set
            {
                _path = value;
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
        /// <summary>
        /// Each read builds a new RelayCommand that wraps the same method.
        /// </summary>
        public RelayCommand<ICloseable> CancelCommand => new RelayCommand<ICloseable>(Cancel);

        public RelayCommand<ICloseable> ImportCommand => new RelayCommand<ICloseable>(Import);

        /// <summary>
        /// This is the only place that sets Succeed. A null argument still records Succeed but
        /// leaves the window open.
        /// </summary>
        private void Import(ICloseable obj)
        {
            _viewResult = ViewResult.Succeed;
            obj?.Close();
        }

        /// <summary>
        /// Leaves _viewResult as it is, which is NotSucceed after ResetViewResult.
        /// </summary>
        private void Cancel(ICloseable obj)
        {
            obj?.Close();
        }

        public bool IsImportEnabled
        {
            get => _isImportEnabled;
            set
            {
                _isImportEnabled = value;
                OnPropertyChanged(nameof(IsImportEnabled));
            }
        }

        /// <summary>
        /// The setter refreshes the three dependent properties first, each raising its own
        /// notification, and then notifies LinkFile. A null file disables both buttons and clears
        /// the text.
        /// </summary>
        public LinkFile LinkFile
        {
            get => _linkFile;
            set
            {
                _linkFile = value;
                IsImportEnabled = CheckIsImportEnabled();
                IsChangeVisibilityWindowEnable = CheckIsChangeVisibilityEnabled();
                VisibleElementsString = GetVisibleElementsStringFromLinkFile();
                OnPropertyChanged(nameof(LinkFile));
            }
        }

        private string GetVisibleElementsStringFromLinkFile()
        {
            if (LinkFile == null)
            {
                return string.Empty;
            }
            return LinkFile.GetVisibleElementsString();
        }

        private bool CheckIsChangeVisibilityEnabled()
        {
            return LinkFile != null;
        }

        /// <summary>
        /// Import is enabled only when at least one link element has some part selected; a file
        /// with no link elements gives false.
        /// </summary>
        private bool CheckIsImportEnabled()
        {
            if (LinkFile != null)
            {
                return LinkFile.LinkElements.Any(x => x.IsAnyPartSelected());
            }
            return false;
        }

        /// <summary>
        /// Always opens the path picker with an empty initial path; the path it returns is assigned
        /// to Path and imported.
        /// </summary>
        public RelayCommand ChangePathCommand => new RelayCommand(x => { ChangePath(string.Empty); } );

        private void ChangePath(string iniPath)
        {
            Path = IoCContainer.ResolveMain<IChangePathView>().GetPath(iniPath, _existedPaths);
        }

        public RelayCommand<Window> ChangeLinkElementsVisibilityCommand => new RelayCommand<Window>(ChangeLinkElementsVisibility);

        /// <summary>
        /// The command argument is treated as a Window, and its handle becomes the owner of the
        /// change-visibility dialog.
        /// </summary>
        private void ChangeLinkElementsVisibility(object obj)
        {
            var helper = new System.Windows.Interop.WindowInteropHelper(obj as Window);
            var showResult = IoCContainer.ResolveMain<IChangeVisibilityView>().Show(_uiApp, LinkFile, helper.Handle);
            // A restart request wins over any returned item. The result and start mode are set and
            // the window closes, so the caller sees RestartToMaterialBrowser after ShowDialog
            // returns.
            if (IsRestartNeeded(showResult))
            {
                _viewResult = ViewResult.RestartToMaterialBrowser;
                IoCContainer.ResolveMain<ICurrentState>().StartMode = StartMode.RestartAddNew;
                CloseWindowEvent?.Invoke();
                return;
            }
            // The returned item replaces LinkFile only if it is a LinkFile; otherwise the current
            // file stays.
            if (!(showResult.Item1 is LinkFile linkFile))
            {
                return;
            }
            LinkFile = linkFile;
        }

        private bool IsRestartNeeded((ViewItem, ViewResult) showResult)
        {
            return showResult.Item2.Equals(ViewResult.RestartToMaterialBrowser);
        }

        public bool IsChangeVisibilityWindowEnable
        {
            get => _isChangeVisibilityWindowEnable;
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
        /// No code in this view model sets these. AddNewLinkFileView reads them on restart to place
        /// the new window.
        /// </summary>
        public int Top { get; set; }
        public int Left { get; set; }
        public RelayCommand<Window> RestartCommand => new RelayCommand<Window>(Restart);

        /// <summary>
        /// Does nothing while the start mode is Start. In any other mode it reopens the
        /// change-visibility view through its Restart and handles the result the same way as
        /// ChangeLinkElementsVisibility.
        /// </summary>
        private void Restart(object obj)
        {
            if (IoCContainer.ResolveMain<ICurrentState>().StartMode.Equals(StartMode.Start))
            {
                return;
            }
            var helper = new System.Windows.Interop.WindowInteropHelper(obj as Window);
            var showResult = IoCContainer.ResolveMain<IChangeVisibilityView>().Restart(helper.Handle);
            if (IsRestartNeeded(showResult))
            {
                _viewResult = ViewResult.RestartToMaterialBrowser;
                IoCContainer.ResolveMain<ICurrentState>().StartMode = StartMode.RestartAddNew;
                CloseWindowEvent?.Invoke();
                return;
            }
            if (!(showResult.Item1 is LinkFile linkFile))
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
        private string _path;
        private string _visibleElementsString;
        private bool _isImportEnabled;
        private LinkFile _linkFile;
        private bool _isChangeVisibilityWindowEnable;
        private IList<ComboBoxCoordinateSystemElement> _comboBoxSource;
        private ComboBoxCoordinateSystemElement _selectedComboBoxItem;
    }

    /// <summary>
    /// Pairs a coordinate system with a display label. The labels are literal strings, not taken
    /// from the multi-language manager, and Inversed or any unlisted value gets an empty label.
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
            switch (coordinateSystem)
            {
                case CoordinateSystem.Shared:
                    return "Общие координаты";
                case CoordinateSystem.ProjectInternal:
                    return "Внутренние координаты";
                case CoordinateSystem.Inversed:
                    return string.Empty;
                case CoordinateSystem.CenterToCenter:
                    return "Центр в центр";
                default:
                    return string.Empty;
            }
        }
    }
}
