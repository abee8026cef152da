/*
 * Code-behind for the selection region panel. It shows the edit-sketch button only when the host
 * application's version number is 2022 or later. It starts sketch editing through an external
 * event while disabling the main window and object picking. It rebuilds the grid when the
 * invert-region box is checked.
 */
using System.Windows;
using System.Windows.Controls;
using ModifyTopography.Builders;
using ModifyTopography.Common.Settings;
using static ModifyTopography.Common.Settings.EditingSettings;
using ModifyTopography.SelectionRegion.EditSketch;
using ModifyTopography.UI.Tools;
using Button = System.Windows.Controls.Button;
using UserControl = System.Windows.Controls.UserControl;

namespace ModifyTopography.UI.EditModePanels
{
    public partial class SelectionRegionPanel : UserControl
    {
        /// <summary>
        /// Static, so it is shared by every panel instance; it is set when sketch editing starts
        /// and is not cleared here.
        /// </summary>
        public static bool EditSketchActive;
        
        public SelectionRegionPanel()
        {
            InitializeComponent();
            // VersionNumber must be a plain integer string; int.Parse throws otherwise.
            btnEditSketch.Visibility = int.Parse(GlobalSettings.Application.VersionNumber) < 2022 ? Visibility.Collapsed : Visibility.Visible;
        }
        
        private void btnEditSketch_Click(object sender, RoutedEventArgs args)
        {
            EditSketchActive = true;
            PluginSettings.PrimaryWindow.IsEnabled = false;
            PluginSettings.ExternalEventRequest = EditSketchHandler.Instance.Raise();
            PickObjectManager.IsEnabled = false;
        }
            
        private void checkBoxInvertRegion_Checked(object sender, RoutedEventArgs args)
        {
            GridSettings.InvertRegion = ((CheckBox) sender).IsChecked!.Value;
            // The setting is written first so that the rebuilt grid uses the new inversion.
            GridBuilder.CreateGrid(true);
        }
    }
}
