/*
 * Code-behind for the main window: its constructor only loads the XAML layout. MainWindowLauncher
 * fills its two content hosts and shows it.
 */
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurveDrawerNS.Entities.MainWindowNS.MVVM.ViewModel;

namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.View
{
    /// <summary>
    /// Логика взаимодействия для MainWindow.xaml
    /// </summary>
    public partial class MainWindowView
    {
        public MainWindowView()
        {
            InitializeComponent();
        }
    }
}
