/*
 * Code-behind for the update dialog: OK stores IsOkPressed in WindowSuccessResult and closes,
 * while every other way of closing is turned into IsCancelPressed by the Closed handler, which
 * then refreshes the ribbon.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using MultiLan;

namespace AI.RevitFloorIsogypsumGenerator.Views.WPF
{
    public partial class IsogypsumsUpdateWindow : Window
    {
        public WindowState WindowSuccessResult = Views.WindowState.None;
        public IsogypsumsUpdateWindow()
        {
            WindowSuccessResult = Views.WindowState.None;
            // Reading these static members loads the types that define them before
            // InitializeComponent parses the XAML; the values themselves are discarded.
            var temp1 = EnvironmentTextBox.EnvTextBox.UnitTypeProperty;
            var temp2 = EnvironmentTextBox.EnvTextBox.RevitDocumentProperty;
            var temp3 = Assembly.GetExecutingAssembly().GetName().Name;
            this.Icon = ResourceConfigurator.Icon;
            InitializeComponent();
        }

        private void OkOnClick(object sender, RoutedEventArgs e)
        {
            WindowSuccessResult = Views.WindowState.IsOkPressed;
            Close();
        }

        private void CancelOnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Returns true only for values strictly above zero; zero, negatives and NaN give false.
        /// </summary>
        public bool IsOnlyPositiveWithoutZero(double value)
        {
            bool tempBool = value > 0.0d;
            return tempBool;
        }
        
        private void WindowClosed(object sender, EventArgs e)
        {
            if (WindowSuccessResult != Views.WindowState.IsOkPressed)
            {
                WindowSuccessResult = Views.WindowState.IsCancelPressed;
            }
            RibbonRefresher.RefreshApplicationWindow();
        }
    }
}
