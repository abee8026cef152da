using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.View
{
    public partial class MainViewForUltimate
    {
        public MainViewForUltimate()
        {
            var store = Assembly.GetExecutingAssembly().GetManifestResourceNames();

            InitializeComponent();
        }

        /// <summary>
        /// Runs on Loaded because the parent window only exists once the control is in the visual
        /// tree.
        /// </summary>
        private void UpdateBindingAndTriggersCanvasSize(object sender, RoutedEventArgs e)
        {
            UpdateBindingAndTriggersCanvasSize(sender);
            UpdateFocus();
        }

        private void UpdateFocus()
        {
            // This will allow the window to receive keyboard events
            this.Focusable = true;
            Keyboard.Focus(this);
        }

        /// <summary>
        /// Silently does nothing when the control is not hosted in a Window or the DataContext is
        /// not an AlignmentPanelViewModel.
        /// </summary>
        private void UpdateBindingAndTriggersCanvasSize(object sender)
        {
            // nameof returns only the last segment, so each path is a bare name such as "Top",
            // resolved against the view model itself rather than _liveCanvasSize.
            var parentWindow = Window.GetWindow(this);
            if (parentWindow == null) return;

            if (!(DataContext is AlignmentPanelViewModel viewModel)) return;

            // Instead of directly Binding w.Top etc. to viewModel._liveCanvasSize.Top, we bind them in reverse.
            // In other words, changes to w.Top, w.Height, etc. will update _liveCanvasSize.Top, _liveCanvasSize.Height, etc.
            BindProperty(viewModel, parentWindow, nameof(viewModel._liveCanvasSize.Top), Window.TopProperty);
            BindProperty(viewModel, parentWindow, nameof(viewModel._liveCanvasSize.Height), Window.HeightProperty);
            BindProperty(viewModel, parentWindow, nameof(viewModel._liveCanvasSize.Left), Window.LeftProperty);
            BindProperty(viewModel, parentWindow, nameof(viewModel._liveCanvasSize.Width), Window.WidthProperty);

        }


        /// <summary>
        /// OneWayToSource with the PropertyChanged trigger pushes every window move or resize into
        /// the view model immediately, and the view model never moves the window.
        /// </summary>
        private void BindProperty(AlignmentPanelViewModel viewModel, Window window, string vmPropertyPath,
            DependencyProperty windowProperty)
        {
            var binding = new Binding(vmPropertyPath)
            {
                Source = viewModel,
                Mode = BindingMode.OneWayToSource, // The target (window) drives the source (viewModel)
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };

            // This replaces any existing binding or local value on the window property; the
            // window's current value is written to the source at once.
            window.SetBinding(windowProperty, binding);
        }
    }
}
