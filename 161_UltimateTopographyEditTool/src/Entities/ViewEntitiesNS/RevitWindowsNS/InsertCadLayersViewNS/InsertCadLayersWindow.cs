/*
 * Shows a modal WPF dialog that lists the CAD layers behind a Revit reference and, if the user
 * confirms, passes the chosen layer ids back to the CAD elements manager. Show gets the list items
 * from the manager and stops with a localized warning when there are none. Otherwise it builds the
 * view model and view, makes Revit's main window the owner, centers the dialog on it and blocks on
 * ShowDialog. The manager is only called again when the view model reports success.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Interop;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.AddLinesNS.CadSelectorNS.CadElementsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InsertCadLayersViewNS.MVVM.View;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InsertCadLayersViewNS.MVVM.ViewModel;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InsertCadLayersViewNS
{
    using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS; // here, not above: other parts hold global types of the same names

    internal class InsertCadLayersWindow : IInsertCadLayersWindow
    {
        private readonly ICadElementsManager _cadElementsManager;

        public InsertCadLayersWindow(ICadElementsManager cadElementsManager)
        {
            _cadElementsManager = cadElementsManager;
        }

        public bool Show(UIApplication uiApplication, Reference reference)
        {
            var listViewElements = CollectListViewElementsFromCadElements(reference);
            // An empty list means there is nothing to pick, so the user is warned and Show returns
            // false, the same result as a cancelled dialog.
            if (!listViewElements.Any()) return ShowNoLayersMessageAndExit();

            var viewModel = new InsertCadLayersViewModel(listViewElements);
            var view = new InsertCadLayersView() {DataContext = viewModel};

            // Revit's main window is a native handle, not a WPF Window, so ownership is set
            // through WindowInteropHelper. It must happen before ShowDialog, because CenterOwner
            // on the next line depends on having an owner.
            SetRevitAsFather(view, uiApplication);
            SetStartUpLocation(view);
            view.ShowDialog();

            // The view model is read only after ShowDialog returns, once the dialog has closed.
            // Without success, UnselectCurrentLayersAndSetNew is not called.
            if (!viewModel.IsSucceed) return false;

            var layerIds = viewModel.GetSelectedLayerIds;
            _cadElementsManager.UnselectCurrentLayersAndSetNew(reference, layerIds);

            return true;
        }

        private bool ShowNoLayersMessageAndExit()
        {
            var multiLangManager = IoCContainer.ResolveMain<IMultiLangManager>();
            var message = multiLangManager.GetValue(MultiLangKey.InsertCadLayersViewNoLayersMessage);
            TaskDialog.Show("Warning", message);
            return false;
        }

        private void SetRevitAsFather(System.Windows.Window view, UIApplication uiApplication)
        {
            WindowInteropHelper helper = new WindowInteropHelper(view);
            helper.Owner = uiApplication.MainWindowHandle;
        }

        private void SetStartUpLocation(System.Windows.Window view)
        {
            view.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
        }

        private IList<ListViewElement> CollectListViewElementsFromCadElements(Reference reference)
        {
            var listViewElements = _cadElementsManager.GetLayerListViewElements(reference);
            return listViewElements;
        }
    }
}
