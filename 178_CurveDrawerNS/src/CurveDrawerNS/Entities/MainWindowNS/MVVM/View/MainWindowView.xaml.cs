/*
 * Window code-behind that builds its XAML content; its window-closed handler does no work.
 */
using System;
using System.Windows;


namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.View
{
    public partial class MainWindowView
    {
        public MainWindowView()
        {
            InitializeComponent();
        }
        private void OnWindowClosed(object sender, EventArgs e)
        {
        }
    }
}
