/*
 * Shows a modal WPF dialog that lists the layers of a CAD element picked in Revit, then applies
 * the layers the user chose back through the CAD elements manager. The manager supplies the list
 * items. If there are none, a localized message box is shown and false is returned without opening
 * the dialog. Before the dialog opens, it is given the Revit main window as owner and centered on
 * it. Once the dialog closes, the view model's IsSucceed flag decides whether the selection is
 * written and true is returned.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using ImportList;
using UltimateTopographyEditTool.Entities.AddLinesNS.CadSelectorNS.CadElementsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InsertCadLayersViewNS.MVVM.View;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InsertCadLayersViewNS.MVVM.ViewModel;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InsertCadLayersViewNS
{
    internal class InsertCadLayersWindow : IInsertCadLayersWindow
    {
        private readonly ICadElementsManager _cadElementsManager;

        public InsertCadLayersWindow(ICadElementsManager cadElementsManager)
        {
            _cadElementsManager = cadElementsManager;
        }

        /// <summary>
        /// Returns true only when the user confirmed the dialog and the selected layer ids were
        /// passed to the manager. An empty layer list or a cancelled dialog both return false.
        /// </summary>
        public bool Show(UIApplication uiApplication, Reference reference)
        {
            var layerListViewElements = CollectListViewElementsFromCadElements(reference);
            if (!layerListViewElements.Any())
            {
                return ShowNoLayersMessageAndExit();
            }

            var viewModel = new InsertCadLayersViewModel(layerListViewElements);
            var view = new InsertCadLayersView() { DataContext = viewModel };

            // The owner must be set before ShowDialog, because CenterOwner has no window to center
            // on without it.
            SetRevitAsFather(view, uiApplication);
            SetStartUpLocation(view);

            // ShowDialog blocks until the window closes, so the view model read below already
            // holds the user's final choice.
            view.ShowDialog();

            if (viewModel.IsSucceed)
            {
                var selectedLayerIds = viewModel.GetSelectedLayerIds;
                // The reference passed in is used again here, so the layers are set on the same
                // CAD element they were listed from.
                _cadElementsManager.UnselectCurrentLayersAndSetNew(reference, selectedLayerIds);
                return true;
            }

            return false;
        }

        private bool ShowNoLayersMessageAndExit()
        {
            var multiLangManager = IoCContainer.ResolveMain<IMultiLangManager>();
            var noLayersMessage = multiLangManager.GetValue(MultiLangKey.InsCadNoLayers);
            TaskDialog.Show("Ultimate Topography Edit", noLayersMessage);
            return false;
        }

        private void SetRevitAsFather(Window view, UIApplication uiApplication)
        {
            // Set the Revit window as owner so that the add-in window cannot be sent to the background
            new WindowInteropHelper(view).Owner = uiApplication.MainWindowHandle;
        }

        private void SetStartUpLocation(Window view)
        {
            view.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        private IList<ListViewElement> CollectListViewElementsFromCadElements(Reference reference)
        {
            return _cadElementsManager.GetLayerListViewElements(reference);
        }
    }
}
