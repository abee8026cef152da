/*
 * On the routed event wired to its handler, the view binds its host window's position and size
 * into an AlignmentPanelViewModel and then takes keyboard focus. The bindings are OneWayToSource,
 * so moving or resizing the window writes Top, Height, Left and Width into the view model, never
 * the reverse. When the mouse leaves, focus goes to Revit.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.View.Others.AlignmentToolsViews.Windows
{
    public partial class MainViewForAlignmentTools
    {
        public MainViewForAlignmentTools()
        {
            var store = Assembly.GetExecutingAssembly().GetManifestResourceNames();

            InitializeComponent();
        }

        private void UpdateBindingAndTriggersCanvasSize(object sender, RoutedEventArgs e)
        {
            UpdateBindingAndTriggersCanvasSize(sender);
            UpdateFocus();
        }

        private void UpdateFocus()
        {
            // This will allow the window to receive keyboard events
            this.Focusable = true;
            // Keyboard.Focus only succeeds on a focusable element, which is why the flag is set
            // first.
            Keyboard.Focus(this);
        }

        private void UpdateBindingAndTriggersCanvasSize(object sender)
        {
            var parentWindow = Window.GetWindow(this);
            // GetWindow returns null when the view is not yet in a window; then nothing is bound,
            // but the caller still requests focus.
            if (parentWindow == null) return;

            // Any other DataContext, including null, leaves the window unbound.
            if (!(DataContext is AlignmentPanelViewModel viewModel)) return;

            // Instead of directly Binding w.Top etc. to viewModel._liveCanvasSize.Top, we bind them in reverse.
            // In other words, changes to w.Top, w.Height, etc. will update _liveCanvasSize.Top, _liveCanvasSize.Height, etc.
            BindProperty(viewModel, parentWindow, nameof(viewModel._liveCanvasSize.Top), Window.TopProperty);
            // nameof yields only the final identifier, so this path is just "Height", resolved
            // against the view model passed as Source.
            BindProperty(viewModel, parentWindow, nameof(viewModel._liveCanvasSize.Height), Window.HeightProperty);
            BindProperty(viewModel, parentWindow, nameof(viewModel._liveCanvasSize.Left), Window.LeftProperty);
            BindProperty(viewModel, parentWindow, nameof(viewModel._liveCanvasSize.Width), Window.WidthProperty);

        }


        private void BindProperty(AlignmentPanelViewModel viewModel, Window window, string vmPropertyPath,
            DependencyProperty windowProperty)
        {
            var binding = new Binding(vmPropertyPath)
            {
                Source = viewModel,
                Mode = BindingMode.OneWayToSource, // The target (window) drives the source (viewModel)
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };

            // SetBinding replaces any earlier binding on the property, so repeated events do not
            // stack bindings.
            window.SetBinding(windowProperty, binding);
        }

        private void OnWindowMouseLeave(object sender, MouseEventArgs e)
        {
            RevitWPFConnector.Common.UITools.WindowTools.SetFocusToRevit();
        }
    }
}
