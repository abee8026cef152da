/*
 * Lets the user pick plan views and a filled region type for a Revit document, and turns each
 * button click into a request for code outside the window. Most requests follow one pattern: set a
 * field on GlobalSettings (CurrentState, RunMode, GlobalType or SelectionMode), then call
 * WindowHandler.CancelSelection with a UIApplication built from the document. The Loaded handler
 * builds the ViewDataModel, binds it, and publishes the same instance through
 * GlobalSettings.ViewDataModel. The click handlers dereference _viewDataModel, so they depend on
 * Loaded having run first. SourceInitialized removes the minimize and maximize buttons through
 * Win32 window style bits.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using MultiLan;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Collections.ObjectModel;
using TreeAreaOutline.Entities;
using TreeAreaOutline.Handlers.WindowsHandlers;
using TreeAreaOutline.Handlers.ApplicationHandlers;
using TreeAreaOutline.MainBL;
using System.Windows.Controls;
using TreeAreaOutline.Settings;
using System.Windows.Media;
using EnvironmentTextBox;
using WindowHandler = TreeAreaOutline.Handlers.WindowsHandlers.WindowHandler; // EnvironmentTextBox holds a WindowHandler too


namespace TreeAreaOutline.PlantingRegionWPF
{
    public partial class PlantingRegion
    {
        /// <summary>
        /// Win32 import used to read the window's current style bits before they are changed.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        /// <summary>
        /// Win32 import used to write back the style with the minimize and maximize bits cleared.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
        /// <summary>
        /// Null until PlantingRegion_Loaded runs; every click handler below reads it without a null
        /// check.
        /// </summary>
        private ViewDataModel _viewDataModel = null;
        private Document _doc = null;
        /// <summary>
        /// Native window handle, filled in SourceInitialized; it stays IntPtr.Zero before that, and
        /// HideMinimizeAndMaximizeButtons then does nothing.
        /// </summary>
        private IntPtr _hWnd;
        public PlantingRegion(Document doc)
        {
            // Reading this static member before InitializeComponent forces EnvTextBox's static
            // initialization to run first, so UnitTypeProperty already exists when the markup is
            // loaded.
            _ = EnvTextBox.UnitTypeProperty;
            InitializeComponent();

            _doc = doc;

            string name = Assembly.GetExecutingAssembly().GetName().Name;
            // The cast throws if ResourceConfigurator.Icon holds something other than an
            // ImageSource.
            Icon = (ImageSource)ResourceConfigurator.Icon;
        }

        private void PlantingRegion_SourceInitialized(object sender, EventArgs e)
        {
            // The handle exists only once the native window has been created, so SourceInitialized
            // is the earliest point where the style can be changed.
            _hWnd = new WindowInteropHelper(this).Handle;
            HideMinimizeAndMaximizeButtons();
        }
        /// <summary>
        /// Clears two style bits with AND-NOT; for example, a style containing 0x00030000 loses
        /// both 0x00010000 and 0x00020000, and all other bits are kept.
        /// </summary>
        protected void HideMinimizeAndMaximizeButtons()
        {
            const int GWL_STYLE = -16;
            const int WS_MAXIMIZEBOX = 0x00010000;
            const int WS_MINIMIZEBOX = 0x00020000;

            // With a zero handle, GetWindowLong and SetWindowLong would have no window to act on,
            // so the change is skipped.
            bool hWndIsNotEmpty = this._hWnd != IntPtr.Zero;

            if (hWndIsNotEmpty)
            {
                // Get the current window style
                int style = GetWindowLong(_hWnd, GWL_STYLE);

                // Update the style to exclude the maximize and minimize buttons
                _ = SetWindowLong(_hWnd, GWL_STYLE, style & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX);
            }
        }
        private void PlantingRegion_Loaded(object sender, RoutedEventArgs e)
        {
            _viewDataModel = new ViewDataModel(_doc);
            List<EnvRevitView> appliedViews = new List<EnvRevitView>();
            appliedViews = Main.GetAllViewPlansFromDocument(_doc);
            // Sorts ascending by base level elevation, so the lowest level's view is listed first.
            appliedViews = appliedViews.OrderBy(ab => ab.BaseLevelElevation).ToList();
            _viewDataModel.AppliedViews = appliedViews;

            ObservableCollection<EnvRevitType> filledRegionTypes = new ObservableCollection<EnvRevitType>();
            filledRegionTypes = Main.GetAllFilledRegionTypesFromDocument(_doc);
            _viewDataModel.FilledRegionTypes = filledRegionTypes;
            // Preselects the first type; this is null when the document has no filled region
            // types, and Button_Apply_Click then refuses to act.
            _viewDataModel.SelectedFilledRegionType = _viewDataModel.FilledRegionTypes.FirstOrDefault();
            // DataContext is set only after the model is filled, so the bindings see the views and
            // types at once.
            DataContext = _viewDataModel;
            
            // Publishes this exact instance; the click handlers read PoolOfPickedElements back
            // through GlobalSettings.ViewDataModel, so both names refer to the same data.
            GlobalSettings.ViewDataModel = _viewDataModel;
        }

        private void PlantingRegion_Closed(object sender, EventArgs e)
        {
            // Cancel_Button_Click sets Exit before calling Close, so closing that way skips this
            // block and CancelSelection runs only once.
            var isNotGlobalTypeExit = GlobalSettings.GlobalType != GlobalType.Exit;
            if (isNotGlobalTypeExit)
            {
                var uidoc = new UIApplication(_doc.Application);
                GlobalSettings.GlobalType = GlobalType.Exit;
                WindowHandler.CancelSelection(uidoc);
            }
        }

        /// <summary>
        /// Walks up the visual tree from the clicked checkbox to its enclosing ListView, then marks
        /// every selected row, so checking one box applies to the whole multi-selection. Without a
        /// ListView ancestor, nothing changes.
        /// </summary>
        private void VisibilityCheck(object sender, RoutedEventArgs e)
        {
            CheckBox cb = e.Source as CheckBox;
            DependencyObject obj = VisualTreeHelper.GetParent(cb);

            while (obj != null && !(obj is ListView))
            {
                obj = VisualTreeHelper.GetParent(obj);
            }

            ListView itemscontrol = obj as ListView;
            if (itemscontrol != null)
            {
                // Get the list of selected objects here
                List<EnvRevitView> list =  itemscontrol.SelectedItems.Cast<EnvRevitView>().ToList();

                foreach (var item in list)
                    item.IsSelected = true;
            }

        }

        /// <summary>
        /// Mirror of VisibilityCheck: clears IsSelected on every row currently selected in the
        /// enclosing ListView.
        /// </summary>
        private void VisibilityUncheck(object sender, RoutedEventArgs e)
        {
            CheckBox cb = e.Source as CheckBox;
            DependencyObject obj = VisualTreeHelper.GetParent(cb);
            while (obj != null && !(obj is ListView))
            {
                obj = VisualTreeHelper.GetParent(obj);
            }
            ListView itemscontrol = obj as ListView;
            if (itemscontrol != null)
            {
                // Get the list of selected objects here
                List<EnvRevitView> list = itemscontrol.SelectedItems.Cast<EnvRevitView>().ToList();
                foreach (var item in list)
                    item.IsSelected = false;
            }
        }

        /// <summary>
        /// Needs at least one checked view and a non-empty picked-element pool; if either is
        /// missing, GlobalType is set to Exit. The final CancelSelection runs on every path, so the
        /// Exit request is always signalled.
        /// </summary>
        private void butGetSelectedRegions_Click(object sender, RoutedEventArgs e)
        {
            DoNotShowAgainForm doNotShowAgainForm;
            var uidoc = new UIApplication(_doc.Application);
            var doNotShow = false;
            var isOneFilledRegionForAllGroups = false;
            var trueValues = (doNotShow, isOneFilledRegionForAllGroups);
            if (IsAnyEnvRevitViewIsSelected())
            {
                // Keeps only the ViewIds of the checked views; the view objects themselves are not
                // stored.
                _viewDataModel.SelectedViews = _viewDataModel.AppliedViews
                    .Where(r => r.IsSelected)
                    .Select(e => e.ViewId)
                    .ToList();
                var isNotPoolOfPickedElementsEmpty = _viewDataModel.PoolOfPickedElements != null;
                if (isNotPoolOfPickedElementsEmpty)
                {
                    var thereAreAnyPickedElements = _viewDataModel.PoolOfPickedElements.Any();
                    if (thereAreAnyPickedElements)
                    {

                        var isSelectedElementsIsNotFilledRegions = false;
                        // The value is true when the first picked element is not a filled region;
                        // only the first element of the pool is checked.
                        var isSelectedElementsFilledRegions = !(GlobalSettings.ViewDataModel.PoolOfPickedElements.FirstOrDefault().IsFilledRegion);
                        if (isSelectedElementsFilledRegions)
                        {
                            var dontShowAgainForIsNotFilledRegion
                                = !(GlobalSettings.DoNotShowAgain);
                            // The dialog appears only while GlobalSettings.DoNotShowAgain is
                            // false; once the user sets it, later calls skip straight to the
                            // filled region work.
                            if (dontShowAgainForIsNotFilledRegion)
                            {
                                // MouseLeave is detached while the modal dialog is open, so moving
                                // onto the dialog does not push focus back to Revit; it is
                                // reattached afterwards.
                                MouseLeave -= PlantingRegion_MouseLeave;
                                doNotShowAgainForm = new DoNotShowAgainForm();
                                doNotShowAgainForm.Title = "Вы вызвали окно не из основного меню";
                                doNotShowAgainForm.ShowDialog();
                                MouseLeave += PlantingRegion_MouseLeave;
                                var isTagNotNull = doNotShowAgainForm.Tag != null;
                                if (isTagNotNull)
                                {
                                    // Tag is expected to hold a (bool, bool) tuple; any other
                                    // non-null type makes this cast throw.
                                    trueValues = ((bool, bool))doNotShowAgainForm.Tag;
                                    GlobalSettings.DoNotShowAgain = trueValues.doNotShow;
                                    GlobalSettings.IsOneFilledRegionForAllGroups = trueValues.isOneFilledRegionForAllGroups;
                                }
                                else
                                {
                                    // A null Tag leaves RunMode and CurrentState untouched, so no
                                    // filled region work is requested.
                                    isSelectedElementsIsNotFilledRegions = true;
                                }
                            }
                        }

                        var isSelectedElementsIsFilledRegion = !isSelectedElementsIsNotFilledRegions;
                        if (isSelectedElementsIsFilledRegion)
                        {
                            // RunMode is set only here; the lower-left button requests the same
                            // state without changing RunMode.
                            GlobalSettings.RunMode = RunMode.ToFinish;
                            GlobalSettings.CurrentState = RequestId.WorkWithFilledRegions;
                            WindowHandler.CancelSelection(uidoc);
                        }
                    }
                    else
                    {
                        GlobalSettings.GlobalType = GlobalType.Exit;
                    }
                }
                else
                {
                    GlobalSettings.GlobalType = GlobalType.Exit;
                }
            }
            else
            {
                GlobalSettings.GlobalType = GlobalType.Exit;
            }
            WindowHandler.CancelSelection(uidoc);
        }
        /// <summary>
        /// True as soon as any entry in AppliedViews is checked; an empty list gives false.
        /// </summary>
        private bool IsAnyEnvRevitViewIsSelected()
        {
            var isAnyEnvRevitViewIsSelected = _viewDataModel.AppliedViews.Where(r => r.IsSelected == true).Any();
            return isAnyEnvRevitViewIsSelected;
        }

        /// <summary>
        /// Same flow as butGetSelectedRegions_Click, with these differences: it does not set
        /// RunMode, it shows an error dialog when no view is checked, it does nothing when the pool
        /// is null or empty, and it has no final CancelSelection.
        /// </summary>
        private void UWBBottomLowerLeft_Button_Click(object sender, RoutedEventArgs e)
        {
            DoNotShowAgainForm doNotShowAgainForm;
            var passNextCase = IsAnyEnvRevitViewIsSelected();
            if (passNextCase)
            {
                _viewDataModel.SelectedViews = _viewDataModel.AppliedViews
                            .Where( r => r.IsSelected)
                            .Select(e => e.ViewId)
                            .ToList();

                var uidoc = new UIApplication(_doc.Application);
                var isNotPoolOfPickedElementsEmpty = _viewDataModel.PoolOfPickedElements != null;
                if (isNotPoolOfPickedElementsEmpty)
                {
                    var thereAreAnyPickedElements = _viewDataModel.PoolOfPickedElements.Any();
                    if (thereAreAnyPickedElements)
                    {

                        var isSelectedElementsIsNotFilledRegions = false;
                        var doNotShow = false;
                        var isOneFilledRegionForAllGroups = false;
                        var trueValues = (doNotShow, isOneFilledRegionForAllGroups);
                        var isSelectedElementsFilledRegions 
                            = !(GlobalSettings.ViewDataModel.PoolOfPickedElements.FirstOrDefault().IsFilledRegion);
                        if (isSelectedElementsFilledRegions)
                        {
                            var dontShowAgainForIsNotFilledRegion = !(GlobalSettings.DoNotShowAgain);
                            if (dontShowAgainForIsNotFilledRegion)
                            {
                                MouseLeave -= PlantingRegion_MouseLeave;
                                doNotShowAgainForm = new DoNotShowAgainForm();
                                doNotShowAgainForm.Title = "Вы вызвали окно не из основного меню";
                                doNotShowAgainForm.ShowDialog();
                                MouseLeave += PlantingRegion_MouseLeave;
                                var isTagNotNull = doNotShowAgainForm.Tag != null;
                                if (isTagNotNull)
                                {
                                    trueValues = ((bool, bool))doNotShowAgainForm.Tag;
                                    GlobalSettings.DoNotShowAgain = trueValues.doNotShow;
                                    GlobalSettings.IsOneFilledRegionForAllGroups = trueValues.isOneFilledRegionForAllGroups;
                                }
                                else
                                {
                                    isSelectedElementsIsNotFilledRegions = true;
                                }
                            }
                        }

                        var isSelectedElementsIsFilledRegion = !isSelectedElementsIsNotFilledRegions;
                        if (isSelectedElementsIsFilledRegion)
                        {
                            GlobalSettings.CurrentState = RequestId.WorkWithFilledRegions;
                            WindowHandler.CancelSelection(uidoc);
                        }
                    }
                }
            }
            else
            {
                // The view check fails here, so nothing is requested.
                _ = TaskDialog.Show("Ошибка", "Выберите хотя бы один элемент из рапсадки слева, затем кликните \"Подобрать семейства для выбранных спецификаций\"");
            }
        }

        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            var uidoc = new UIApplication(_doc.Application);
            // Exit is set before Close, so the Closed handler sees it and does not signal a second
            // time.
            GlobalSettings.GlobalType = GlobalType.Exit;
            WindowHandler.CancelSelection(uidoc);
            Close();
        }

        private void Button_Apply_Click(object sender, RoutedEventArgs e)
        {
            // Acts only when a type is selected and its Id is not InvalidElementId; otherwise the
            // click has no effect.
            var fillternotempty = _viewDataModel.SelectedFilledRegionType != null
                && _viewDataModel.SelectedFilledRegionType.Id != ElementId.InvalidElementId;
            if (fillternotempty)
            {
                var uidoc = new UIApplication(_doc.Application);
                GlobalSettings.CurrentState = RequestId.EditFillRegionType;
                WindowHandler.CancelSelection(uidoc);
            }
        }

        private void FilledRegionPickButton_Click(object sender, RoutedEventArgs e)
        {
            // Switches the comment and filled region lists into filled region mode and moves both
            // combo boxes back to their first entry before picking starts.
            _viewDataModel.SwitchCommentTypeMode(true);
            comboBoxComments.SelectedIndex = 0;
            _viewDataModel.SwitchFilledRegionTypesMode(true);
            comboBoxFilledRegions.SelectedIndex = 0;

            var uidoc = new UIApplication(_doc.Application);
            GlobalSettings.CurrentState = RequestId.PickFillRegions;
            WindowHandler.CancelSelection(uidoc);
        }

        private void ElementPickButton_Click(object sender, RoutedEventArgs e)
        {
            // The same reset as FilledRegionPickButton_Click, but in element mode, followed by the
            // PickElements request.
            _viewDataModel.SwitchCommentTypeMode(false);
            comboBoxComments.SelectedIndex = 0;
            _viewDataModel.SwitchFilledRegionTypesMode(false);
            comboBoxFilledRegions.SelectedIndex = 0;

            var uidoc = new UIApplication(_doc.Application);
            GlobalSettings.CurrentState = RequestId.PickElements;
            WindowHandler.CancelSelection(uidoc);
        }

        private void butSelectAll_Click(object sender, RoutedEventArgs e)
        {
            var uidoc = new UIApplication(_doc.Application);
            // Changes SelectionMode instead of CurrentState, then signals the same way as the
            // other buttons.
            GlobalSettings.SelectionMode = Handlers.ApplicationHandlers.SelectionMode.SelectAllRegions;
            WindowHandler.CancelSelection(uidoc);
        }

        /// <summary>
        /// Whenever the pointer leaves the window, focus is handed back to Revit; the dialog code
        /// above detaches this handler while a modal form is open.
        /// </summary>
        private void PlantingRegion_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            PressKey.SetFocusToRevit();
        }
    }
}
