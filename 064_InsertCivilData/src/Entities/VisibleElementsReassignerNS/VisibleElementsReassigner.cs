/*
 * Lets the user change which elements of a linked file are visible, then applies the change to the
 * Revit document. A copy of the link file is taken before the dialog opens, and the view model is
 * built from the original item. On a successful result, both the item and the copy go to
 * LinkFile.ReassignVisibility inside one transaction, which also refreshes the stored list and
 * display style data.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using InsertCivilData.Common;
using InsertCivilData.Entities.ExportedDataChecheckerManagers;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.Entities.Views.CivilElementViewNS.MVVM.View;
using InsertCivilData.Entities.Views.CivilElementViewNS.MVVM.VIewModel;
using InsertCivilData.Entities.Views.CivilElementViewNS.ViewModelFactoryNS;
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using InsertCivilData.IoC;
using NordeZa.InterfaceTools.WindowTools;

namespace InsertCivilData.Entities.VisibleElementsReassignerNS
{
    internal class VisibleElementsReassigner : IVisibleElementsReassigner
    {
        private readonly IViewModelFactory _viewModelFactory;
        private Document _doc;
        private UIApplication _uiApp;

        public VisibleElementsReassigner(IViewModelFactory viewModelFactory)
        {
            _viewModelFactory = viewModelFactory;
        }
        public void ReassignVisibleElements(UIApplication uiApplication, ViewItem viewItem)
        {
            _uiApp = uiApplication;
            // Only LinkFile items are handled; anything else returns before any window is created.
            if (viewItem is not LinkFile linkFile)
            {
                return;
            }
            // The copy captures the item's state before the dialog runs and is passed, together
            // with the item, to ReassignVisibility.
            var iniCopy = linkFile.Copy() as LinkFile;
            InitVariables(uiApplication);
            var view = new CivilElementView();
            var ownerHandler = new WindowInteropHelper(view).Handle;
            var viewModel =
                _viewModelFactory.GetViewModel(viewItem, WindowMode.ReassignVisible, ownerHandler);
            view.DataContext = viewModel;
            SetRevitAsFather(view, uiApplication);
            SetStartupLocation(view);
            view.ShowDialog();

            // Item2 of the result tuple is the ViewResult. A cancelled dialog or a switch to the
            // material browser ends the command without opening a transaction.
            var viewResult = viewModel.GetResult().Item2;
            if (IsReturn(viewResult))
            {
                return;
            }
            PostProcess(viewItem as LinkFile, iniCopy);
        }

        private bool IsReturn(ViewResult viewResult)
        {
            return viewResult.Equals(ViewResult.NotSucceed) || viewResult.Equals(ViewResult.RestartToMaterialBrowser);
        }

        private void InitVariables(UIApplication uiApplication)
        {
            _doc = uiApplication.ActiveUIDocument.Document;
        }

        private void PostProcess(LinkFile linkFile, LinkFile iniCopy)
        {
            if (linkFile is null)
            {
                return;
            }
            // Reassignment and both storage resets run in one transaction and are committed
            // together. If any step throws, Commit is skipped and the finally block still disposes
            // the transaction.
            var t = new Transaction(_doc);
            try
            {
                t.Start(Data.TransactionNamePrefix +
                        IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.TransactionChangeVisibility));
                ReassignVisibility(linkFile, iniCopy);
                ViewModelManager.ResetStorageAndItemsInListBox(_doc);
                ViewModelManager.ResetDisplayStyleInStorage(_doc);
                t.Commit();
            }
            finally
            {
                t.Dispose();
            }
        }

        private void ReassignVisibility(LinkFile linkFile, LinkFile iniCopy)
        {
            linkFile.ReassignVisibility(_uiApp, iniCopy);
        }

        private void SetRevitAsFather(Window window, UIApplication uiApplication)
        {
            WindowProvider.SetRevitAsFather(window, uiApplication);
        }

        private void SetStartupLocation(Window window)
        {
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }
    }
}
