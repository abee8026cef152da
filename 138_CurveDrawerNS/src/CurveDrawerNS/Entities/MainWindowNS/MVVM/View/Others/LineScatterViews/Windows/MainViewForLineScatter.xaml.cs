/*
 * Code-behind for the line-scatter panel. It mirrors the host window's geometry into an
 * AlignmentPanelViewModel and manages focus. After Loaded, it finds the containing window. If the
 * DataContext is an AlignmentPanelViewModel, it binds the window's Top, Height, Left and Width
 * into that view model's same-named properties, then gives itself keyboard focus. Focus returns to
 * Revit when the pointer leaves.
 */
using RevitWPFConnector.Common.UITools;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.View.Others.LineScatterViews.Windows
{

    public partial class MainViewForLineScatter : UserControl
    {
        public MainViewForLineScatter()
        {
            var resourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();

            InitializeComponent();
        }



        /// <summary>
        /// The host window exists only once the control is loaded. The binding step runs before
        /// focusing, and focusing happens even when no binding was made.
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
        /// Returns without binding when the control has no host window or its DataContext is not an
        /// AlignmentPanelViewModel.
        /// </summary>
        void BindWindowProperties(object sender)
        {
            var userControl = Window.GetWindow(this);

            if (userControl == null)
                return;

            var viewModel = this.DataContext as AlignmentPanelViewModel;
            if (viewModel == null)
                return;

            BindProperty(viewModel, userControl, "Top", Window.TopProperty);
            BindProperty(viewModel, userControl, "Height", FrameworkElement.HeightProperty);
            BindProperty(viewModel, userControl, "Left", Window.LeftProperty);
            BindProperty(viewModel, userControl, "Width", FrameworkElement.WidthProperty);
        }
        /// <summary>
        /// The window is the binding target and the view model the source. With OneWayToSource, a
        /// resize to Width = 450 writes 450 into the view model's Width, and the view model never
        /// drives the window.
        /// </summary>
        private void BindProperty(AlignmentPanelViewModel viewModel, Window userControl, string propertyPath, DependencyProperty targetProperty)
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
        /// Wired to MouseLeave: when the pointer leaves the panel, Revit gets the focus back.
        /// </summary>
        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            WindowTools.SetFocusToRevit();
        }
    }

}
