/*
 * Code-behind for the modify-check-elevation panel shown for selected elevation text notes;
 * leaving it with the mouse focuses the checkbox, then returns focus to Revit.
 */
using ML2.NewPickObjectAndOptionsBar.Handlers;
using System.Windows.Controls;
using System.Windows.Input;

namespace ML2.NewPickObjectAndOptionsBar.View.OptionsBarViews
{
    public partial class ModifyCheckElevationView : StackPanel
    {
        public ModifyCheckElevationView()
        {
            InitializeComponent();
        }
        
        private void StackPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            checkBox.Focus();
            WindowHandlers.SetFocusToRevit();
        }
    }
}
