/*
 * Shows the curve settings dialog and reports through IsOk whether the user confirmed it. OK sets
 * IsOk to true, while Cancel and Escape set it to false, and all three close the window. On
 * creation the dialog tries to make the Revit window its owner, and closing it hands focus back to
 * Revit.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using AlignmentCreator.Common.Data;
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Others;
using Key = System.Windows.Input.Key;
using System.Reflection;

namespace AlignmentCreator.MVVM.Views.UserControls.Windows
{
    public partial class CurveSettingsWindow : Window
    {
        /// <summary>
        /// Gets or sets a value indicating whether process is Ok.
        /// </summary>
        public bool IsOk = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="CurveSettingsWindow"/> class.
        /// </summary>
        public CurveSettingsWindow(UIApplication uiapp)
        {
            // Reads and discards a static member of EnvTextBox, which makes that class's static
            // initialization run before InitializeComponent loads the markup.
            _ = EnvironmentTextBox.EnvTextBox.UnitTypeProperty;

            this.InitializeComponent();

            this.Title = LocalizationHelper.Translate("Filter");
            SetWindowIcon();

            try
            {
                // If no WindowProvider is available, or setting the owner throws, the window opens
                // without an owner.
                NordeZa.InterfaceTools.WindowTools.WindowProvider?.
                    SetRevitAsFather(this, uiapp);
            }
            catch { }
        }

        /// <summary>
        /// Sets window icon.
        /// </summary>
        private void SetWindowIcon()
        {
            this.Icon = MultiLan.ResourceConfigurator.Icon;
            if (Icon == null)
                try
                {
                    string assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
                    Icon = new BitmapImage(new Uri("pack://application:,,,/" + assemblyName + ";component/Resources/Icon2026.ico"));
                }
                catch
                {
                }
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            IsOk = true;
            this.Close();
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            IsOk = false;
            this.Close();
        }

        private void Window_Closed(object sender, EventArgs e) => WindowTools.SetFocusToRevit();

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Every key except Escape is ignored.
            if (!e.Key.Equals(Key.Escape))
                return;

            IsOk = false;
            this.Close();
        }

        private void Window_ContentRendered(object sender, EventArgs e) => WindowTools.SetAsForeground(this);
    }
}
