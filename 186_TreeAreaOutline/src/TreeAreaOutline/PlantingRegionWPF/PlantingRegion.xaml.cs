/*
 * Main window of the tree outline workflow. On load it builds a ViewDataModel from the document's
 * plan views and filled region types and publishes it through GlobalSettings, where the picking
 * code also writes to it. None of its buttons runs Revit work directly. Each writes a request into
 * GlobalSettings (CurrentState, SelectionMode or GlobalType) and only then calls
 * WindowHandler.CancelSelection. Closing the window, by button or title bar, sets GlobalType to
 * Exit just once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Autodesk.Revit.DB;
using TreeAreaOutline.Entities;
using TreeAreaOutline.Handlers.ApplicationHandlers;
using TreeAreaOutline.Handlers.WindowsHandlers;
using TreeAreaOutline.MainBL;
using TreeAreaOutline.Settings;
using Autodesk.Revit.UI;
using EnvironmentTextBox;
using MultiLan;

namespace TreeAreaOutline.PlantingRegionWPF
{
    /// <summary>
    /// Логика взаимодействия для PlantingRegion.xaml
    /// </summary>
    public partial class PlantingRegion : Window
    {
        private ViewDataModel m_dataModel = null;
        private Document m_revitDoc = null;
        public PlantingRegion(Document doc)
        {
            var x = EnvTextBox.UnitTypeProperty;
            InitializeComponent();
            m_revitDoc = doc;
            string title = Assembly.GetExecutingAssembly().GetName().Name;
            this.Icon = ResourceConfigurator.Icon;
        }
        private IntPtr windowHandle;

        /// <summary>
        /// The handle is only non-zero once the native window exists. If it is zero,
        /// HideMinimizeAndMaximizeButtons changes nothing.
        /// </summary>
        private void OnWindowInitialized(object sender, EventArgs e)
        {
            windowHandle = new WindowInteropHelper(this).Handle;
            HideMinimizeAndMaximizeButtons();
        }
        /// <summary>
        /// Win32 index of the window style word, and the style bits for the minimize and maximize
        /// boxes.
        /// </summary>
        int GWL_STYLE = -16;
        int WS_MINIMIZEBOX = 0x00020000;
        int WS_MAXIMIZEBOX = 0x00010000;

        [DllImport("user32.dll")]
        static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        protected void HideMinimizeAndMaximizeButtons()
        {
            if (windowHandle != IntPtr.Zero)
            {
                int currentStyle = GetWindowLong(windowHandle, GWL_STYLE);
                // Clears only the two box bits and keeps every other style bit of the window.
                SetWindowLong(windowHandle, GWL_STYLE, currentStyle & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX);
            }
        }
        /// <summary>
        /// The view model is built here rather than in the constructor, so the lists are filled
        /// before DataContext is set. Plan views are sorted by DetailCoarseID.
        /// SelectedFilledRegionType is null when the document has no filled region types.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            m_dataModel = new ViewDataModel(m_revitDoc);
            List<EnvRevitView> viewPlans = new List<EnvRevitView>();
            viewPlans = Main.GetAllViewPlansFromDocument(m_revitDoc);
            viewPlans = viewPlans.OrderBy(x => x.DetailCoarseID).ToList();
            m_dataModel.AppliedViews = viewPlans;

            var regionTypes = Main.GetAllFilledRegionTypesFromDocument(m_revitDoc);
            m_dataModel.FilledRegionTypes = regionTypes;
            m_dataModel.SelectedFilledRegionType = m_dataModel.FilledRegionTypes.FirstOrDefault();

            DataContext = m_dataModel;
            // Shared so PickTreeProcessor can set PickedElementsCountIsVisible while this window
            // is open.
            GlobalSettings.ViewDataModel = m_dataModel;
        }

        /// <summary>
        /// The Exit check keeps the cancel from running twice. SelectButtonClick sets Exit before
        /// calling Close, so closing through it skips this block.
        /// </summary>
        private void WindowClosing(object sender, EventArgs e)
        {
            if (GlobalSettings.GlobalType != GlobalType.Exit)
            {
                UIApplication uiApp = new UIApplication(m_revitDoc.Application);
                GlobalSettings.GlobalType = GlobalType.Exit;
                WindowHandler.CancelSelection(uiApp);
            }
        }

        /// <summary>
        /// Walks up the visual tree from the clicked checkbox to its enclosing ListView. It then
        /// marks every highlighted row as selected, not just the row that holds the checkbox.
        /// Outside a ListView nothing changes.
        /// </summary>
        private void SelectAllWithCheckbox(object sender, RoutedEventArgs e)
        {
            var checkBox = e.Source as System.Windows.Controls.CheckBox;
            DependencyObject parent = VisualTreeHelper.GetParent(checkBox);
            while (parent != null && !(parent is System.Windows.Controls.ListView))
                parent = VisualTreeHelper.GetParent(parent);
            var listView = parent as System.Windows.Controls.ListView;

            if (listView != null)
            {
                var selectedItems = listView.SelectedItems.Cast<EnvRevitView>().ToList();
                foreach (var item in selectedItems)
                {
                    item.IsSelected = true;
                }
            }
        }
        /// <summary>
        /// Mirror of SelectAllWithCheckbox that clears IsSelected on every highlighted row.
        /// </summary>
        private void DeselectAllWithCheckbox(object sender, RoutedEventArgs e)
        {
            var checkBox = e.Source as System.Windows.Controls.CheckBox;
            DependencyObject parent = VisualTreeHelper.GetParent(checkBox);
            while (parent != null && !(parent is System.Windows.Controls.ListView))
                parent = VisualTreeHelper.GetParent(parent);
            var listView = parent as System.Windows.Controls.ListView;

            if (listView != null)
            {
                var selectedItems = listView.SelectedItems.Cast<EnvRevitView>().ToList();
                foreach (var item in selectedItems)
                {
                    item.IsSelected = false;
                }
            }
        }

        /// <summary>
        /// True as soon as at least one applied view has IsSelected set.
        /// </summary>
        private bool GetSelectAllCheckboxState()
        {
            bool c = m_dataModel.AppliedViews.Where(o => o.IsSelected == true).Any();
            return c;
        }

        /// <summary>
        /// GlobalType must be Exit before Close so WindowClosing does not cancel the selection a
        /// second time.
        /// </summary>
        private void SelectButtonClick(object sender, RoutedEventArgs e)
        {
            UIApplication uiApp = new UIApplication(m_revitDoc.Application);
            GlobalSettings.GlobalType = GlobalType.Exit;
            WindowHandler.CancelSelection(uiApp);

            Close();
        }

        /// <summary>
        /// Acts only when a real filled region type is chosen; otherwise the click does nothing.
        /// The new CurrentState is written before the pending pick is cancelled, so the pick loop
        /// hands on EditFillRegionType.
        /// </summary>
        private void EditRegionsClick(object sender, RoutedEventArgs e)
        {
            if (m_dataModel.SelectedFilledRegionType != null
                && m_dataModel.SelectedFilledRegionType.Id != ElementId.InvalidElementId)
            {
                UIApplication uiApp = new UIApplication(m_revitDoc.Application);
                GlobalSettings.CurrentState = RequestId.EditFillRegionType;
                WindowHandler.CancelSelection(uiApp);
            }
        }

        /// <summary>
        /// Switches both combo boxes to region-picking content and resets them to the first item
        /// before changing the state.
        /// </summary>
        private void PickRegionsModeOn(object sender, RoutedEventArgs e)
        {
            m_dataModel.SwitchCommentTypeMode(true);
            CommentTypeCombo.SelectedIndex = 0;
            m_dataModel.SwitchFilledRegionTypesMode(true);
            FilledRegionTypeCombo.SelectedIndex = 0;

            UIApplication uiApp = new UIApplication(m_revitDoc.Application);
            GlobalSettings.CurrentState = RequestId.PickFillRegions;
            WindowHandler.CancelSelection(uiApp);
        }

        /// <summary>
        /// Same steps as PickRegionsModeOn with the modes switched off, and it requests
        /// PickElements.
        /// </summary>
        private void PickElementModeOn(object sender, RoutedEventArgs e)
        {
            m_dataModel.SwitchCommentTypeMode(false);
            CommentTypeCombo.SelectedIndex = 0;
            m_dataModel.SwitchFilledRegionTypesMode(false);
            FilledRegionTypeCombo.SelectedIndex = 0;

            UIApplication uiApp = new UIApplication(m_revitDoc.Application);
            GlobalSettings.CurrentState = RequestId.PickElements;
            WindowHandler.CancelSelection(uiApp);
        }

        /// <summary>
        /// Changes SelectionMode instead of CurrentState, so the current request id stays as it is.
        /// </summary>
        private void SelectAllRegionsClick(object sender, RoutedEventArgs e)
        {
            UIApplication uiApp = new UIApplication(m_revitDoc.Application);
            GlobalSettings.SelectionMode = SelectionMode.SelectAllRegions;
            WindowHandler.CancelSelection(uiApp);
        }

        /// <summary>
        /// Every mouse move over the window calls PressKey.SetFocusToRevit.
        /// </summary>
        private void MouseOverWindow(object sender, MouseEventArgs e)
        {
            PressKey.SetFocusToRevit();
        }
    }

}
