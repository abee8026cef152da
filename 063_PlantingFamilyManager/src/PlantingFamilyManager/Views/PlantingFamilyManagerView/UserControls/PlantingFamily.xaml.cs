/*
 * Code-behind for a WPF control that pairs a family list with a parameter DataGrid and sends user
 * edits and selections to a PlantingFamilyViewModel. On load it takes the view model from
 * DataContext, subscribes to its scroll request and queues an initial scroll; on unload it
 * unsubscribes. Lost-focus handlers on cell text boxes check the typed text through the view
 * model. They then write it to the row's parameter, or show a message box and queue the cell and
 * text box to be focused again. Other handlers push the selected parameter, detail level and
 * display style into the view model. Every handler that calls the view model relies on the
 * reference captured on load.
 */
using PlantingFamilyManager.Common;
using PlantingFamilyManager.Interfaces;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewModels;
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using TextBox = System.Windows.Controls.TextBox;


namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.UserControls
{
    /// <summary>
    /// Interaction logic for PlantingFamily.xaml
    /// </summary>
    public partial class PlantingFamily
    {

        /// <summary>
        /// Copied from the view model once on load and never changed here, so the check in
        /// ValueTb_OnTextChanged runs on every text change for the life of the control.
        /// </summary>
        private bool _needToSelectCell = false;

        /// <summary>
        /// Assigned only in MainGrid_OnLoaded, from DataContext; stays null if DataContext is not a
        /// PlantingFamilyViewModel.
        /// </summary>
        private PlantingFamilyViewModel _viewModel = null;


        public PlantingFamily() => this.InitializeComponent();

        private void MainGrid_OnLoaded(object sender, RoutedEventArgs e)
        {
            _viewModel = DataContext as PlantingFamilyViewModel;
            if (_viewModel != null)
            {
                // Paired with the removal in MainGrid_OnUnloaded, so the view model's event does
                // not keep a reference to this control after it is unloaded.
                _viewModel.RequestScrollToView += ScrollToSelectedItem;
                _needToSelectCell = _viewModel.NeedToSelectCell;
            }
            
            // Queued at Loaded priority rather than called inline, so the scroll runs after layout
            // has produced the list items; it is queued even when no view model was found.
            Dispatcher.BeginInvoke(new Action(ScrollToSelectedItem), DispatcherPriority.Loaded);
        }

        private void MainGrid_OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (_viewModel != null)
                _viewModel.RequestScrollToView -= ScrollToSelectedItem;
            
        }

        private void DataGrid_OnLayoutUpdated(object sender, EventArgs e)
        {
            // Рассчитываем доступную ширину для второго столбца
            double availableWidth = ParameterDataGrid.ActualWidth - FixedTextColumn.ActualWidth - 40;

            // Убедитесь, что ширина неотрицательна
            var newWidth = availableWidth < 0 ? new DataGridLength(0) : new DataGridLength(availableWidth);

            // Устанавливаем новую ширину, если она отличается от той, что была задана
            if (newWidth.Value > 30)
            {
                // The second column takes what remains after the fixed column and a 40-unit
                // margin. For a grid of 500 and a fixed column of 200 it becomes 260; for a grid
                // of 260 it would be 20, which fails the check above, so the previous width is
                // kept. Negative results are clamped to 0, which also fails the check.
                ResizableTemplateColumn.Width = newWidth;
            }
        }

        /// <summary>
        /// Opens the button's context menu on a normal left click; the cast expects the handler to
        /// be attached only to Buttons that carry a ContextMenu.
        /// </summary>
        private  void AddButton_OnClick(object sender, RoutedEventArgs e)
        {
            (sender as Button).ContextMenu.IsOpen = true;
        }

        private void ArgsButton_OnClick(object sender, RoutedEventArgs e)
        {
            (sender as Button).ContextMenu.IsOpen = true;
        }

        private void ValueTb_OnLostFocus(object sender, RoutedEventArgs e)
        {
            var box = sender as TextBox;
            if (box == null) 
                return;
            
            // The parameter is the enclosing cell's DataContext, the row item; for any other type
            // the text is dropped. Text is stored untrimmed and without validation.
            if(box.FindParent<DataGridCell>().DataContext is EnvPlantingParameter parameter)
            {
                parameter.Value = box.Text;
            }
        }

        private void OnImageTypeFocusLost(object sender, RoutedEventArgs e)
        {
            var tBox = sender as TextBox;

            if (tBox == null)
            {
                return;
            }

            if (!(tBox.FindParent<DataGridCell>().DataContext is EnvPlantingParameter parameter))
            {
                return;
            }

            // Blank or whitespace-only text is not validated; the view model is asked to clear the
            // image parameter instead.
            if (string.IsNullOrEmpty(tBox.Text.Trim()))
            {
                _viewModel.ClearImageParameterValue(parameter);
                return;
            }
            
            
            if (!_viewModel.CheckIfImageTypeIsValid(tBox.Text, parameter))
            {
                MessageBox.Show(global::PlantingFamilyManager.Resources.Strings.OnImageTypeFocusLost, global::PlantingFamilyManager.Resources.Strings.MessageBoxTitle_Error);
                var currentCell = (sender as Control).FindParent<DataGridCell>();

                // The refocus is posted to the dispatcher instead of done inline because focus is
                // still leaving the box. The cell is selected and focused first, then the text
                // box, so the text box ends up with keyboard focus.
                Dispatcher.BeginInvoke(new ThreadStart(() =>
                {
                    currentCell.IsSelected = true;
                    currentCell.Focus();
                    tBox.Focus();
                }));
                // On valid text this handler does nothing further; nothing is written to the
                // parameter here.
                return;
            }
        }

        private void OnTypeNameFocusLost(object sender, RoutedEventArgs e)
        {
            var tBox = sender as TextBox;

            if (tBox == null)
            {
                return;
            }

            if (!(tBox.FindParent<DataGridCell>().DataContext is EnvPlantingParameter parameter))
            {
                return;
            }

            // Unlike the image-type and mark handlers, the raw text is passed without trimming,
            // and blank text goes through the same check.
            if (!_viewModel.CheckIfTypeNameIsValid(tBox.Text, parameter))
            {
                MessageBox.Show(global::PlantingFamilyManager.Resources.Strings.OnTypeNameFocusLost, global::PlantingFamilyManager.Resources.Strings.MessageBoxTitle_Error);
                var currentCell = (sender as Control).FindParent<DataGridCell>();

                Dispatcher.BeginInvoke(new ThreadStart(() =>
                {
                    currentCell.IsSelected = true;
                    currentCell.Focus();
                    tBox.Focus();
                }));
                return;
            }
        }

        private void OnMarkFocusLost(object sender, RoutedEventArgs e)
        {
            var tBox = sender as TextBox;

            if (tBox == null)
            {
                return;
            }

            if (!(tBox.FindParent<DataGridCell>().DataContext is EnvPlantingParameter parameter))
            {
                return;
            }

            // The trimmed text is both checked and stored, so "  A1 " is saved as "A1".
            string text = tBox.Text.Trim();

            if (_viewModel.IsCorrectValueForTypeMark(text))
            {
                parameter.Value = text;
            }
            else
            {
                // This path shows a warning title, while the other validators use the error title.
                MessageBox.Show(global::PlantingFamilyManager.Resources.Strings.OnMarkFocusLost, global::PlantingFamilyManager.Resources.Strings.MessageBoxTitle_Warning);
                var currentCell = (sender as Control).FindParent<DataGridCell>();

                Dispatcher.BeginInvoke(new ThreadStart(() =>
                {
                    currentCell.IsSelected = true;
                    currentCell.Focus();
                    tBox.Focus();
                }));
            }
        }

        private void OnMaterialFocusLost(object sender, RoutedEventArgs e)
        {

            var tBox = sender as TextBox;
            
            if (tBox == null)
            {
                return;
            }

            if (!(tBox.FindParent<DataGridCell>().DataContext is EnvPlantingParameter parameter))
            {
                return;
            }

            if (_viewModel.CheckIfMaterialIsValid(tBox.Text, parameter))
            {
                return;
            }

            // The text box's logical parent is passed so that a button sharing that parent counts
            // as its own show-list button.
            var parent = (sender as Control).Parent;
            var isFocusOnButton = CheckIfAnotherElementHaveFocus(parent);
            // No message or refocus when focus went nowhere, or to the type list or this box's
            // show button. This lets the user open the type picker while the text is still
            // invalid.
            if (isFocusOnButton)
            {
                return;
            }

            MessageBox.Show(global::PlantingFamilyManager.Resources.Strings.OnMaterialFocusLost, global::PlantingFamilyManager.Resources.Strings.MessageBoxTitle_Error);
            
            var currentCell = (sender as Control).FindParent<DataGridCell>();

            Dispatcher.BeginInvoke(new ThreadStart(() =>
            {
                currentCell.IsSelected = true;
                currentCell.Focus();
                tBox.Focus();
            }));
            return;
        }

        private void OnComboBoxGotFocus(object sender, RoutedEventArgs e)
        {
            var comboBox = sender as ComboBox;

            if (comboBox == null)
            {
                return;
            }

            var currentCell = comboBox.FindParent<DataGridCell>();
            currentCell.IsSelected = true;
        }



        private bool CheckIfAnotherElementHaveFocus(DependencyObject currentSender)
        {
            var root = this.FindRootParent();
            // Reads the focused element in the focus scope of the element that FindRootParent
            // returns, not keyboard focus directly.
            IInputElement result = FocusManager.GetFocusedElement(root);

            var answer = (result == null)
                || IsTypeSelectionListFocused(result)
                || IsTypeSelectionListShowButtonFocused(result, currentSender);

            return answer;
        }

        private bool IsTypeSelectionListFocused(IInputElement element)
        {
            // Exact, case-sensitive name match; any element that is not a Button yields false.
            return (element as Button)?.Name.Equals("TypesSelectionList") ?? false;
        }

        private bool IsTypeSelectionListShowButtonFocused(IInputElement element, DependencyObject sender)
        {
            var b = element as Button;

            if (b == null)
            {
                return false;
            }

            // True only for a Button whose logical Parent is the same object as the text box's
            // parent.
            return b.Parent == sender;
        }

        private void OnCellSelected(object sender, SelectedCellsChangedEventArgs e)
        {
            var args = e.AddedCells;
            if (args == null)
            {
                return;
            }

            // Only the first newly added cell's row item becomes SelectedParameter. When cells are
            // only removed, AddedCells is empty and the previous selection stays.
            if (args.Count > 0)
            {
                if (_viewModel.SelectedFamilySymbol != null)
                {
                    _viewModel.SelectedFamilySymbol.SelectedParameter = (EnvPlantingParameter)args.First().Item;
                }
            }
        }

        private void OnPlantingPlaneButtonClick(object sender, RoutedEventArgs e)
        {
            if (sender is Button button && button.ContextMenu != null)
            {
                // A ContextMenu does not inherit DataContext from the button it belongs to.
                // Copying it on click lets the menu items bind to the button's row item.
                button.ContextMenu.DataContext = button.DataContext;
            }
        }

        private void OnRegularPlantButtonClick(object sender, RoutedEventArgs e)
        {
            if (sender is Button button && button.ContextMenu != null)
            {
                button.ContextMenu.DataContext = button.DataContext;
            }
        }

        private void OnDetailLevelItemClick(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem menuItem)
            {
                // The as-cast means a menu item with any other DataContext sets
                // SelectedDetailLevel to null.
                var detailLevel = menuItem.DataContext as EnvViewDetailLevel;
                _viewModel.SelectedDetailLevel = detailLevel;
            }
        }
        private void OnDisplayStyleItemClick(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem menuItem)
            {
                // Same pattern as above: a non-matching DataContext sets SelectedDisplayStyle to
                // null.
                var displayStyle = menuItem.DataContext as EnvViewDisplayStyle;
                _viewModel.SelectedDisplayStyle = displayStyle;
            }
        }

        private void ValueTb_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Text changes serve as the signal that a cell's editor exists, so the selected
            // parameter's cell can be reselected and its text box focused once it is realized.
            if (_needToSelectCell)
            {
                var textBox = e.Source as TextBox;
                var dataGridCell = textBox?.FindParent<DataGridCell>();
                if (dataGridCell != null)
                {
                    var row = dataGridCell.FindParent<DataGridRow>();
                    if (row != null)
                    {
                        var rowItemParameter = row.DataContext as EnvPlantingParameter;
                        if (rowItemParameter != null)
                        {
                            if (_viewModel.SelectedFamilySymbol != null)
                                if (_viewModel.SelectedFamilySymbol.SelectedParameter != null)
                                    if (rowItemParameter.Id.Equals(_viewModel.SelectedFamilySymbol.SelectedParameter.Id))
                                    {
                                        dataGridCell.IsSelected = true;
                                        textBox.Focus();
                                    }
                            
                        }
                    }
                }
            }
        }

        private void TypesSelectionList_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The property pattern skips events where the selection was cleared, since
            // ScrollIntoView needs an item.
            if (sender is ListBox { SelectedItem: not null } listBox)
            {
                listBox.ScrollIntoView(listBox.SelectedItem);
            }
        }

        /// <summary>
        /// Runs both from the dispatcher call queued on load and whenever the view model raises
        /// RequestScrollToView; the null-conditional check covers a missing list or an empty
        /// selection.
        /// </summary>
        private void ScrollToSelectedItem()
        {
            if (FamilyListBox?.SelectedItem != null)
            {
                FamilyListBox.ScrollIntoView(FamilyListBox.SelectedItem);
            }
        }
    }
}
