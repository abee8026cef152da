/*
 * Code-behind for a user control that, on Loaded, ties its host window's Top, Height, Left and
 * Width two-way to the MainWindowViewModel properties of the same names, then focuses itself.
 * Window placement is thereby kept in, and restored from, the view model. When the mouse leaves
 * the control, keyboard focus is handed back to Revit.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.View.Others.LineScatterViews.Windows
{
    /// <summary>
    /// Логика взаимодействия для MainViewForLineScatter.xaml
    /// </summary>
    public partial class MainViewForLineScatter : UserControl
    {
        public MainViewForLineScatter()
        {
            var names = Assembly.GetExecutingAssembly().GetManifestResourceNames();

            InitializeComponent();
        }

        private void MainViewForm_Loaded(object sender, RoutedEventArgs e)
        {
            // This binds first and focuses second, both during the same Loaded event.
            MainViewForm_Loaded(sender);
            SetFocus();
        }
        private void SetFocus()
        {
            // UserControl is non-focusable by default; without this line, Keyboard.Focus would not
            // take effect.
            Focusable = true;
            Keyboard.Focus(this);
        }

        /// <summary>
        /// The host window can only be found once the control is in a window's tree. The method
        /// bails out silently when there is no window or when the DataContext is not a
        /// MainWindowViewModel, leaving the window unbound.
        /// </summary>
        private void MainViewForm_Loaded(object sender)
        {
            var window = Window.GetWindow(this);

            if (window is null)
                return;

            var vm = DataContext as MainWindowViewModel;

            if (vm is null)
                return;

            // Устанавливаем binding для всех свойств
            SetupWindowBinding(vm, window, nameof(vm.Top), Window.TopProperty);
            SetupWindowBinding(vm, window, nameof(vm.Height), Window.HeightProperty);
            SetupWindowBinding(vm, window, nameof(vm.Left), Window.LeftProperty);
            SetupWindowBinding(vm, window, nameof(vm.Width), Window.WidthProperty);
        }

        /// <summary>
        /// Each binding updates the view model on every change of the window property, and the
        /// window follows view-model changes. Calling SetBinding again replaces the old binding
        /// instead of adding another.
        /// </summary>
        private void SetupWindowBinding(MainWindowViewModel vm, Window window, string path, DependencyProperty property)
        {
            var binding = new Binding(path)
            {
                Source = vm,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };

            window.SetBinding(property, binding);
        }

        private void MainViewForm_MouseLeave(object sender, MouseEventArgs e)
        {
            RevitWPFConnector.Common.UITools.WindowTools.SetFocusToRevit();
        }
    }
}
