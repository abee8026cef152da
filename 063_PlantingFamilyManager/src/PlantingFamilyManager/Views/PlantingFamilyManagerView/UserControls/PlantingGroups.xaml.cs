/*
 * Code-behind for a user control whose view model asks the view for file paths through two events.
 * On Loaded it takes the DataContext as the view model and attaches the save and open dialog
 * handlers, and on Unloaded it detaches them, so Loaded must run first. Button clicks open each
 * button's own context menu, and menu item clicks copy the item's data context into the view
 * model's selected detail level or display style. After an edited text box value updates its
 * source, a deferred commit pushes the cell and row edits of the data grid.
 */
using CheckMulti.Methods;
using EnvironmentTextBox;
using Microsoft.Win32;
using PlantingFamilyManager.Managers;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.UserControls
{
    /// <summary> Логика взаимодействия для PlantingGroups.xaml </summary>
    public partial class PlantingGroups : UserControl
    {
        /// <summary>
        /// Set in Loaded from DataContext. Unloaded and the menu handlers use it, so they expect
        /// Loaded to have run with a PlantingGroupsViewModel as DataContext.
        /// </summary>
        private PlantingGroupsViewModel _viewModel;

        public PlantingGroups()
        {
            InitializeComponent();
        }

        //Подписываемся на события из ViewModel
        private void PlantingGroups_Loaded(object sender, RoutedEventArgs e)
        {
            _viewModel = DataContext as PlantingGroupsViewModel;
            // The handlers return the chosen path, so each event carries a delegate whose return
            // value goes back to the view model.
            _viewModel.RequestSaveFilePath += HandleSaveFileRequest;
            _viewModel.RequestOpenFilePath += HandleOpenFileRequest;
        }

        private void PlantingGroups_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detaching the same handlers stops the view model from holding a reference to this
            // control after it is unloaded.
            _viewModel.RequestSaveFilePath -= HandleSaveFileRequest;
            _viewModel.RequestOpenFilePath -= HandleOpenFileRequest;
        }

        //Отображение контекстного меню при нажатии ЛКМ
        void OnRenamePlantingGroupButtonClick(object sender, RoutedEventArgs e)
        {
            // The menu is read from the clicked button, so this handler serves any button that has
            // a ContextMenu.
            var button = sender as Button;
            button.ContextMenu.IsOpen = true;
        }

        void OnFastSelectGroupButtonClick(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            button.ContextMenu.IsOpen = true;
        }

        //Обработка событий всплывающих контекстных меню
        private void OnDetailLevelMenuItemClick(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem != null)
            {
                // The menu item's DataContext is the bound detail level it stands for; if it is
                // another type, the view model receives null.
                EnvViewDetailLevel selectedItem = menuItem.DataContext as EnvViewDetailLevel;
                _viewModel.SelectedDetailLevelGroup = selectedItem;
            }
        }

        private void OnDisplayStyleMenuItemClick(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem != null)
            {
                // Same pattern as the detail level menu, applied to display styles.
                EnvViewDisplayStyle selectedItem = menuItem.DataContext as EnvViewDisplayStyle;
                _viewModel.SelectedDisplayStyleGroup = selectedItem;
            }
        }

        //Открытие диалогового окна сохранения файла
        private string HandleSaveFileRequest(string fileName)
        {
            // The suggested name comes from the view model; DefaultExt adds .clfmlist when the
            // user types a name without an extension.
            var dialog = new SaveFileDialog
            {
                FileName = fileName,
                DefaultExt = "clfmlist",
                Filter = "MelbeVia Family Manager (*.clfmlist)|*.clfmlist",
                Title = Localizer.LocalString("ExportFileDialogueTitle")
            };

            bool? result = dialog.ShowDialog();

            // ShowDialog returns false or null when the dialog is cancelled or closed, so null
            // tells the view model that no path was chosen.
            return result == true ? dialog.FileName : null;
        }

        //Открытие диалогового окна выбора файла 
        private string HandleOpenFileRequest()
        {
            var dialog = new OpenFileDialog
            {
                Filter = "MelbeVia Family Manager (*.clfmlist)|*.clfmlist",
                Title = Localizer.LocalString("ImportFileDialogueTitle")
            };

            bool? result = dialog.ShowDialog();

            // As with saving, null means the user chose no file.
            return result == true ? dialog.FileName : null;
        }

        private void OnImageParameterSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var listBox = sender as ListBox;
            if (listBox?.SelectedItem != null)
            {
                // Runs on every selection change, including one set from code, so the selected
                // item is always brought into view.
                listBox.ScrollIntoView(listBox.SelectedItem);
            }
        }

        private void EnvTextBox_SourceUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            // Only updates of InternalValue trigger the commit; other binding updates on the text
            // box are ignored.
            if (e.Property == EnvTextBox.InternalValueProperty)
            {
                // The commit below runs only when WindowHandler's check returns true for this
                // control.
                bool cursorOverControl = WindowHandler.CheckIfCursorOutsideBufferZone(this);
                if (cursorOverControl)
                {
                    // Ждем в очереди этого компонента окончания обновления привязки.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        //Обновляем сбор данных в выбранной группе.
                        plantingDataGrid.CommitEdit(DataGridEditingUnit.Cell, true);
                        // The cell is committed before the row, so the edited value is in the item
                        // before the row edit ends.
                        plantingDataGrid.CommitEdit(DataGridEditingUnit.Row, true);
                    }), DispatcherPriority.ApplicationIdle);
                }
            }
        }
    }
}
