/*
 * Modal-style settings window that records whether the user confirmed. OK sets IsOk to true;
 * Cancel and Escape set it to false. All three close the window, and closing hands focus back to
 * Revit.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.View.Others.AlignmentToolsViews.Windows
{
    /// <summary>
    /// Interaction logic for CurveSettingsWindow.xaml
    /// </summary>
    public partial class CurveSettingsWindow : Window
    {
        /// <summary>
        /// Stays false unless OK was pressed, so closing by any other route reads as a cancel.
        /// Callers check it after the window closes.
        /// </summary>
        public bool IsOk = false;
        public CurveSettingsWindow() 
        {
            // Touches EnvTextBox's static field so that type is loaded before the XAML is parsed.
            dynamic res = EnvironmentTextBox.EnvTextBox.UnitTypeProperty;
            InitializeComponent();
        }

        private void BtnOK_Click(Object sender, RoutedEventArgs e)
        {
            IsOk = true;
            this.Close();
        }

        private void BtnCancel_Click(Object sender, RoutedEventArgs e)
        {
            IsOk = false;
            this.Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            RevitWPFConnector.Common.UITools.WindowTools.SetFocusToRevit();
        }

        /// <summary>
        /// Escape behaves exactly like Cancel.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key.Equals(Key.Escape))
            {
                IsOk = false;
                this.Close();
            }
        }
    }
}
