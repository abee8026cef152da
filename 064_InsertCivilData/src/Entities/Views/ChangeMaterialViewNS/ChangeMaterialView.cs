/*
 * Shows the civil-element window in material-reset mode for a link file or a single element. When
 * the dialog ends with a result other than NotSucceed or RestartToMaterialBrowser, it applies the
 * chosen materials to the Revit document. Show builds the view model through the factory and keeps
 * it in _viewModel. Restart reuses that view model in a fresh window and picks up
 * MaterialBrowserManager.Material. Both paths share IsReturn and PostProcess, and PostProcess
 * relies on _doc and _uiApp, which only InitVariables sets, so Show must run before Restart can
 * write anything.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using InsertCivilData.Common;
using InsertCivilData.Entities.CurrentStateNS;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.MaterialChangerNS;
using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.Entities.Views.AddNewLinkFileViewNS.MVVM.ViewModel.Misc;
using InsertCivilData.Entities.Views.CivilElementViewNS;
using InsertCivilData.Entities.Views.CivilElementViewNS.MVVM.VIewModel;
using InsertCivilData.Entities.Views.CivilElementViewNS.ViewModelFactoryNS;
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using InsertCivilData.IoC;
using MaterialBrowser.Commands;

namespace InsertCivilData.Entities.Views.ChangeMaterialViewNS
{
    internal class ChangeMaterialView : IChangeMaterialView
    {
        private readonly IMaterialChanger _materialChanger;
        private readonly IViewModelFactory _viewModelFactory;
        private Document _doc;
        private UIApplication _uiApp;
        /// <summary>
        /// Set by Show and reused by Restart; while it is null, Restart returns NotSucceed without
        /// opening a window.
        /// </summary>
        private CivilElementsViewModel _viewModel;

        public ChangeMaterialView(IMaterialChanger materialChanger, IViewModelFactory viewModelFactory)
        {
            _materialChanger = materialChanger;
            _viewModelFactory = viewModelFactory;
        }

        /// <summary>
        /// The handle read from the new, not yet shown window goes to the view model factory, while
        /// ownerHandler makes the caller's window the owner of the dialog.
        /// </summary>
        public ViewResult Show(UIApplication uiApplication, ViewItem viewItem, nint ownerHandler)
        {
            InitVariables(uiApplication);
            var window = new CivilElementViewNS.MVVM.View.CivilElementView();
            var handler = new WindowInteropHelper(window).Handle;
            _viewModel = _viewModelFactory.GetViewModel(viewItem, WindowMode.ResetMaterials, handler);
            window.DataContext = _viewModel;

            // Starting from NotSucceed means a window closed without Ok leaves a result that makes
            // this method return before any document change.
            _viewModel.ResetViewResult();
            _viewModel.CloseWindowEvent += () => window.Close();
            SetStartUpLocation(window);
            SetAsFather(window, ownerHandler);
            window.ShowDialog();

            // The view model itself stays referenced in _viewModel so a later Restart can bind it
            // to a new window.
            window.DataContext = null;
            var viewResult = _viewModel.GetResult().Item2;
            // RestartToMaterialBrowser returns here as well, so nothing is written now; writing
            // happens only after a later Restart ends with a different result.
            if (IsReturn(viewResult)) return viewResult;

            PostProcess(viewItem);

            return viewResult;
        }

        /// <summary>
        /// True for NotSucceed and RestartToMaterialBrowser; every other result lets the caller go
        /// on to PostProcess.
        /// </summary>
        private bool IsReturn(ViewResult viewResult)
        {
            return viewResult.Equals(ViewResult.NotSucceed) ||
                   viewResult.Equals(ViewResult.RestartToMaterialBrowser);
        }

        private void SetAsFather(Window window, nint ownerHandler)
        {
            var interopHelper = new WindowInteropHelper(window);
            interopHelper.Owner = ownerHandler;
        }

        /// <summary>
        /// Wraps the material changes and the storage save in one TransactionGroup; Assimilate
        /// merges the transactions started inside it into a single undoable entry, named with the
        /// prefix and the localized title.
        /// </summary>
        private void PostProcess(ViewItem viewItem)
        {
            using TransactionGroup transactionGroup = new TransactionGroup(_doc);
            transactionGroup.Start(Data.TransactionNamePrefix +
                                   IoCContainer.ResolveMain<IMultiLangManager>()
                                       .GetValue(MultiLangKey.TransactionChangeMaterials));
            ChangeMaterials(viewItem);
            SaveDataToStorage();
            transactionGroup.Assimilate();
        }

        private void SaveDataToStorage()
        {
            using Transaction t = new Transaction(_doc);
            t.Start(@"Save changes");
            SaveLinkFilesToStorage();
            ViewModelManager.ResetDisplayStyleInStorage(_doc);
            t.Commit();
        }

        private void ChangeMaterials(ViewItem viewItem)
        {
            var linkElements = GetLinkElements(viewItem);
            foreach (var element in linkElements)
            {
                _materialChanger.ChangeMaterials(_uiApp, element);
            }
        }

        /// <summary>
        /// A single element is wrapped in a one-item list; a link file yields its LinkElements, or
        /// an empty list when the cast fails or the list is null, in which case no material is
        /// changed.
        /// </summary>
        private IList<LinkElement> GetLinkElements(ViewItem viewItem)
        {
            if (!viewItem.IsLinkFileItem)
            {
                IList<LinkElement> linkElements = new List<LinkElement> {viewItem as LinkElement};
                return linkElements;
            }

            return (viewItem as LinkFile)?.LinkElements ?? new List<LinkElement>();
        }

        private void InitVariables(UIApplication uiApplication)
        {
            _doc = uiApplication.ActiveUIDocument.Document;
            _uiApp = uiApplication;
        }

        private void SetStartUpLocation(Window window)
        {
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        private void SaveLinkFilesToStorage()
        {
            ViewModelManager.ResetStorageAndItemsInListBox(_doc);
        }

        /// <summary>
        /// Reopens the same view model in a new window at the position stored in its Top and Left.
        /// The material list is rebuilt from the document before the material from
        /// MaterialBrowserManager is applied, so the Id lookup runs over refreshed items. StartMode
        /// goes back to Start before the dialog opens. PostProcess gets the item held by the view
        /// model, which is the one Show received.
        /// </summary>
        public ViewResult Restart(nint intPtr)
        {
            if (_viewModel == null) return ViewResult.NotSucceed;
            ResetMaterialList();
            SetMaterialToSelectedItem();
            _viewModel.ResetViewResult();
            var civilElementView = new CivilElementViewNS.MVVM.View.CivilElementView
            {
                DataContext = _viewModel
            };

            _viewModel.CloseWindowEvent += () => civilElementView.Close();
            SetStartUpLocationFromOld(civilElementView, _viewModel);
            SetAsFather(civilElementView, intPtr);
            IoCContainer.ResolveMain<ICurrentState>().StartMode = StartMode.Start;
            civilElementView.ShowDialog();

            var viewResult = _viewModel.GetResult();
            if (IsReturn(viewResult.Item2)) return viewResult.Item2;
            PostProcess(viewResult.Item1);
            return viewResult.Item2;
        }

        private void ResetMaterialList()
        {
            var materials = CollectCurrentMaterials();
            foreach (var item in _viewModel.Items)
            {
                item.ResetMaterialItems(materials);
            }
        }

        /// <summary>
        /// The collector runs at call time, so materials added to the document since the first Show
        /// are included.
        /// </summary>
        private IList<Element> CollectCurrentMaterials()
        {
            return new FilteredElementCollector(_doc).OfClass(typeof(Material)).ToList();
        }

        private void SetMaterialToSelectedItem()
        {
            // When MaterialBrowserManager.Material is null, no item's material is changed.
            var material = MaterialBrowserManager.Material;
            if (material == null) return;
            _viewModel.SetMaterialToRestartSendedItem(material);
        }

        private void SetStartUpLocationFromOld(Window window, CivilElementsViewModel viewModel)
        {
            window.WindowStartupLocation = WindowStartupLocation.Manual;
            window.Top = viewModel.Top;
            window.Left = viewModel.Left;
        }
    }
}
