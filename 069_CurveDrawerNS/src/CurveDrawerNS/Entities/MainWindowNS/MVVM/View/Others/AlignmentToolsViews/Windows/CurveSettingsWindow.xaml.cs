/*
 * Code-behind for a dialog that reports its outcome through the public IsOk flag, which the caller
 * reads after the window closes. OK sets the flag to true, while Cancel and Escape set it to
 * false. The Closed handler hands keyboard focus back to Revit.
 */
using System.Windows;
using System.Windows.Input;
using EnvironmentTextBox;

namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.View.Others.AlignmentToolsViews.Windows
{
    /// <summary>
    /// Логика взаимодействия для CurveSettingsWindow.xaml
    /// </summary>
    public partial class CurveSettingsWindow : Window
    {
        /// <summary>
        /// This defaults to false, so closing the window any other way, such as with the title-bar
        /// button, reads as a cancel.
        /// </summary>
        public bool IsOk;

        public CurveSettingsWindow()
        {
            // Touching this static field loads EnvTextBox and runs its static setup before the
            // XAML is parsed.
            _ = EnvTextBox.UnitTypeProperty;

            InitializeComponent();
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            IsOk = true;

            Close();
        }
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            IsOk = false;

            Close();
        }

        private void CurveSptesWindowForm_Closed(object sender, System.EventArgs e)
        {
            RevitWPFConnector.Common.UITools.WindowTools.SetFocusToRevit();
        }

        private void CurveSptesWindowForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key.Equals(Key.Escape))
            {
                IsOk = false;

                Close();
            }
        }
    }
}
