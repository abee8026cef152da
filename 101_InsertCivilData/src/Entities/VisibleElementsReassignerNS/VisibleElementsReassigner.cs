/*
 * Lets the user change which elements of a link file are visible, then applies the change inside
 * one Revit transaction. A snapshot of the link file is taken before the dialog, the dialog edits
 * the item through a view model from the factory, and the result decides whether anything is
 * written. On success, visibility is reassigned from the edited item and the snapshot, after which
 * the stored data and display style are refreshed.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using InsertCivilData.Common;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.Entities.Views.CivilElementViewNS.MVVM.View;
using InsertCivilData.Entities.Views.CivilElementViewNS.ViewModelFactoryNS;
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using InsertCivilData.IoC;
using System.Windows;
using System.Windows.Interop;
using static NordeZa.InterfaceTools.WindowTools;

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

        /// <summary>
        /// Items other than LinkFile are ignored without opening the dialog.
        /// </summary>
        public void ReassignVisibleElements(UIApplication uiApplication, ViewItem viewItem)
        {
            _uiApp = uiApplication;

            if (viewItem is not LinkFile linkFile)
            {
                return;
            }

            // Copied before the dialog opens so the state before editing can be handed to
            // ReassignVisibility alongside the edited item.
            var copy = linkFile.Copy() as LinkFile;

            InitVariables(uiApplication);
            var view = new CivilElementView();
            var handle = new WindowInteropHelper(view).Handle;
            var viewModel = _viewModelFactory.GetViewModel(viewItem, WindowMode.ReassignVisible, handle);
            view.DataContext = viewModel;

            SetRevitAsFather(view, uiApplication);
            SetStartupLocation(view);

            view.ShowDialog();

            var viewResult = viewModel.GetResult().Item2;
            // Both NotSucceed and RestartToMaterialBrowser end the call before any transaction is
            // started.
            if (IsReturn(viewResult))
            {
                return;
            }

            PostProcess(viewItem as LinkFile, copy);
        }

        private bool IsReturn(ViewResult viewResult)
        {
            return viewResult.Equals(ViewResult.NotSucceed) || viewResult.Equals(ViewResult.RestartToMaterialBrowser);
        }

        private void InitVariables(UIApplication uiApplication)
        {
            _doc = uiApplication.ActiveUIDocument.Document;
        }

        /// <summary>
        /// Reassignment and the two storage resets share one transaction, so they are committed
        /// together; if an exception escapes before Commit, disposing the started transaction rolls
        /// back its changes.
        /// </summary>
        private void PostProcess(LinkFile linkFile, LinkFile iniCopy)
        {
            if (linkFile == null)
            {
                return;
            }
            
            using var transaction = new Transaction(_doc);
            transaction.Start(Data.TransactionNamePrefix + IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.TransactionChangeVisibility));

            ReassignVisibility(linkFile, iniCopy);

            ViewModelManager.ResetStorageAndItemsInListBox(_doc);
            ViewModelManager.ResetDisplayStyleInStorage(_doc);

            transaction.Commit();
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
