/*
 * Opens the civil element window in material-reset mode for one view item and, when the user
 * confirms, applies the chosen materials to the Revit model and rewrites the stored link data.
 * Show builds a fresh view model from the factory and keeps it in a field, so Restart can reopen
 * the same state after the user leaves for the material browser. Restart returns NotSucceed if
 * Show has never run. Both paths share one exit rule: a cancelled or restart-requested result
 * returns at once, and any other result runs PostProcess. The document and application come from
 * the active UI document on each Show, and Restart reuses them.
 */
using System;
using System.Collections.Generic;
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
using InsertCivilData.Entities.Views.CivilElementViewNS.MVVM.VIewModel;
using InsertCivilData.Entities.Views.CivilElementViewNS.MVVM.View;
using InsertCivilData.Entities.Views.CivilElementViewNS.ViewModelFactoryNS;
using InsertCivilData.IoC;

namespace InsertCivilData.Entities.Views.ChangeMaterialViewNS
{
    internal class ChangeMaterialView : IChangeMaterialView
    {
        private readonly IMaterialChanger _materialChanger;
        private readonly IViewModelFactory _viewModelFactory;

        private Document            _doc;
        private UIApplication       _uiApp;
        /// <summary>
        /// Created by Show and kept after the window closes, so edits made before a material
        /// browser round trip are still there when Restart reopens the window.
        /// </summary>
        private CivilElementsViewModel _viewModel;

        public ChangeMaterialView(IMaterialChanger materialChanger,
            IViewModelFactory viewModelFactory)
        {
            _materialChanger = materialChanger;
            _viewModelFactory = viewModelFactory;
        }

        /// <summary>
        ///     نمایش فرم اصلی و ترمیم اطلاعات
        /// </summary>
        /// <param name="ownerHandler">هندلر فرم مادر اصلی</param>
        /// <returns>وضعیت پایان</returns>
        public ViewResult Show(UIApplication uiApplication, ViewItem viewItem, IntPtr ownerHandler)
        {
            InitVariables(uiApplication);
            var window = new CivilElementView();
            var formHandle = new WindowInteropHelper(window).Handle;
            _viewModel = _viewModelFactory.GetViewModel(viewItem,WindowMode.ResetMaterials, formHandle);
            window.DataContext = _viewModel;
            // Starting from NotSucceed means that closing the window by its frame counts as a
            // cancel.
            _viewModel.ResetViewResult();
            // The view model raises this event to close the window when a restart is requested.
            _viewModel.CloseWindowEvent += () => window.Close();
            SetStartUpLocation(window);
            SetAsFather(window,ownerHandler);
            window.ShowDialog();
            // Detaches the closed window from the view model, which lives on after it.
            window.DataContext = null;
            ViewResult postProcessResult = _viewModel.GetResult().Item2;
            if (IsReturn(postProcessResult)) return postProcessResult;
            PostProcess(viewItem);
            return postProcessResult;
        }

        /// <summary>
        /// True for NotSucceed and RestartToMaterialBrowser, the two results that leave the model
        /// unchanged; every other result leads to PostProcess.
        /// </summary>
        private bool IsReturn(ViewResult viewResult)
        {
            return viewResult.Equals(ViewResult.NotSucceed) || viewResult.Equals(ViewResult.RestartToMaterialBrowser);
        }

        /// <summary>
        /// Making the Win32 window behind ownerHandler the owner keeps the modal dialog above it;
        /// the helper object itself is not kept.
        /// </summary>
        private static void SetAsFather(System.Windows.Window window, IntPtr ownerHandler)
        {
            new WindowInteropHelper(window) { Owner = ownerHandler };
        }

        /// <summary>
        ///     تغییر متیریال باقی مانده و اطلاعات بعد از کلیک
        ///     بر روی دکمه خروج
        /// </summary>
        private void PostProcess(ViewItem viewItem)
        {
            // Groups the material changes and the storage save so that Assimilate merges them into
            // one undo step; if either throws, the group is disposed without being assimilated and
            // Revit rolls it back.
            var transGroup = new TransactionGroup(_doc);
            try
            {
                transGroup.Start(Data.TransactionNamePrefix +
                     IoC.IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.TransactionChangeMaterials));
                ChangeMaterials(viewItem);
                SaveDataToStorage();
                transGroup.Assimilate();
            }
            finally
            {
                transGroup.Dispose();
            }
        }

        private void SaveDataToStorage()
        {
            // Runs as its own transaction inside the caller's group; an exception skips Commit,
            // and disposing the uncommitted transaction rolls it back.
            var trans = new Transaction(_doc);
            try
            {
                trans.Start("Save data to storage");
                SaveLinkFilesToStorage();
                ExternalCivilDataViewNS.MVVM.VIewModel.ViewModelManager.ResetDisplayStyleInStorage(_doc);
                trans.Commit();
            }
            finally
            {
                trans.Dispose();
            }
        }

        private void ChangeMaterials(ViewItem viewItem)
        {
            // Each link element goes to the material changer in turn; an empty list changes
            // nothing.
            foreach (var linkElement in GetLinkElements(viewItem)) _materialChanger.ChangeMaterials(_uiApp,linkElement);
        }

        private IList<LinkElement> GetLinkElements(ViewItem viewItem)
        {
            // A single item that is not a link file is treated as one link element; a link file
            // contributes all of its link elements, or none when its list is null.
            if (!viewItem.IsLinkFileItem) return new List<LinkElement>(){viewItem as LinkElement};
            return (viewItem as LinkFile)?.LinkElements ?? new List<LinkElement>();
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
            ExternalCivilDataViewNS.MVVM.VIewModel.ViewModelManager.ResetStorageAndItemsInListBox(_doc);
        }

        public ViewResult Restart(IntPtr intPtr)
        {
            if (_viewModel == null) return ViewResult.NotSucceed;
            // Material lists are rebuilt from the document's current materials before the material
            // picked in the browser is applied to the item that asked for it.
            ResetMaterialList();
            SetMaterialToSelectedItem();
            _viewModel.ResetViewResult();
            var window = new CivilElementView {DataContext = _viewModel};
            _viewModel.CloseWindowEvent += () => window.Close();
            SetStartUpLocationFromOld(window, _viewModel);
            SetAsFather(window,intPtr);
            // Sets the shared start mode back to Start, replacing the RestartMaterials mode the
            // view model set when the restart was requested.
            IoCContainer.ResolveMain<ICurrentState>().StartMode = StartMode.Start;
            window.ShowDialog();
            var result = _viewModel.GetResult();
            if (IsReturn(result.Item2)) return result.Item2;
            // Post-processes the item held by the view model, which is the item the first Show
            // received.
            PostProcess(result.Item1);
            return result.Item2;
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

        private void SetMaterialToSelectedItem()
        {
            Material material = MaterialBrowser.Commands.MaterialBrowserManager.Material;
            if (material == null) return;
            _viewModel.SetMaterialToRestartSendedItem(material); 
        }

        private void SetStartUpLocationFromOld(System.Windows.Window window, CivilElementsViewModel viewModel)
        {
            // Manual placement lets the window reopen at the position recorded in the view model.
            window.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
            window.Top = viewModel.Top;
            window.Left = viewModel.Left;
        }
    }
}
