/*
 * Runs the modal dialog for adding a civil-data link file to the active Revit document and, when
 * the user confirms, applies the chosen coordinate system and registers the file. Show builds a
 * new view model from the stored initial settings and the current list items, sets the window's
 * owner to a native handle, blocks on ShowDialog, then maps the view model's result through
 * ProcessResult. Restart opens a new window over the view model kept from the last Show, so Show
 * must run first, and places it at the view model's Top and Left. On success PostProcess reloads
 * the file inside one transaction and saves settings and the file only when the reload yields a
 * valid status.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Interop;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using InsertCivilData.Common;
using InsertCivilData.Entities.CurrentStateNS;
using InsertCivilData.Entities.InitialSettingsStorageNS;
using InsertCivilData.Entities.LinkFileImporterNS;
using InsertCivilData.Entities.LinkFileManagerNS;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.MessagesManagerNS.FileDoesntContainValidDataNS;
using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.Entities.Views.AddNewLinkFileViewNS.MVVM.ViewModel;
using InsertCivilData.Entities.Views.AddNewLinkFileViewNS.MVVM.View;
using InsertCivilData.Entities.Views.ChangePathViewNS;
using InsertCivilData.Entities.Views.CivilElementViewNS;
using InsertCivilData.IoC;

namespace InsertCivilData.Entities.Views.AddNewLinkFileViewNS
{
    /// <summary>
    /// One instance keeps the document and view model between Show and Restart, so the state from
    /// Show is still there when Restart runs.
    /// </summary>
    internal class AddNewLinkFileView : IAddNewLinkFileView
    {
        private readonly IInitialSettingsStorage _initialSettingsStorage;
        private readonly ILinkFileManager _linkFileManager;
        /// <summary>
        /// Set by Show from the active document and reused by PostProcess and the storage helpers;
        /// Restart does not refresh it.
        /// </summary>
        private Document _doc;
        /// <summary>
        /// Created by Show and reused by Restart, so Restart depends on Show having run first.
        /// </summary>
        private AddNewLinkFileViewModel _mainViewModel;

        public AddNewLinkFileView(IInitialSettingsStorage initialSettingsStorage, ILinkFileManager linkFileManager)
        {
            _initialSettingsStorage = initialSettingsStorage;
            _linkFileManager = linkFileManager;
        }

        public (LinkFile, ViewResult) Show(UIApplication uiapp, ObservableCollection<ViewItem> listBoxItems, IntPtr ownerHandler)
        {
            InitVariables(uiapp);
            var initialSettings = _initialSettingsStorage.Get(uiapp.ActiveUIDocument.Document);
            _mainViewModel = new AddNewLinkFileViewModel(uiapp, initialSettings, listBoxItems);
            // The result starts at NotSucceed, so any close other than the Import command reports
            // NotSucceed.
            _mainViewModel.ResetViewResult();
            var startView = new AddNewLinkFileWindow
            {
                DataContext = _mainViewModel,
            };
            // The view model raises this event to close the window when no ICloseable is at hand,
            // for example when a restart to the material browser is requested.
            _mainViewModel.CloseWindowEvent += () =>
            {
                startView.Close();
            };
            // Setting the owner through WindowInteropHelper attaches the WPF window to the native
            // Revit window handle, so the dialog stays above that window.
            SetAsFather(startView, ownerHandler);
            SetStartupLocation(uiapp, startView);
            // Blocks until the window closes; the view model's result is read only after that.
            startView.ShowDialog();
            // Detaches the closed window from the view model, which is still held in
            // _mainViewModel for Restart.
            startView.DataContext = null;
            return ProcessResult();
        }

        /// <summary>
        /// Only Succeed can produce a LinkFile, and PostProcess can still return null. Any unlisted
        /// result falls back to NotSucceed.
        /// </summary>
        private (LinkFile, ViewResult) ProcessResult()
        {
            switch (_mainViewModel.GetViewResult())
            {
                case ViewResult.Succeed:
                    return (PostProcess(_mainViewModel), ViewResult.Succeed);
                case ViewResult.NotSucceed:
                    return (null, ViewResult.NotSucceed);
                // Passed through without a file so the caller can tell a restart request from a
                // cancel.
                case ViewResult.RestartToMaterialBrowser:
                    return (null, ViewResult.RestartToMaterialBrowser);
                default:
                    return (null, ViewResult.NotSucceed);
            }
        }

        private void SetAsFather(Window startView, IntPtr ownerHandler)
        {
            var helper = new WindowInteropHelper(startView);
            helper.Owner = ownerHandler;
        }

        private LinkFile PostProcess(AddNewLinkFileViewModel viewModel)
        {
            if (viewModel.LinkFile == null)
            {
                return null;
            }

            // The coordinate system comes from the combo box, which the view model preselected
            // from the stored settings.
            var coordinateSystem = viewModel.SelectedComboBoxItem.CoordinateSystem;
            viewModel.LinkFile.SetCoordinateSystem(coordinateSystem);
            // Only CenterToCenter needs an insert point computed against the document before
            // loading.
            if (coordinateSystem.Equals(CoordinateSystem.CenterToCenter))
            {
                viewModel.LinkFile.CalculateInsertPoint(_doc);  
            }
            // One transaction wraps the reload and both storage writes, so a failed reload rolls
            // back its changes and nothing is saved.
            using var t1 = new Transaction(_doc);
            t1.Start(Data.TransactionNamePrefix + IoCContainer.ResolveMain<IMultiLangManager>().GetValue(
                MultiLangKey.TransactionAddNewCivilData));
            // An invalid status after reload rolls back, posts a message that the file holds no
            // valid data, and returns null even though the dialog result was Succeed.
            if (!LoadLinkFile(viewModel.LinkFile))
            {
                t1.RollBack();
                IoCContainer.ResolveMain<IFileDoesntContainValidData>().Post();
                return null;
            }
            SaveSettingsToStorage(viewModel);
            SaveLinkFileToStorage(viewModel.LinkFile);
            t1.Commit();
            return viewModel.LinkFile;
        }

        /// <summary>
        /// Success is judged from the link file's Status after ReLoad, not from a return value.
        /// </summary>
        private bool LoadLinkFile(LinkFile linkFile)
        {
            linkFile.ReLoad(_doc);
            return linkFile.Status.IsValid();
        }

        private void InitVariables(UIApplication uiapp)
        {
            _doc = uiapp.ActiveUIDocument.Document;
        }

        private void SetStartupLocation(UIApplication uiapp, Window startView)
        {
            // Puts the window at a point that the shared window tools compute for this Revit
            // application.
            var point = NordeZa.InterfaceTools.WindowTools.WindowProvider.GetLocationPoint(uiapp);
            startView.WindowStartupLocation = WindowStartupLocation.Manual;
            startView.Top = point.Y;
            startView.Left = point.X;
        }

        private void SaveLinkFileToStorage(LinkFile linkFile)
        {
            _linkFileManager.Add(_doc, linkFile);
        }


        /// <summary>
        /// Stores the chosen coordinate system as the next default and resets the stored display
        /// style for the same document.
        /// </summary>
        private void SaveSettingsToStorage(AddNewLinkFileViewModel viewModel)
        {
            var settings = _initialSettingsStorage.Get(_doc);
            settings.CoordinateSystem = viewModel.SelectedComboBoxItem.CoordinateSystem;
            _initialSettingsStorage.Set(_doc, settings);
            ExternalCivilDataViewNS.MVVM.VIewModel.ViewModelManager.ResetDisplayStyleInStorage(_doc);
        }

        /// <summary>
        /// Reuses the view model from Show, keeping its path, link file and selection. The result
        /// is reset to NotSucceed first, and the document from Show is reused.
        /// </summary>
        public (LinkFile, ViewResult) Restart(IntPtr ownerHandler)
        {
            _mainViewModel.ResetViewResult();
            var startView = new AddNewLinkFileWindow
            {
                DataContext = _mainViewModel,
            };
            _mainViewModel.CloseWindowEvent += () =>
            {
                startView.Close();
            };
            SetAsFather(startView, ownerHandler);
            // Restores the position from the view model's Top and Left instead of computing a new
            // one.
            SetStartupLocationFromOld(startView);
            startView.ShowDialog();
            return ProcessResult();
        }

        private void SetStartupLocationFromOld(AddNewLinkFileWindow startView)
        {
            startView.WindowStartupLocation = WindowStartupLocation.Manual;
            startView.Top = _mainViewModel.Top;
            startView.Left = _mainViewModel.Left;
        }
    }
}
