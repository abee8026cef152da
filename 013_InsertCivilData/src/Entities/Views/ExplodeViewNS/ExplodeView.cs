/*
 * Explodes a list item either directly or after the user confirms in the shared civil-element
 * dialog opened in explode mode. Show caches the active document first, because PostProcess needs
 * it. PostProcess runs the explode and resets the stored list and display style in one Revit
 * transaction, and its result goes back to the caller. When the dialog ends with a result that
 * means stop or go back, nothing is exploded.
 */
using System;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using InsertCivilData.Common;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.Views.CivilElementViewNS.MVVM.VIewModel;
using InsertCivilData.Entities.Views.CivilElementViewNS.MVVM.View;
using InsertCivilData.Entities.Views.CivilElementViewNS.ViewModelFactoryNS;
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;

namespace InsertCivilData.Entities.Views.ExplodeViewNS
{
    internal class ExplodeView : IExplodeView
    {
        #region Fields

        private readonly IViewModelFactory _viewModelFactory;
        /// <summary>
        /// Assigned at the start of every Show call and read by PostProcess. It stays null until
        /// Show has run.
        /// </summary>
        private Document _doc;

        #endregion

        public ExplodeView(IViewModelFactory viewModelFactory)
        {
            _viewModelFactory = viewModelFactory;
        }

        #region PublicMethods

        public ViewResult Show(UIApplication uiApplication, ViewItem listBoxItem, ExplodeAction explodeAction, IntPtr intPtr)
        {
            InitVariables(uiApplication);
            switch (explodeAction)
            {
                case ExplodeAction.Explode:
                    return PostProcess(listBoxItem);

                case ExplodeAction.ExplodeWithView:
                    return ShowViewAndPostProcess(listBoxItem, intPtr);

                default:
                    // An unrecognized action leaves the document untouched and reports NotSucceed.
                    return ViewResult.NotSucceed;
            }
        }

        #endregion

        #region Private Methods

        private ViewResult ShowViewAndPostProcess(ViewItem listBoxItem, IntPtr intPtr)
        {
            CivilElementView explodeView = new CivilElementView();
            var handler = new System.Windows.Interop.WindowInteropHelper(explodeView).Handle;
            var mainViewModel = _viewModelFactory.GetViewModel(listBoxItem, WindowMode.Explode, handler);
            explodeView.DataContext = mainViewModel;
            SetStartUpLocation(explodeView);
            SetFather(explodeView, intPtr);
            explodeView.ShowDialog();
            // Only the second element of the view model's result tuple is used here.
            ViewResult viewResult = mainViewModel.GetResult().Item2;
            // RestartToMaterialBrowser and NotSucceed return without opening a transaction. Every
            // other result goes on to the explode.
            if (IsReturn(viewResult))
            {
                return viewResult;
            }
            return PostProcess(listBoxItem);
        }

        private bool IsReturn(ViewResult viewResult)
        {
            return viewResult.Equals(ViewResult.RestartToMaterialBrowser) || viewResult.Equals(ViewResult.NotSucceed);
        }

        private void SetFather(Window window, IntPtr intPtr)
        {
            // Setting Owner to the native handle makes that window the dialog's owner. The helper
            // is not kept after this.
            System.Windows.Interop.WindowInteropHelper helper = new System.Windows.Interop.WindowInteropHelper(window)
            {
                Owner = intPtr
            };
        }

        private ViewResult PostProcess(ViewItem listBoxItem)
        {
            using (Transaction t = new Transaction(_doc))
            {
                t.Start(Data.TransactionNamePrefix + IoC.IoCContainer.ResolveMain<MultilangManagerNS.IMultiLangManager>().GetValue(MultilangManagerNS.MultiLangKey.TransactionExplode));
                var output = listBoxItem.Explode(_doc);
                // The resets run inside the same transaction as the explode, so the commit applies
                // all three changes together.
                ViewModelManager.ResetStorageAndItemsInListBox(_doc);
                ViewModelManager.ResetDisplayStyleInStorage(_doc);
                t.Commit();
                return output;
            }
        }

        private void InitVariables(UIApplication uiApplication)
        {
            _doc = uiApplication.ActiveUIDocument.Document;
        }

        #endregion

        #region PrivateMethods

        private void SetStartUpLocation(Window window)
        {
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        #endregion
    }
}
