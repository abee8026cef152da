/*
 * Code-behind for a user control that reports its host window's position and size to its view
 * model and takes keyboard focus. Once the control is loaded, it finds the window that contains it
 * and reads its DataContext as a CurveToolsViewModel. It binds the window's Top, Height, Left and
 * Width to same-named view model properties, then focuses itself. Nothing is bound if the control
 * has no host window or the DataContext is some other type.
 */
using CurveDrawerNS.Entities.MainWindowNS.MVVM.View.Others.CurveToolsViews.Windows;
using RevitWPFConnector.Common.UITools;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.View
{

    public partial class MainViewForUltimate : UserControl
    {
        public MainViewForUltimate()
        {
            var resourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();

            InitializeComponent();
        }



        /// <summary>
        /// Bindings are made here rather than in the constructor because Window.GetWindow only
        /// finds a host once the control is in the visual tree.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            BindWindowProperties(sender);
            SetUIFocus();
        }

        /// <summary>
        /// Keyboard.Focus succeeds only on a focusable element, so Focusable is set first.
        /// </summary>
        private void SetUIFocus()
        {
            this.Focusable = true;
            Keyboard.Focus(this);
        }

        void BindWindowProperties(object sender)
        {
            var userControl = Window.GetWindow(this);

            if (userControl == null)
                return;

            var viewModel = this.DataContext as CurveToolsViewModel;
            if (viewModel == null)
                return;

            BindProperty(viewModel, userControl, "Top", Window.TopProperty);
            BindProperty(viewModel, userControl, "Height", FrameworkElement.HeightProperty);
            BindProperty(viewModel, userControl, "Left", Window.LeftProperty);
            BindProperty(viewModel, userControl, "Width", FrameworkElement.WidthProperty);
        }
        /// <summary>
        /// OneWayToSource means the window pushes each change of the property into the view model,
        /// and view model changes never move or resize the window. Example: dragging the window to
        /// Left = 300 sets viewModel.Left to 300 at once because of the PropertyChanged trigger.
        /// </summary>
        private void BindProperty(CurveToolsViewModel viewModel, Window userControl, string propertyPath, DependencyProperty targetProperty)
        {
            var binding = new Binding(propertyPath)
            {
                Source = viewModel,
                Mode = BindingMode.OneWayToSource,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            userControl.SetBinding(targetProperty, binding);
        }



    }

}
