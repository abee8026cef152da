/*
 * Shows the civil element window in add-new mode for a link file and returns the edited item with
 * the user's result, leaving any model changes to the caller. Show creates the view model and
 * keeps it, together with the active document, so Restart can reopen the same state after a visit
 * to the material browser. Restart rebuilds every item's material list from the document's current
 * materials. It then applies the material picked in the browser to the item that requested it and
 * places the window where the last one was.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using InsertCivilData.Common;
using InsertCivilData.Entities.CurrentStateNS;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.Views.CivilElementViewNS;
using InsertCivilData.Entities.Views.CivilElementViewNS.MVVM.VIewModel;
using InsertCivilData.Entities.Views.CivilElementViewNS.MVVM.View;
using InsertCivilData.Entities.Views.CivilElementViewNS.ViewModelFactoryNS;
using InsertCivilData.IoC;
using Material = Autodesk.Revit.DB.Material;

namespace InsertCivilData.Entities.Views.CivilElementViewNS
{
    internal class ChangeVisibilityView : IChangeVisibilityView
    {
        private readonly IViewModelFactory _viewModelFactory;
          
        /// <summary>
        /// Created by Show; Restart needs Show to have run first.
        /// </summary>
        private CivilElementsViewModel _viewModel;
        private Document _doc;

        public ChangeVisibilityView(IViewModelFactory viewModelFactory)
        {
            _viewModelFactory = viewModelFactory;
        }
        public (ViewItem viewItem, ViewResult viewResult) Show(UIApplication uiApplication, LinkFile linkFile, IntPtr ownerHandler)
        {
            InitVariables(uiApplication);
            var window = new CivilElementView();
            var formHandle = new WindowInteropHelper(window).Handle;
            _viewModel = _viewModelFactory.GetViewModel(linkFile, WindowMode.AddNew, formHandle);
            // Starting at NotSucceed means that closing the window by its frame reports a cancel.
            _viewModel.ResetViewResult();
            window.DataContext = _viewModel;
            _viewModel.CloseWindowEvent += () => window.Close();
            SetStartupLocation(window);
            SetFather(window, ownerHandler);
            window.ShowDialog();
            // The tuple comes straight from the view model: the item it was built on and the last
            // result a command set.
            return _viewModel.GetResult();
        }

        private void InitVariables(UIApplication uiApplication)
        {
            _doc = uiApplication.ActiveUIDocument.Document;
        }

        private void SetFather(System.Windows.Window window, IntPtr ownerHandler)
        {
            // Gives the dialog a Win32 owner so it stays above the window behind ownerHandler.
            new WindowInteropHelper(window) { Owner = ownerHandler };
        }

        private void SetStartupLocation(Window roadElementWindow)
        {
            roadElementWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        public (ViewItem viewItem, ViewResult viewResult) Restart(IntPtr ownerHandler)
        {
            _viewModel.ResetViewResult();
            var window = new CivilElementView {DataContext = _viewModel};
            _viewModel.CloseWindowEvent += () => window.Close();
            SetStartupLocationFromOld(window);
            SetFather(window,ownerHandler);
            ResetMaterialList();
            SetMaterialToSelectedItem();
            // Clears the RestartMaterials start mode that the view model set when it requested the
            // restart.
            IoCContainer.ResolveMain<ICurrentState>().StartMode = StartMode.Start;
            window.ShowDialog();
            return _viewModel.GetResult();
        }

        private void SetStartupLocationFromOld(System.Windows.Window window)
        {
            window.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
            window.Top = _viewModel.Top;
            window.Left = _viewModel.Left;
        }

        private void SetMaterialToSelectedItem()
        {
            Material material = MaterialBrowser.Commands.MaterialBrowserManager.Material;
            if (material == null) return;
            _viewModel.SetMaterialToRestartSendedItem(material); 
        }

        private void ResetMaterialList()
        {
            IList<Element> materials = CollectCurrentMaterials();
            foreach (var item in _viewModel.Items) item.ResetMaterialItems(materials);
        }

        private IList<Element> CollectCurrentMaterials()
        {
            return new FilteredElementCollector(_doc).OfClass(typeof(Material)).ToList();
        }
    }
}
