/*
 * Code-behind for the tool window that tracks whether it is still open; IClosebale lets the view
 * model close it without referencing the window type.
 */
using System;
using System.Windows;

namespace EnvTopo.Entities.RevitViewNS.MVVM.View
{
    public partial class RevitWindow : Window, IClosebale
    {
        private bool _isShown;

        public RevitWindow()
        {
            InitializeComponent();
            _isShown = true;
        }

        private void RevitWindow_OnContentRendered(object sender, EventArgs e)
        {
            _isShown = true;
        }

        private void RevitWindow_OnClosed(object sender, EventArgs e)
        {
            // Cleared once the window closes, which IsShown then reports to callers.
            _isShown = false;
        }

        public bool IsShown()
        {
            return _isShown;
        }
    }

    public interface IClosebale
    {
        void Close();
    }
}
