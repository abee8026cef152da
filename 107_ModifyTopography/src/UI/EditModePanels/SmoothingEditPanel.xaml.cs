/*
 * Code-behind for the smoothing panel. It keeps an up-down control's rank mirrored in
 * SmoothingSettings.Rank. Show Preview flags the preview request and calls StartSmoothingEditMode.
 * That method stores the rank, disables the main window and object picking, and raises the
 * smoothing external event.
 */
using ModifyTopography.Common.Settings;
using static ModifyTopography.Common.Settings.EditingSettings;
using ModifyTopography.Handlers.ExternalEvents.EditModeHandlers;
using ModifyTopography.UI.Tools;
using Button = System.Windows.Controls.Button;
using UserControl = System.Windows.Controls.UserControl;
using RoutedEventArgs = System.Windows.RoutedEventArgs;

namespace ModifyTopography.UI.EditModePanels
{
    public partial class SmoothingEditPanel : UserControl
    {
        public SmoothingEditPanel()
        {
            // Read before InitializeComponent because upDownControl_ValueChanged writes Rank and
            // could overwrite the saved value while the XAML loads.
            var rankValue = SmoothingSettings.Rank;
            
            InitializeComponent();
            
            upDownControl.Value = rankValue;
        }
        
        private void btnShowPreview_Click(object sender, RoutedEventArgs args)
        {
            PluginSettings.IsShowPreviewClicked = true;
            StartSmoothingEditMode();
        }
        
        /// <summary>
        /// Public, so it can start the mode without a preview click; in that case
        /// IsShowPreviewClicked is left unchanged here.
        /// </summary>
        public void StartSmoothingEditMode()
        {
            SmoothingSettings.Rank = upDownControl.Value;
            PluginSettings.PrimaryWindow.IsEnabled = false;
            PickObjectManager.IsEnabled = false;
            PluginSettings.ExternalEventRequest = SmoothingModeHandler.Instance.Raise();
        }
        
        private void upDownControl_ValueChanged(object sender, RoutedEventArgs args)
        {
            // Any rank change enables the preview button again.
            btnShowPreview.IsEnabled = true;
            SmoothingSettings.Rank = upDownControl.Value;
        }
    }
}
