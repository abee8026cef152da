/*
 * Code-behind for the alignment-tools panel. It keeps its view model informed of the host window's
 * position and size, and it manages focus. On Loaded it finds the containing window and the
 * DataContext as a CurveToolsViewModel. It binds the window's Top, Height, Left and Width one way
 * into those view model properties, then focuses itself. When the pointer leaves the panel, focus
 * goes back to Revit, so keyboard input returns to the model view.
 */
using CurveDrawerNS.Entities.MainWindowNS.MVVM.ViewModel.Others.AlignmentToolsViewModels;
using RevitWPFConnector.Common.UITools;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.View.Others.AlignmentToolsViews.Windows
{

    public partial class MainViewForAlignmentTools : UserControl
    {
        public MainViewForAlignmentTools()
        {
            var resourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();

            InitializeComponent();
        }



        /// <summary>
        /// Binding happens on Loaded because the control has no host window before it joins the
        /// visual tree. If there is no window or a different DataContext type, nothing is bound,
        /// but focus is still taken.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            BindWindowProperties(sender);
            SetUIFocus();
        }

        private void SetUIFocus()
        {
            this.Focusable = true;
            Keyboard.Focus(this);
        }

        /// <summary>
        /// Each of the four properties is bound by name, so the view model must expose Top, Height,
        /// Left and Width for the values to arrive.
        /// </summary>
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
        /// OneWayToSource with the PropertyChanged trigger copies every window move or resize into
        /// the view model immediately. The view model cannot move or resize the window through
        /// these bindings.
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

        /// <summary>
        /// Returns keyboard focus to Revit as soon as the pointer leaves the panel.
        /// </summary>
        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            WindowTools.SetFocusToRevit();
        }
    }

}
