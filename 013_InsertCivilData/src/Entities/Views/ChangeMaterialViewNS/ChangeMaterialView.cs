/*
 * Shows the civil element window in material reset mode for a single link element or a whole link
 * file, and after a confirmed close applies material changes to the Revit document. Show builds
 * the view model and window. Restart reopens the same view model after a visit to the material
 * browser, refreshing material lists and applying the browser's pick. In both, a cancel or a
 * restart request returns at once, while any other result runs PostProcess, which puts the
 * material changes and storage updates under one transaction group. Show must run first, since it
 * stores the document, application and view model that later calls use.
 */
using System;
using System.Linq;
using System.Windows.Interop;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using InsertCivilData.Common;
using InsertCivilData.Entities.CurrentStateNS;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.MaterialChangerNS;
using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.Entities.Views.CivilElementViewNS;
using InsertCivilData.Entities.Views.CivilElementViewNS.MVVM.View;
using InsertCivilData.Entities.Views.CivilElementViewNS.MVVM.VIewModel;
using InsertCivilData.Entities.Views.CivilElementViewNS.ViewModelFactoryNS;
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using InsertCivilData.IoC;

namespace InsertCivilData.Entities.Views.ChangeMaterialViewNS
{
    class ChangeMaterialView : IChangeMaterialView
    {
        private readonly IMaterialChanger _materialChanger;
        private readonly IViewModelFactory _viewModelFactory;
        /// <summary>
        /// Kept from Show so Restart can reopen the same state; it is null until Show has run,
        /// which Restart checks.
        /// </summary>
        private CivilElementsViewModel _viewModel;
        private Document _doc;
        private UIApplication _uiApp;

        public ChangeMaterialView(IMaterialChanger materialChanger, IViewModelFactory viewModelFactory)
        {
            _materialChanger = materialChanger;
            _viewModelFactory = viewModelFactory;
        }

        public ViewResult Show(UIApplication uiApplication,
            ViewItem viewItem,
            IntPtr ownerHandler)
        {
            InitVariables(uiApplication);

            var civilElementsView = new CivilElementView();

            var handleSource = new WindowInteropHelper(civilElementsView);
            var ownerPtr = handleSource.Handle;

            // WindowMode.ResetMaterials selects the material reset variant from the factory; the
            // window handle goes to the view model, which passes it on as owner when it opens the
            // station interval view.
            _viewModel = _viewModelFactory.GetViewModel(viewItem, WindowMode.ResetMaterials, ownerPtr);
            civilElementsView.DataContext = _viewModel;
            // Sets the result to NotSucceed, so closing the window without OK or a restart request
            // reports failure.
            _viewModel.ResetViewResult();

            // The view model closes the window through this event when the user asks for a
            // restart.
            _viewModel.CloseWindowEvent += () => civilElementsView.Close();

            SetStartUpLocation(civilElementsView);
            SetAsFather(civilElementsView, ownerHandler);

            civilElementsView.ShowDialog();

            // Detaching after the modal dialog returns stops the closed window's bindings from
            // reacting to later changes in the view model, which Restart reuses.
            civilElementsView.DataContext = null;

            var (_, viewResult) = _viewModel.GetResult();

            // NotSucceed means cancel or a plain close, and RestartToMaterialBrowser means the
            // user asked for the material browser; neither touches the document.
            if (IsReturn(viewResult)) return viewResult;

            PostProcess(viewItem);
            return viewResult;
        }

        private bool IsReturn(ViewResult viewResult)
        {
            return viewResult.Equals(ViewResult.NotSucceed) || viewResult.Equals(ViewResult.RestartToMaterialBrowser);
        }

        private void SetAsFather(System.Windows.Window window, IntPtr ownerHandler)
        {
            var wih = new WindowInteropHelper(window);
            wih.Owner = ownerHandler;
        }

        private void PostProcess(ViewItem viewItem)
        {
            // Assimilate merges the transactions made inside into one undo entry, named with the
            // common prefix plus the localized change-materials title.
            using (var transactionGroup = new TransactionGroup(_doc))
            {
                transactionGroup.Start(Data.TransactionNamePrefix +
                                       IoCContainer
                                           .ResolveMain<IMultiLangManager>().GetValue(MultiLangKey
                                               .TransactionChangeMaterials));

                ChangeMaterials(viewItem);
                SaveDataToStorage();

                transactionGroup.Assimilate();
            }
        }

