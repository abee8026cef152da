/*
 * Code-behind for the start window: pressing the left mouse button drags it, and once it has
 * loaded it tells its ViewModel data context to switch its status on.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DistanceBetweenPoints.Common.MultilangManagerNS;

namespace DistanceBetweenPoints
{

    /// <summary>
    /// Логика взаимодействия для StartWindow.xaml
    /// </summary>
    public partial class StartWindow : Window
    {
        // Constructor
        public StartWindow()
        {
            // Makes sure the behaviors assembly is loaded before the layout
            new Microsoft.Xaml.Behaviors.DefaultTriggerAttribute(typeof(System.Windows.Trigger), typeof(Microsoft.Xaml.Behaviors.TriggerBase), null);
            InitializeComponent();
        }
        // Methods
        private void MainWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove may only be called while the left button is down, and this check ensures
            // that.
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }
        /// <summary>
        /// A DataContext that is null or not a ViewModel is skipped by the conditional cast.
        /// </summary>
        private void StartWindow_Loaded(object sender, RoutedEventArgs e)
        {
            (DataContext as ViewModel)?.StatusOn();
        }

    }
}
