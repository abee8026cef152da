/*
 * Code-behind for the check-elevation options bar view; it hands focus back to Revit when the
 * mouse leaves the panel.
 */
using System.Windows;
using System.Windows.Input;
using ML.NewPickObjectAndOptionsBar.Handlers;

namespace ML.NewPickObjectAndOptionsBar.View.OptionsBarViews
{
    public partial class CheckElevationView
    {
        public CheckElevationView()
        {
            InitializeComponent();
        }
        
        // Обработка события при уходе мыши с всей панели
        private void CheckElevationView_MouseLeave(object sender, MouseEventArgs e)
        {
            // Focus goes to the check box inside the panel first, before WindowHandlers returns it
            // to Revit.
            CheckElevationOnLevelFuncCheckBox.Focus();
            WindowHandlers.SetFocusToRevit();
        }
    }
}
