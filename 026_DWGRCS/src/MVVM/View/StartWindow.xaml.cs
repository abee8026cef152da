/*
 * Code-behind for a start window that routes UI events to a MainViewModel held in DataContext. It
 * loads the window icon, opens the adjust-list and adjust-type windows against the same view
 * model, and uses its run flags to avoid duplicates. On close it clears shown blocks, erases data
 * when results exist, marks the close, rolls back transactions and sends Esc. Wheel handlers keep
 * closed combo boxes from changing on scroll and scroll the viewer by the raw wheel delta.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using DWGRCS.Common;
using DWGRCS.MVVM.VM;
using MultiLan;
using Binding = System.Windows.Data.Binding;
using Color = System.Windows.Media.Color;
using ComboBox = System.Windows.Controls.ComboBox;
using DataGrid = System.Windows.Controls.DataGrid;
using Image = System.Windows.Controls.Image;
using Size = System.Windows.Size;

namespace DWGRCS.MVVM.View
{
    /// <summary>
    ///     Логика взаимодействия для StartWindow.xaml
    /// </summary>
    public partial class StartWindow : Window, ICloseable
    {
        public StartWindow()
        {
            InitializeComponent();
            InitializeIcon();
        }

        private void InitializeIcon()
        {
            this.Icon = ResourceConfigurator.Icon;

            // The packaged .ico is tried only when no configured icon exists, and any load failure
            // is swallowed, leaving the window without an icon.
            if (this.Icon == null)
                try
                {
                    // The assembly name makes the pack URI resolve the resource inside this
                    // assembly.
                    var assemblyName = Assembly.GetExecutingAssembly().GetName().Name; // (Текущий проект).
                    this.Icon = new BitmapImage(
                        new Uri("pack://application:,,,/" + assemblyName + ";component/icon_SOLVIVIA.ico"));
                }
                catch
                {
                }
        }

        private void WindowOnClosed(object sender, EventArgs eventArgs)
        {
            ((MainViewModel)DataContext)._ShowBlocksClearEvent.Raise();

            // Data is erased only when at least one result is listed.
            if (MainViewModel.lstRes.Count > 0) ViewModelManager.EraseDate();

            Data.EscSender = EscSender.Close;

            MainViewModel.RollbackTransactions();
            PressKey.Esc();
        }

        private void OpenAdjustListWindow(object sender, RoutedEventArgs e)
        {
            // Nothing opens without listed blocks, and the run flag stops a second window from
            // opening.
            if (MainViewModel.lstBlocks.Count > 0)
            {
                if (((MainViewModel)DataContext).IsAdjustWindowRun) return;

                var adjustListWindow = new AdjustListWindow();
                // Sharing the DataContext lets the new window work on the same view model state.
                adjustListWindow.DataContext = DataContext;

                ((MainViewModel)adjustListWindow.DataContext).AddAdjustWinowElements(adjustListWindow);
                ((MainViewModel)adjustListWindow.DataContext).IsAdjustWindowRun = true;
                ((MainViewModel)adjustListWindow.DataContext).IsAdjustCommandExecuted = false;

                adjustListWindow.Show();
            }
        }


        private void BtnSelectionOnClick(object sender, RoutedEventArgs e)
        {
            // This caps the window at 92% of the primary screen height, for example 993.6 on a
            // 1080 screen.
            MaxHeight = SystemParameters.PrimaryScreenHeight * 0.92;

            ((MainViewModel)DataContext)._BloksSelectionEvent.Raise();
        }

        private void OpenAdjustTypeWindow(object sender, RoutedEventArgs e)
        {
            if (((MainViewModel)DataContext).IsAdjustTypeWindowRun) return;

            var adjustTypeWindow = new AdjustTypeWindow();
            adjustTypeWindow.DataContext = DataContext;

            ((MainViewModel)adjustTypeWindow.DataContext).AddElementsToAjust(adjustTypeWindow);

            ((MainViewModel)DataContext).IsAdjustTypeWindowRun = true;

            adjustTypeWindow.Show();
        }

        private void ComboBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var comboBox = (ComboBox)sender;

            // Wheel turns over a closed combo box are swallowed so they cannot change its
            // selection, while an open dropdown scrolls normally.
            if (!comboBox.IsDropDownOpen) e.Handled = true;
        }

        private void DataGrid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
        }

        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrollViewer = (ScrollViewer)sender;
            // Subtracting Delta maps a forward wheel turn to an upward scroll, for example Delta
            // 120 at offset 300 moves to 180.
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
            e.Handled = true; // Отменяем стандартное направление прокрутки колеса мыши
        }
    }
}
