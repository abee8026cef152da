/*
 * Dialog window that reports the user's choice through IsOk: OK sets it true, and Cancel or Escape
 * set it false. Each of these then closes the window, and closing hands focus back to Revit.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.View.Others.AlignmentToolsViews.Windows
{
    public partial class CurveSettingsWindow
    {
        /// <summary>
        /// Read by the caller after the window closes; it stays false if the window is closed any
        /// other way.
        /// </summary>
        public bool IsOk = false;
        public CurveSettingsWindow()
        {
            // Forces EnvTextBox to initialize before the XAML loads.
            var _ = EnvironmentTextBox.EnvTextBox.UnitTypeProperty;
            InitializeComponent();
        }
        private void Btn_OnClickOk(object sender, RoutedEventArgs e)
        {
            IsOk = true;
            Close();
        }
        private void Btn_OnClickCancel(object sender, RoutedEventArgs e)
        {
            IsOk = false;
            Close();
        }
        private void OnWindowClosed(object sender, EventArgs e)
        {
            RevitWPFConnector.Common.UITools.WindowTools.SetFocusToRevit();
        }
        private void OnWindowKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key.Equals(Key.Escape))
            {
                IsOk = false;
                Close();
            }
        }
    }
}
