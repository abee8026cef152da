/*
 * Shows the dialog for adding a link file modally over a given owner window and turns its outcome
 * into a link file plus a result. Show builds a fresh view model from the document's stored
 * initial settings and the current list items. Restart reopens the dialog on the view model kept
 * from the last Show, so Show must have run first. Once the dialog closes, ProcessResult reads the
 * view model's result. On success, PostProcess applies the chosen coordinate system, reloads the
 * file inside a transaction and records the settings and the file in the document's storage.
 */
using Autodesk.Revit.UI;
using InsertCivilData.Common;
using InsertCivilData.Entities.InitialSettingsStorageNS;
using InsertCivilData.Entities.LinkFileManagerNS;
using InsertCivilData.Entities.MainRevitEntitiesNS;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.MessagesManagerNS.FileDoesntContainValidDataNS;
using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.Entities.Views.AddNewLinkFileViewNS.MVVM.View;
using InsertCivilData.Entities.Views.AddNewLinkFileViewNS.MVVM.ViewModel;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Interop;
using static NordeZa.InterfaceTools.WindowTools;
using Autodesk.Revit.DB;
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using InsertCivilData.IoC;
using System;
using Window = System.Windows.Window;

namespace InsertCivilData.Entities.Views.AddNewLinkFileViewNS;

internal class AddNewLinkFileView : IAddNewLinkFileView
{
    /// <summary>
    /// Settings store keyed by document; it is read when the dialog opens and written back after a
    /// successful load.
    /// </summary>
    private readonly IInitialSettingsStorage _initialSettingsStorage;
    private readonly ILinkFileManager _linkFileManager;
    /// <summary>
    /// Set by InitVariables on each Show; PostProcess and the storage helpers use it, so Restart
    /// works on the document from the previous Show.
    /// </summary>
    private Document _doc = null!;
    /// <summary>
    /// Kept between calls so Restart can reopen the dialog with the same path, file, selection and
    /// saved window position.
    /// </summary>
    private AddNewLinkFileViewModel _mainViewModel = null!;

    public AddNewLinkFileView(IInitialSettingsStorage initialSettingsStorage, ILinkFileManager linkFileManager)
    {
        _initialSettingsStorage = initialSettingsStorage;
        _linkFileManager = linkFileManager;
    }

    public (LinkFile? linkFile, ViewResult viewResult) Show(UIApplication uiapp, 
        ObservableCollection<ViewItem> listBoxItems, nint ownerHandler)
    {
        InitVariables(uiapp);
        var initialSettings = _initialSettingsStorage.Get(uiapp.ActiveUIDocument.Document);

        _mainViewModel = new AddNewLinkFileViewModel(uiapp, initialSettings, listBoxItems);
        // Starting from NotSucceed means that closing the window any way other than the import
        // command yields no link file.
        _mainViewModel.ResetViewResult();
        var startView = new AddNewLinkFileWindow
        {
            DataContext = _mainViewModel
        };

        // The view model raises this when a nested dialog asks for a restart, closing the window
        // without a button press.
        _mainViewModel.CloseWindowEvent += () =>
        {
            startView.Close();
        };
        SetAsFather(startView, ownerHandler);
        SetStartupLocation(uiapp, startView);
        startView.ShowDialog();
        // Detached once the modal loop returns; ProcessResult still reads the view model through
        // the field.
        startView.DataContext = null;
        
        return ProcessResult();
    }