        private void SaveDataToStorage()
        {
            using (var transaction = new Transaction(_doc))
            {
                // Resets the stored link file list and the stored display style inside one
                // transaction, since Revit accepts document changes only within a transaction.
                transaction.Start(
                    "Save the fact that the user used Extension to Surface Entities Technology to their Document.");

                SaveLinkFilesToStorage();

                ViewModelManager.ResetDisplayStyleInStorage(_doc);

                transaction.Commit();
            }
        }

        private void ChangeMaterials(ViewItem viewItem)
        {
            foreach (var linkElement in GetLinkElements(viewItem)) _materialChanger.ChangeMaterials(_uiApp, linkElement);
        }


        private System.Collections.Generic.IList<LinkElement> GetLinkElements(ViewItem viewItem)
        {
            // A single element is wrapped in a one-item list; a link file yields its link
            // elements, or an empty list when the cast fails or the list is null, in which case no
            // materials change.
            return !viewItem.IsLinkFileItem
                ? new System.Collections.Generic.List<LinkElement> {viewItem as LinkElement}
                : (viewItem as LinkFile)?.LinkElements ?? new System.Collections.Generic.List<LinkElement>();
        }

        private void InitVariables(UIApplication uiApplication)
        {
            _doc = uiApplication.ActiveUIDocument.Document;
            _uiApp = uiApplication;
        }

        private void SetStartUpLocation(System.Windows.Window window)
        {
            window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
        }


        private void SaveLinkFilesToStorage()
        {
            ViewModelManager.ResetStorageAndItemsInListBox(_doc);
        }

        public ViewResult Restart(IntPtr intPtr)
        {
            // Restart depends on the view model stored by Show; without it there is nothing to
            // reopen.
            if (_viewModel == null) return ViewResult.NotSucceed;

            // Materials are read fresh from the document and given to every item before the
            // browser's pick is applied, because that pick is matched by element Id against an
            // item's material list.
            ResetMaterialList();
            SetMaterialToSelectedItem();
            _viewModel.ResetViewResult();
            var civilElementsView = new CivilElementView {DataContext = _viewModel};
            _viewModel.CloseWindowEvent += () => civilElementsView.Close();
            SetStartUpLocationFromOld(civilElementsView, _viewModel);
            SetAsFather(civilElementsView, intPtr);
            // PrepareToRestart set the global start mode to RestartMaterials; it goes back to
            // Start for this showing.
            IoCContainer.ResolveMain<ICurrentState>().StartMode = StartMode.Start;

            civilElementsView.ShowDialog();

            var (item1, item2) = _viewModel.GetResult();
            if (IsReturn(item2))
                return item2;

            // GetResult returns the same view item that was passed to Show, so post-processing
            // covers the same elements as the first showing.
            PostProcess(item1);

            return item2;
        }

        private void ResetMaterialList()
        {
            var materials = CollectCurrentMaterials();

            foreach (var viewItem in _viewModel.Items) viewItem.ResetMaterialItems(materials);
        }

        private System.Collections.Generic.IList<Element> CollectCurrentMaterials()
        {
            // Collects all Material elements of the active document at the time of the call, so
            // materials created in the browser are included.
            var materials = new FilteredElementCollector(_doc).OfClass(typeof(Material)).ToList();

            return materials;
        }

        private void SetMaterialToSelectedItem()
        {
            // The static holds the material picked in the browser; when it is null the restarted
            // item keeps its current material.
            var material = MaterialBrowser.Commands.MaterialBrowserManager.Material;
            if (material == null)
                return;

            _viewModel.SetMaterialToRestartSendedItem(material);
        }


        private void SetStartUpLocationFromOld(System.Windows.Window window, CivilElementsViewModel viewModel)
        {
            // Manual placement lets the window reopen at the view model's Top and Left instead of
            // being centred again.
            window.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
            window.Top = viewModel.Top;
            window.Left = viewModel.Left;
        }
    }
}
