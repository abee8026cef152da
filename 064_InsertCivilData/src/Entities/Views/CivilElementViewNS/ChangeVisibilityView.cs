/*
 * Shows the civil-element window in AddNew mode for a link file and hands the edited item and the
 * dialog result back to the caller, without writing to the document itself. Show creates the view
 * model and keeps it for reuse. Restart reopens it in a new window, rebuilding each item's
 * material list from the active document and applying MaterialBrowserManager.Material. Restart
 * relies on _viewModel and _doc set by an earlier Show.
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
using InsertCivilData.Entities.Views.CivilElementViewNS.MVVM.VIewModel;
using InsertCivilData.Entities.Views.CivilElementViewNS.ViewModelFactoryNS;
using InsertCivilData.IoC;
using MaterialBrowser.Commands;

namespace InsertCivilData.Entities.Views.CivilElementViewNS
{
    internal class ChangeVisibilityView : IChangeVisibilityView
    {
        private readonly IViewModelFactory _viewModelFactory;
        private CivilElementsViewModel _viewModel;
        /// <summary>
        /// Set in Show and read by Restart when it collects materials.
        /// </summary>
        private Document _doc;

        public ChangeVisibilityView(IViewModelFactory viewModelFactory)
        {
            _viewModelFactory = viewModelFactory;
        }

        /// <summary>
        /// The tuple comes straight from the view model, so handling NotSucceed or
        /// RestartToMaterialBrowser is left to the caller.
        /// </summary>
        public (ViewItem, ViewResult) Show(UIApplication uiApplication, LinkFile linkFile, nint ownerHandler)
        {
            InitVariables(uiApplication);
            var window = new MVVM.View.CivilElementView();
            var handler = new WindowInteropHelper(window).Handle;
            _viewModel = _viewModelFactory.GetViewModel(linkFile, WindowMode.AddNew, handler);

            // Resetting before the dialog means a window closed without Ok yields NotSucceed.
            _viewModel.ResetViewResult();
            window.DataContext = _viewModel;
            _viewModel.CloseWindowEvent += () => window.Close();
            SetStartupLocation(window);
            SetFather(window, ownerHandler);
            window.ShowDialog();

            return _viewModel.GetResult();
        }

        private void InitVariables(UIApplication uiApplication)
        {
            _doc = uiApplication.ActiveUIDocument.Document;
        }

        private void SetFather(Window window, nint ownerHandler)
        {
            var wih = new WindowInteropHelper(window);
            wih.Owner = ownerHandler;
        }

        private void SetStartupLocation(Window roadElementWindow)
        {
            roadElementWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        /// <summary>
        /// Opens a new window at the view model's stored Top and Left. The material list is rebuilt
        /// before the material from MaterialBrowserManager is set, so the Id match runs over
        /// refreshed items. StartMode is set back to Start before the dialog opens.
        /// </summary>
        public (ViewItem, ViewResult) Restart(nint ownerHandler)
        {
            _viewModel.ResetViewResult();
            var civilElementView = new MVVM.View.CivilElementView
            {
                DataContext = _viewModel
            };

            _viewModel.CloseWindowEvent += () => civilElementView.Close();
            SetStartupLocationFromOld(civilElementView);
            SetFather(civilElementView, ownerHandler);
            ResetMaterialList();
            SetMaterialToSelectedItem();
            IoCContainer.ResolveMain<ICurrentState>().StartMode = StartMode.Start;
            civilElementView.ShowDialog();

            return _viewModel.GetResult();
        }

        private void SetStartupLocationFromOld(Window window)
        {
            window.WindowStartupLocation = WindowStartupLocation.Manual;
            window.Top = _viewModel.Top;
            window.Left = _viewModel.Left;
        }

        private void SetMaterialToSelectedItem()
        {
            var material = MaterialBrowserManager.Material;
            if (material == null) return;
            _viewModel.SetMaterialToRestartSendedItem(material);
        }

        private void ResetMaterialList()
        {
            var materials = CollectCurrentMaterials();
            foreach (var item in _viewModel.Items)
            {
                item.ResetMaterialItems(materials);
            }
        }

        private IList<Element> CollectCurrentMaterials()
        {
            // Reads all Material elements in the active document at the moment of the call.
            return new FilteredElementCollector(_doc).OfClass(typeof(Material)).ToList();
        }
    }
}