    private (LinkFile? LinkFile, ViewResult ViewResult) ProcessResult()
    {
        // Only Succeed can carry a link file; a value other than the three listed is treated as
        // NotSucceed.
        switch (_mainViewModel.GetViewResult())
        {
            case ViewResult.Succeed:
                // PostProcess can still return null, so a Succeed result may arrive with no link
                // file.
                return (PostProcess(_mainViewModel), ViewResult.Succeed);
            case ViewResult.NotSucceed:
                return (null, ViewResult.NotSucceed);
            case ViewResult.RestartToMaterialBrowser:
                return (null, ViewResult.RestartToMaterialBrowser);
            default:
                return (null, ViewResult.NotSucceed);
        }
    }
    private void SetAsFather(Window startView, nint ownerHandler)
    {
        var windowHandle = new WindowInteropHelper(startView);
        windowHandle.Owner = ownerHandler;
    }
    private LinkFile? PostProcess(AddNewLinkFileViewModel viewModel)
    {
        var linkFile = viewModel.LinkFile;
        if (linkFile == null)
        {
            return null;
        }
        // Example: with CenterToCenter chosen, the file stores that system and then computes its
        // insert point against the document; Shared or ProjectInternal skip the calculation.
        var newCoordinateSystem = viewModel.SelectedComboBoxItem.CoordinateSystem;
        linkFile.SetCoordinateSystem(newCoordinateSystem);
        if (newCoordinateSystem.Equals(CoordinateSystem.CenterToCenter))
        {
            linkFile.CalculateInsertPoint(_doc);
        }
        
        // The reload runs inside this transaction; a failed load is rolled back before any storage
        // write, and on success the settings and the file are committed together.
        using var loadLinkFileTransaction = new Transaction(_doc);
        loadLinkFileTransaction.Start(Data.TransactionNamePrefix + 
                                      IoCContainer
                                          .ResolveMain<IMultiLangManager>()
                                          .GetValue(MultiLangKey.TransactionAddNewCivilData));
        var loadSucceed = LoadLinkFile(viewModel.LinkFile!);
        if (!loadSucceed)
        {
            loadLinkFileTransaction.RollBack();
            // The user is told the file holds no valid data, and the caller gets null.
            IoCContainer
                .ResolveMain<IFileDoesntContainValidData>()
                .Post();
            return null;
        }
        SaveSettingsToStorage(viewModel);
        SaveLinkFileToStorage(viewModel.LinkFile!);
        loadLinkFileTransaction.Commit();
        return viewModel.LinkFile;
    }
    private bool LoadLinkFile(LinkFile linkFile)
    {
        linkFile.ReLoad(_doc);
        // Validity is judged only from the status the reload leaves on the file.
        return linkFile.Status.IsValid();
    }
    
    private void InitVariables(UIApplication uiapp)
    {
        _doc = uiapp.ActiveUIDocument.Document;
    }
    private void SetStartupLocation(UIApplication uiapp, Window startView)
    {
        // Manual startup location is needed for the Top and Left values to take effect.
        var point = WindowProvider.GetLocationPoint(uiapp);
        startView.WindowStartupLocation = WindowStartupLocation.Manual;
        startView.Top = point.Y;
        startView.Left = point.X;
    }

    private void SaveLinkFileToStorage(LinkFile linkFile)
    {
        _linkFileManager.Add(_doc, linkFile);
    }

    private void SaveSettingsToStorage(AddNewLinkFileViewModel viewModel)
    {
        var settings = _initialSettingsStorage.Get(_doc);
        // Storing the chosen system here makes the next Show preselect it in the combo box.
        settings.CoordinateSystem = viewModel.SelectedComboBoxItem.CoordinateSystem;
        _initialSettingsStorage.Set(_doc, settings);
        
        ViewModelManager.ResetDisplayStyleInStorage(_doc);
    }

    /// <summary>
    /// Reuses the view model from the last Show without rebuilding it, so it must not be called
    /// before Show.
    /// </summary>
    public (LinkFile? linkFile, ViewResult viewResult) Restart(nint ownerHandler)
    {
        _mainViewModel.ResetViewResult();
        var startView = new AddNewLinkFileWindow
        {
            DataContext = _mainViewModel
        };

        _mainViewModel.CloseWindowEvent += () =>
        {
            startView.Close();
        };
        SetAsFather(startView, ownerHandler);
        SetStartupLocationFromOld(startView);
        startView.ShowDialog();
        return ProcessResult();
    }
    /// <summary>
    /// Uses the Top and Left held by the view model instead of a location computed from the
    /// application.
    /// </summary>
    private void SetStartupLocationFromOld(AddNewLinkFileWindow startView)
    {
        startView.WindowStartupLocation = WindowStartupLocation.Manual;
        startView.Top = _mainViewModel.Top;
        startView.Left = _mainViewModel.Left;
    }
}
