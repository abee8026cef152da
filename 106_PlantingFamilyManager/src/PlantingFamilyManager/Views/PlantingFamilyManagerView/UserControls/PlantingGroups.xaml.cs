/*
 * Code-behind for the planting groups view. On load it gives the PlantingGroupsViewModel two
 * callbacks that show JSON save and open dialogs, and on unload it removes them. Its other
 * handlers open button context menus on left click, copy a chosen menu item into the view model's
 * selected group, scroll the file list to its selection, and push EnvTextBox edits into the groups
 * grid.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using EnvironmentTextBox;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewModels;
using Autodesk.Revit.UI;
using Microsoft.Win32;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.UserControls
{
    /// <summary>
    /// Interaktionslogik für PlantingGroups.xaml
    /// </summary>
    public partial class PlantingGroups : UserControl
    {
        /// <summary>
        /// Set only in OnLoaded, and every handler below reads it, so they all rely on Loaded
        /// having run with a PlantingGroupsViewModel as DataContext.
        /// </summary>
        private PlantingGroupsViewModel _vm;

        public PlantingGroups()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            _vm = DataContext as PlantingGroupsViewModel;
            // The view model calls these delegates instead of showing dialogs itself. Each returns
            // a path, or null when the user cancels.
            _vm.RequestSaveFilePath += GetSaveFileName;
            _vm.RequestOpenFilePath += GetOpenFileName;
        }

        private string GetSaveFileName(string fileName)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.FileName = fileName; // 预置文件名（无路径）
            dlg.DefaultExt = ".json"; // 默认扩展名
            dlg.Filter = "JSON文件|*.json"; // 文件过滤器
            dlg.Title = LocalizationHelper.Translate("保存配置文件");
            // ShowDialog returns a nullable bool, so only an explicit true counts as confirmed.
            // FileName then holds the full chosen path, and DefaultExt adds .json when the user
            // typed no extension.
            return dlg.ShowDialog() == true ? dlg.FileName : null;
        }

        private string GetOpenFileName()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "JSON文件|*.json";
            dlg.Title = LocalizationHelper.Translate("恢复配置文件");
            return dlg.ShowDialog() == true ? dlg.FileName : null;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Detaching mirrors OnLoaded, so the view model no longer holds delegates into this
            // control. A later Loaded subscribes again.
            _vm.RequestSaveFilePath -= GetSaveFileName;
            _vm.RequestOpenFilePath -= GetOpenFileName;
        }

        /// <summary>
        /// Auf Klick LevelOfDetailMenuButton reagieren
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LevelOfDetailMenuButton_OnClick(object sender, RoutedEventArgs e)
        {
            (sender as Button).ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// Auf Klick DisplayStyleMenuButton reagieren
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DisplayStyleMenuButton_OnClick(object sender, RoutedEventArgs e)
        {
            (sender as Button).ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// Auf Klick LevelOfDetailGroupMenuItem_OnClick reagieren
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LevelOfDetailGroupMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem menuItem)
            {
                _vm.SelectedDetailLevelGroup = menuItem.DataContext as EnvViewDetailLevel;
            }
        }

        /// <summary>
        /// Auf Klick DisplayStyleGroupMenuItem_OnClick reagieren
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DisplayStyleGroupMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem menuItem)
            {
                _vm.SelectedDisplayStyleGroup = menuItem.DataContext as EnvViewDisplayStyle;
            }
        }

        private void FilesList_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skips the case where the selection was cleared, since ScrollIntoView needs an item.
            if (sender is ListBox listBox && listBox?.SelectedItem != null)
            {
                listBox.ScrollIntoView(listBox.SelectedItem);
            }
        }

        private void OnSourceUpdated(object sender, DataTransferEventArgs e)
        {
            if (e.Property == EnvTextBox.InternalValueProperty)
            {
                if (WindowHandler.CheckIfCursorOutsideBufferZone(this))
                {
                    // Queued at ApplicationIdle so the commit runs after the current binding
                    // transfer and layout work finish, and only when the cursor check on this
                    // control returns true.
                    Dispatcher.BeginInvoke(new Action(UpdateDataGrid), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
                }
            }
        }

        private void UpdateDataGrid()
        {
            // The cell is committed before the row so the row commit includes the value just
            // written, and true ends editing mode for each unit.
            groupsDataGrid.CommitEdit(DataGridEditingUnit.Cell, true);
            groupsDataGrid.CommitEdit(DataGridEditingUnit.Row, true);
        }
    }
}
