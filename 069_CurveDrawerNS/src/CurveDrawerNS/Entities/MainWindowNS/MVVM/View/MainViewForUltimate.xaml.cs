/*
 * Once the control has loaded, binds its host window's position and size into the
 * MainWindowViewModel data context and then takes keyboard focus. The binding is done in Loaded
 * because the hosting window and the data context may not be reachable during construction.
 */
using System.Windows;
using System.Windows.Controls;

namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.View
{
    public partial class MainViewForUltimate : UserControl
    {
        public MainViewForUltimate()
        {
            
            var resourceNames = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceNames();
            
            InitializeComponent();

            Loaded += OnLoaded;
        }
        private void OnLoaded(object sender,RoutedEventArgs r)
        {
            // Bindings are made before focusing; if either the window or the view model is
            // missing, only the focus step takes effect.
            buildTranslateBinding(sender);
            Focus();
        }
        private void Focus()
        {
            // Keyboard focus is refused by an element that is not focusable, so the flag is set
            // first.
            Focusable = true;
            System.Windows.Input.Keyboard.Focus(this);
        }
        private void buildTranslateBinding(object sender)
        {
            var window = Window.GetWindow(this);
            if (window is null)
            {
                return;
            }

            if (DataContext is not MainWindowViewModel viewModel)
            {
                return;
            }

            buildOneBinding(viewModel, window, "Top", Window.TopProperty);
            buildOneBinding(viewModel, window, "Height", FrameworkElement.HeightProperty);
            buildOneBinding(viewModel, window, "Left", Window.LeftProperty);
            buildOneBinding(viewModel, window, "Width", FrameworkElement.WidthProperty);
        }

        private void buildOneBinding(MainWindowViewModel innerViewModel, Window window,
            string targetPropertyPathString, DependencyProperty dependencyProperty)
        {
            // OneWayToSource with the PropertyChanged trigger writes every change of the window
            // property into the view-model property of the same name; nothing flows back, so the
            // view model cannot move or resize the window.
            var currentBinding = new System.Windows.Data.Binding(targetPropertyPathString) {Source = innerViewModel, Mode = System.Windows.Data.BindingMode.OneWayToSource, UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged};
            window.SetBinding(dependencyProperty, currentBinding);
        }

    }
}
