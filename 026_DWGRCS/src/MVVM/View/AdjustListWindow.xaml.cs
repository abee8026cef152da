/*
 * Code-behind for a window whose grid holds one row per block, each with a grouped family
 * combobox. Checking the checkbox hides rows whose block is not in lstBlocks or that have no
 * family chosen, and keeps all rows in MainViewModel.AdjustItems. Unchecking puts them back.
 * Closing runs the cancel command unless the adjust command already ran, clears IsAdjustWindowRun
 * and raises the blocks selection event.
 */
using DWGR;
using DWGRCS.MVVM.VM;
using static NordeZa.InterfaceTools.WindowTools;
using MultiLan;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace DWGRCS.MVVM.View
{
    /// <summary>
    /// Interaction logic for AdjustListWindow.xaml
    /// </summary>
    public partial class AdjustListWindow : Window, ICloseable
    {
        public AdjustListWindow()
        {
            InitializeComponent();
            // Registers gridMain under the name "dpBlockFamilies" in this window's namescope, so
            // it can be looked up by that name.
            RegisterName("dpBlockFamilies", gridMain);
            SetLan();
            WindowProvider.SetRevitAsFather(this, Common.Data.UIApp);
        }

        /// <summary>
        /// Uses the shared ResourceConfigurator icon; when that is null, it loads DWin32_32.ico
        /// embedded in this assembly through a pack URI, and any failure leaves the window without
        /// an icon.
        /// </summary>
        private void SetLan()
        {
            base.Icon = ResourceConfigurator.Icon;
            if (base.Icon == null)
            {
                try
                {
                    string assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
                    base.Icon = new BitmapImage(new Uri("pack://application:,,,/" + assemblyName + ";component/Resources/DWin32_32.ico"));
                }
                catch { }
            }
        }

        private void OnClosed(object sender, EventArgs e)
        {
            if (!(DataContext as MainViewModel).IsAdjustCommandExecuted)
            {
                (DataContext as MainViewModel).AdjustListCancelCommand.Execute(this);
            }
            (DataContext as MainViewModel).IsAdjustWindowRun = false;
            (DataContext as MainViewModel)._BloksSelectionEvent.Raise();
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // to show only checked items on table
            MainViewModel.AdjustItems = new List<StackPanel>();
            List<string> blockNames = MainViewModel.lstBlocks.Select(bl => bl.Name).Distinct().ToList();
            List<StackPanel> toRemove = new List<StackPanel>();

            foreach (var item in gridMain.Children)
            {
                StackPanel stackPanel = item as StackPanel;
                if (stackPanel != null)
                {

                    // Depends on a fixed row layout: a Grid whose first child is a Border wrapping
                    // a Grid with the name Label at index 1, and whose second child is a
                    // StackPanel holding the combobox first. Any change to that layout breaks
                    // these casts.
                    Border borderNameGrid = (Border)((Grid)stackPanel.Children[0]).Children[0];
                    string itemName = ((Label)((Grid)borderNameGrid.Child).Children[1]).Content.ToString().Trim();
                    long SelectedId = ((GroupedCmbForRevitFamilies.GroupedRevitCmb)((StackPanel)((Grid)stackPanel.Children[0]).Children[1]).Children[0]).GetSelectedItemId().Value;

                    // With lstBlocks named "Door" and "Window", a "Chair" row is hidden, and a
                    // "Door" row whose combobox id is -1 is hidden as well.
                    if (!blockNames.Contains(itemName) || SelectedId == -1)
                    {
                        toRemove.Add(stackPanel);
                    }
                }
            }

            // Removal waits until the scan ends, because changing Children inside its foreach
            // throws.
            foreach (var item in toRemove)
            {
                gridMain.Children.Remove(item);
            }

            foreach (var item in gridMain.Children)
            {
                var stackPanel = item as StackPanel;
                if (stackPanel != null)
                {
                    MainViewModel.AdjustItems.Add(stackPanel);
                }
            }

            // Hidden rows go after the shown ones, so AdjustItems keeps every row for Unchecked to
            // restore.
            foreach (var item in toRemove)
            {
                MainViewModel.AdjustItems.Add(item);
            }
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            // to show all blocks on table
            if (MainViewModel.AdjustItems.Count > 0)
            {
                foreach (var item in MainViewModel.AdjustItems)
                {
                    if (!gridMain.Children.Contains(item))
                    {
                        gridMain.Children.Add(item);
                    }
                }
            }
            else
            {
                // With no saved rows, the grid is cleared and the view model rebuilds it.
                gridMain.Children.Clear();
                (DataContext as MainViewModel).AddAdjustWinowElements(this);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            chbIsChecked.IsChecked = false;
        }
    }
}
