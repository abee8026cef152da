/*
 * Code-behind for a WPF user control that edits planting family parameters in a DataGrid and lists
 * items in a list box. On load it takes a PlantingFamilyViewModel from DataContext and subscribes
 * to its scroll request, then unsubscribes on unload. Lost-focus handlers find the
 * EnvPlantingParameter behind the edited cell, ask the view model whether the text is valid, and
 * on failure show a localized message and reselect the cell. Cell selection, menu choices and text
 * changes push the current parameter, detail level and display style back into the view model.
 * _viewModel is assigned only in OnLoaded, so the handlers that use it depend on Loaded having run
 * first.
 */
using Autodesk.Revit.DB;
using PlantingFamilyManager.Common;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewModels;
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.UserControls
{
    /// <summary>
    /// Interaction logic for PlantingFamily.xaml
    /// </summary>
    public partial class PlantingFamily : UserControl
    {
        /// <summary>
        /// Set from DataContext in OnLoaded and left null if DataContext is not a
        /// PlantingFamilyViewModel; the handlers below call into it directly.
        /// </summary>
        private PlantingFamilyViewModel _viewModel;


        /// <summary>
        /// Copied once from the view model at load time; it decides whether OnTextChanged moves
        /// selection and focus back to the current parameter's cell.
        /// </summary>
        private bool _needToSelectCell = false;
        
        public PlantingFamily()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Keeps the selected list item visible. It runs when the view model raises
        /// RequestScrollToView and once after load, and does nothing without a selection.
        /// </summary>
        private void OnRequestScrollToView()
        {
            if (ParameterListBox != null && ParameterListBox.SelectedItem != null)
            {
                ParameterListBox.ScrollIntoView(ParameterListBox.SelectedItem);
            }
        }



        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            _viewModel = DataContext as PlantingFamilyViewModel;
            if (_viewModel != null)
            {
                // Paired with the removal in OnUnLoaded so the view model's event stops holding a
                // reference to this control once it is unloaded.
                _viewModel.RequestScrollToView += OnRequestScrollToView;
                _needToSelectCell = _viewModel.NeedToSelectCell;
            }

            // Posted to the dispatcher at Loaded priority instead of being called here, so the
            // scroll runs after this handler returns.
            Dispatcher.BeginInvoke(new Action(OnRequestScrollToView), System.Windows.Threading.DispatcherPriority.Loaded);
        }

        private void OnUnLoaded(object sender, RoutedEventArgs e)
        {
            if (_viewModel != null)
            {
                _viewModel.RequestScrollToView -= OnRequestScrollToView;
            }
        }

        
        /// <summary>
        /// Gives the value column the grid width left after the name column and a 40-pixel margin.
        /// For example, grid 300 and name 120 give 140. Grid 180 and name 120 give 20, which is not
        /// above 30, so the width stays unchanged. A negative remainder becomes 0 and is skipped
        /// the same way.
        /// </summary>
        private void OnUpdateWidthLayout(object sender, EventArgs e)
        {
            var remainWidth = ParametersDataGrid.ActualWidth - NameColumn.ActualWidth - 40;
            var length = remainWidth < 0? new DataGridLength(0) : new DataGridLength(remainWidth);
            if (length.Value > 30)
            {
                this.ValueColumn.Width = length;
            }
        }

        /// <summary>
        /// Opens the sender's context menu in code. It assumes the sender is a Button that has a
        /// ContextMenu.
        /// </summary>
        private void OnOpenContextMenu1(object sender, RoutedEventArgs e)
        {
            (sender as Button).ContextMenu.IsOpen = true;
        }


        private void OnOpenContextMenu2(object sender, RoutedEventArgs e)
        {
            (sender as Button).ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// Writes the raw text, untrimmed, into the parameter bound to the surrounding cell.
        /// </summary>
        private void OnValueLostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox listBoxItem)
            {
                if (listBoxItem.FindParent<DataGridCell>()?
                        .DataContext is EnvPlantingParameter item)
                {
                    item.Value = listBoxItem.Text;
                }
            }
        }

        /// <summary>
        /// Blank or whitespace-only text clears the image parameter through the view model. Other
        /// text is only validated, and this handler does not store it in the parameter.
        /// </summary>
        private void OnImageNameLostFocus(object sender, RoutedEventArgs e)
        {
            if (sender == null) return;
            if (sender is not TextBox textBox) return;
            if (textBox.FindParent<DataGridCell>()?
                    .DataContext is not EnvPlantingParameter item) return;
            if (string.IsNullOrEmpty(textBox.Text.Trim()))
            {
                _viewModel.ClearImageParameterValue(item);
            }
            else if (!_viewModel.CheckIfImageTypeIsValid(textBox.Text, item))
            {
                System.Windows.MessageBox.Show(LocalizationHelper.Localize(PlantingFamilyManagerCommonResource.TheImageTypeIsNotExists), LocalizationHelper.Localize(PlantingFamilyManagerCommonResource.Prompt));
                var cell = (sender as Control).FindParent<DataGridCell>();
                // Deferred through the dispatcher so the reselection happens after the focus
                // change that raised LostFocus has finished.
                Dispatcher.BeginInvoke(new ThreadStart(() => { cell.IsSelected = true; }));
            }
        }

        /// <summary>
        /// Valid text just returns. Invalid text shows the prompt and reselects the cell, and the
        /// value is not written here.
        /// </summary>
        private void OnTypeNameLostFocus(object sender, RoutedEventArgs e)
        {
            if (sender == null) return;
            if (sender is not TextBox textBox) return;
            if (textBox.FindParent<DataGridCell>()?
                        .DataContext is not EnvPlantingParameter item) return;
            if (_viewModel.CheckIfTypeNameIsValid(textBox.Text, item))
            {
                return;
            }
            
            System.Windows.MessageBox.Show(LocalizationHelper.Localize(PlantingFamilyManagerCommonResource.TheTypeNameIsNotExists), LocalizationHelper.Localize(PlantingFamilyManagerCommonResource.Prompt));
            var cell = (sender as Control).FindParent<DataGridCell>();
            Dispatcher.BeginInvoke(new ThreadStart(() => { cell.IsSelected = true; }));
        }

        /// <summary>
        /// Unlike the other editors, this trims the text and stores it only when
        /// IsCorrectValueForTypeMark accepts it. Otherwise it warns that the mark should be a
        /// number.
        /// </summary>
        private void OnTypeMarkLostFocus(object sender, RoutedEventArgs e)
        {
            if (sender == null) return;
            if (sender is not TextBox textBox) return;

            if (textBox.FindParent<DataGridCell>()?
                    .DataContext is not EnvPlantingParameter item) return;

            var value = textBox.Text.Trim();
            if (_viewModel.IsCorrectValueForTypeMark(value))
            {
                item.Value = value;
            }
            else
            {
                System.Windows.MessageBox.Show(LocalizationHelper.Localize("Type mark value should be a number."), LocalizationHelper.Localize("Warning"));
                var cell = (sender as Control).FindParent<DataGridCell>();
                Dispatcher.BeginInvoke(new ThreadStart(() => { cell.IsSelected = true; }));
            }
        }


        /// <summary>
        /// Valid material text returns at once. Invalid text is reported only when focus has not
        /// moved to a material browser button.
        /// </summary>
        private void OnMaterialNameLostFocus(object sender, RoutedEventArgs e)
        {
            if (sender == null) return;
            if (sender is not TextBox textBox) return;
            if (textBox.FindParent<DataGridCell>()?
                        .DataContext is not EnvPlantingParameter item) return;
            
            
                        
            if (_viewModel.CheckIfMaterialIsValid(textBox.Text, item))
            {
                return;
            }
            
            // The text box's direct parent, used by IsOpenMaterialBrowser to recognize a button
            // placed next to it.
            var root = (sender as Control).Parent;
            if (IsOpenMaterialBrowser(root))
            {
                return;
            }
            
            System.Windows.MessageBox.Show(LocalizationHelper.Localize(PlantingFamilyManagerCommonResource.TheMaterialIsNotExists), LocalizationHelper.Localize(PlantingFamilyManagerCommonResource.Prompt));
            var cell = (sender as Control).FindParent<DataGridCell>();
            Dispatcher.BeginInvoke(new ThreadStart(() => { cell.IsSelected = true; }));
        }


        /// <summary>
        /// Selecting the cell when its combo box gains focus lets OnSelectedCellsChanged update the
        /// selected parameter to that row.
        /// </summary>
        private void OnFamilyFocused(object sender, RoutedEventArgs e)
        {
            if (!(sender is ComboBox cb))
            {
                return;
            }
            var cell = cb.FindParent<DataGridCell>();
            cell.IsSelected = true;
        }
        
        
        /// <summary>
        /// Returns true when the window has no focused element, when focus is on a button named
        /// "btnShell", or when focus is on a button whose parent is element.
        /// </summary>
        private bool IsOpenMaterialBrowser(DependencyObject element)
        {
            var window = this.FindRootParent();
            var elementFocus = FocusManager.GetFocusedElement(window);
            return elementFocus == null || IsToolBarButton(elementFocus) ||
                   ToolBarButtonInMaterialBrowser(elementFocus, element);
        }

        private bool IsToolBarButton(IInputElement elementFocus)
        {
            // A focused element that is not a Button yields false through the null-coalescing
            // default.
            var isButton = (elementFocus as Button)?.Name.Equals("btnShell") ?? false;
            return isButton;

        }


        private bool ToolBarButtonInMaterialBrowser(IInputElement elementFocus, DependencyObject element)
        {
            if (!(elementFocus is Button button))
            {
                return false;
            }

            return button.Parent == element;
        }
        
        /// <summary>
        /// Makes the item of the first newly selected cell the selected family symbol's
        /// SelectedParameter. It assumes every row item is an EnvPlantingParameter, and it changes
        /// nothing when no symbol is selected.
        /// </summary>
        private void OnSelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            var addedCells = e.AddedCells;
            if (addedCells != null)
            {
                if (addedCells.Count > 0)
                {
                    if (_viewModel.SelectedFamilySymbol != null)
                    {
                        _viewModel.SelectedFamilySymbol.SelectedParameter = (EnvPlantingParameter)addedCells.First().Item;
                    }
                }
            }
        }


        /// <summary>
        /// A ContextMenu is not in the button's visual tree and does not inherit its DataContext,
        /// so it is copied here to let the menu's bindings resolve.
        /// </summary>
        private void OnGenerateMarkButtonLoaded(object sender, RoutedEventArgs e)
        {
            if (sender is Button btn && btn.ContextMenu != null)
            {
                btn.ContextMenu.DataContext = btn.DataContext;
            }
        }
        
        /// <summary>
        /// Same DataContext hand-off as above, for the detail level button's menu.
        /// </summary>
        private void OnDetailsLevelButtonLoaded(object sender, RoutedEventArgs e)
        {
            if (sender is Button btn && btn.ContextMenu != null)
            {
                btn.ContextMenu.DataContext = btn.DataContext;
            }
        }

        
        /// <summary>
        /// Passes the clicked menu item's EnvViewDetailLevel to the view model. A DataContext of
        /// any other type passes null.
        /// </summary>
        private void OnDisplayStyleChanged(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem menuItem)
            {
                var selectedDetailLevel = menuItem.DataContext as EnvViewDetailLevel;
                _viewModel.SelectedDetailLevel = selectedDetailLevel;
            }
        }


        /// <summary>
        /// Passes the clicked item's EnvViewDisplayStyle to the view model, with null for any other
        /// DataContext type.
        /// </summary>
        private void OnViewDisplayStyleChanged(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem menuItem)
            {
                var selectedDisplayStyle = menuItem.DataContext as EnvViewDisplayStyle;
                _viewModel.SelectedDisplayStyle = selectedDisplayStyle;
            }
        }

        /// <summary>
        /// When the load-time flag is set, a text box whose row Id equals the selected parameter's
        /// Id gets its cell selected and keyboard focus. Every missing link along the way (cell,
        /// row, symbol or selected parameter) makes it do nothing.
        /// </summary>
        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (_needToSelectCell)
            {
                var textBox = e.Source as TextBox;
                var cell = textBox.FindParent<DataGridCell>();
                if (cell != null)
                {
                    var dataGridRow = cell.FindParent<DataGridRow>();
                    if (dataGridRow != null)
                    {
                        if (dataGridRow.DataContext is EnvPlantingParameter context)
                        {
                            if (_viewModel.SelectedFamilySymbol != null)
                            {
                                if (_viewModel.SelectedFamilySymbol.SelectedParameter != null)
                                {
                                    if (context.Id.Equals(_viewModel.SelectedFamilySymbol.SelectedParameter.Id))
                                    {
                                        cell.IsSelected = true;
                                        textBox.Focus();
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scrolls the list so a newly selected item stays visible. Clearing the selection causes
        /// no scroll.
        /// </summary>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ListBox list)
            {
                if (list.SelectedItem != null)
                {
                    list.ScrollIntoView(list.SelectedItem);
                }
            }
        }
    }
}
