/*
 * Code-behind for the main window; the constructor builds the window from its XAML markup and adds
 * no logic of its own.
 */
using MultiLan;
using System;
using System.Windows;

namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.View
{

    /// <summary>
    /// Interaction logic for MainWindowView.xaml
    /// </summary>
    public partial class MainWindowView : Window
    {
        public MainWindowView()
        {
            InitializeComponent();

        }

        private void Window_Closed(object sender, EventArgs e)
        {
            
        }

    }
}
