using System;
using Autodesk.Revit.UI;
using System.Windows.Input;

namespace AlignmentCreator.MVVM.Views.UserControls.Windows
{
    /// <summary>
    /// Curve settings window
    /// </summary>
    public partial class CurveSettingsWindow
    {

        public bool IsOk = false;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="uiapp"> Instance of Revit application </param>
        public CurveSettingsWindow(UIApplication uiapp)
        {
            // Reading this static property forces EnvTextBox's static setup to run before the XAML
            // creates its text boxes.
            var prop = EnvironmentTextBox.EnvTextBox.UnitTypeProperty; // block for unit initialization

            InitializeComponent();

            Title = Localizer.GetLocalizedText("Curve Settings");
            


            SetIcon();

            // Making Revit the owner window is optional; if it fails, the window still opens
            // unowned.
            try
            {
                // configure window
                NordeZa.InterfaceTools.WindowTools.WindowProvider?.SetRevitAsFather(this, uiapp);
            }
            catch
            {

            }
        }


        /// <summary>
        /// Set the setting of the icon
        /// </summary>
        private void SetIcon()
        {
            this.Icon = MultiLan.ResourceConfigurator.Icon;

            if (this.Icon == null)
            {
                try
                {
                    var assemblyNameString = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
                    this.Icon = new System.Windows.Media.Imaging.BitmapImage(new Uri($"pack://application:,,,/{assemblyNameString};component/{AlignmentCreator.Common.Data.Constants.IconName}"));
                }
                catch
                {

                }
            }
        }


        /// <summary>
        /// Handler for OK button clicked
        /// </summary>
        /// <param name="sender"> Sender of request. </param>
        /// <param name="e"> Event arguments. </param>
        private void OnOkClicked(object sender, System.Windows.RoutedEventArgs e)
        {
            // IsOk is the only result this window reports; callers read it after ShowDialog
            // returns.
            IsOk = true;

            Close();
        }

        /// <summary>
        /// Handler for Cancel button clicked
        /// <param name="sender"> Sender of request. </param>
        /// <param name="e"> Event arguments. </param>
        /// </summary>
        private void OnCancelClicked(object sender, System.Windows.RoutedEventArgs e)
        {
            IsOk = false;

            Close();
        }

        /// <summary>
        /// Handler for Window closed
        /// <param name="sender"> Sender of request. </param>
        /// <param name="e"> Event arguments. </param>
        /// </summary>
        private void OnLostFocus(object sender, EventArgs e)
        {
            // Despite its name, this handler is wired to Closed and gives focus back to Revit once
            // the window is gone.
            AlignmentCreator.Others.WindowTools.SetFocusToRevit();
        }

        /// <summary>
        /// Handler for keyboard buttons down
        /// </summary>
        /// <param name="sender"> Sender of request. </param>
        /// <param name="e"> Event arguments. </param>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key.Equals(Key.Escape))
            {
                IsOk = false;
                Close();
            }
        }

        /// <summary>
        /// Runs on ContentRendered, so the window is brought to the front once it is actually
        /// drawn.
        /// </summary>
        private void OnActivate(object sender, EventArgs e)
        {
            AlignmentCreator.Others.WindowTools.SetAsForeground(this);
        }
    }
}
