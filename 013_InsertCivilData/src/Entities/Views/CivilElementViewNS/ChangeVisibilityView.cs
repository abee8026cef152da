/*
 * Shows the civil element window in add-new mode for a link file so the user can choose which
 * elements are visible and with which materials. It returns the view item and result without
 * changing the document. Show creates the view model through the factory and keeps it. Restart
 * reopens that same view model after a visit to the material browser, refreshing material lists
 * and applying the browser's pick. Show must run before Restart, which reads the stored view model
 * and document.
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
using InsertCivilData.Entities.Views.CivilElementViewNS.MVVM.View;
using InsertCivilData.Entities.Views.CivilElementViewNS.MVVM.VIewModel;
using InsertCivilData.Entities.Views.CivilElementViewNS.ViewModelFactoryNS;
using InsertCivilData.IoC;

namespace InsertCivilData.Entities.Views.CivilElementViewNS
{
    class ChangeVisibilityView : IChangeVisibilityView
    {
        private readonly IViewModelFactory _viewModelFactory;
        private CivilElementsViewModel _viewModel;
        /// <summary>
        /// The active document, set in Show; Restart reads its materials.
        /// </summary>
        private Document _doc;

        public ChangeVisibilityView(IViewModelFactory viewModelFactory)
        {
            _viewModelFactory = viewModelFactory;
        }

        public (ViewItem viewItem, ViewResult viewResult) Show(
            UIApplication uiApplication,
            LinkFile linkFile,
            IntPtr ownerHandler)
        {
            InitVariables(uiApplication);

            var civilElementsView = new CivilElementView();

            var handleSource = new WindowInteropHelper(civilElementsView);
            var ownerPtr = handleSource.Handle;

            // WindowMode.AddNew picks the add-new view model; the window handle goes to the view
            // model as owner for the station interval dialog.
            _viewModel = _viewModelFactory.GetViewModel(linkFile, WindowMode.AddNew, ownerPtr);
            // Starts the result at NotSucceed, so any close other than OK or a restart request
            // reports failure.
            _viewModel.ResetViewResult();

            civilElementsView.DataContext = _viewModel;
            _viewModel.CloseWindowEvent += () => civilElementsView.Close();

            SetStartupLocation(civilElementsView);
            SetFather(civilElementsView, ownerHandler);

            civilElementsView.ShowDialog();

            // The caller decides what to do with the returned item; this class makes no document
            // changes.
            return _viewModel.GetResult();
        }

        private void InitVariables(UIApplication uiApplication)
        {
            _doc = uiApplication.ActiveUIDocument.Document;
        }

        private void SetFather(Window window, IntPtr ownerHandler)
        {
            var wih = new WindowInteropHelper(window);
            wih.Owner = ownerHandler;
        }

        private void SetStartupLocation(Window roadElementWindow)
        {
            roadElementWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        public (ViewItem viewItem, ViewResult viewResult) Restart(IntPtr ownerHandler)
        {
            _viewModel.ResetViewResult();

            var civilElementsView = new CivilElementView {DataContext = _viewModel};
            _viewModel.CloseWindowEvent += () => civilElementsView.Close();

            SetStartupLocationFromOld(civilElementsView);

            SetFather(civilElementsView, ownerHandler);
            // Item material lists are refreshed from the document before the browser's pick is
            // looked up by element Id in them.
            ResetMaterialList();
            SetMaterialToSelectedItem();
            // Undoes the RestartMaterials start mode that was set when the restart was requested.
            IoCContainer.ResolveMain<ICurrentState>().StartMode = StartMode.Start;

            civilElementsView.ShowDialog();

            return _viewModel.GetResult();
        }

        private void SetStartupLocationFromOld(Window window)
        {
            // Reopens the window at the view model's stored Top and Left rather than centred.
            window.WindowStartupLocation = WindowStartupLocation.Manual;
            window.Top = _viewModel.Top;
            window.Left = _viewModel.Left;
        }

        private void SetMaterialToSelectedItem()
        {
            var material = MaterialBrowser.Commands.MaterialBrowserManager.Material;

            if (material == null)
                return;

            _viewModel.SetMaterialToRestartSendedItem(material);
        }

        private void ResetMaterialList()
        {
            var materials = CollectCurrentMaterials();

            foreach (var viewItem in _viewModel.Items) viewItem.ResetMaterialItems(materials);
        }

        private IList<Element> CollectCurrentMaterials()
        {
            var materials = new FilteredElementCollector(_doc).OfClass(typeof(Material)).ToList();

            return materials;
        }
    }
}
