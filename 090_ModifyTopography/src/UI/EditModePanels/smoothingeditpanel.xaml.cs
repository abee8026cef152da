/*
 * Edits the smoothing rank in EditingSettings.SmoothingSettings. StartSmoothingEditMode, run by
 * the preview button or called directly, stores the rank, disables the primary window and picking,
 * and raises SmoothingModeHandler. The returned request is kept in
 * PluginSettings.ExternalEventRequest.
 */
using MLED;
using System.Windows;
using System.Windows.Controls;
using ModifyTopography.Common.Settings;
using ModifyTopography.Handlers.ExternalEvents.EditModeHandlers;
using ModifyTopography.UI.Tools;

namespace ModifyTopography.UI.EditModePanels
{
    public partial class SmoothingEditPanel : UserControl
    {
        public SmoothingEditPanel()
        {
            // Rank is read before InitializeComponent and applied after it. Setting
            // upDownControl.Value may fire upDownControl_ValueChanged, which writes Rank and
            // enables the preview button.
            var rank = EditingSettings.SmoothingSettings.Rank;

            InitializeComponent();
            upDownControl.Value = rank;
        }

        private void btnShowPreview_Click(object sender, RoutedEventArgs args)
        {
            PluginSettings.IsShowPreviewClicked = true;
            StartSmoothingEditMode();
        }

        public void StartSmoothingEditMode()
        {
            // Rank is stored again so that direct callers also use the current control value.
            EditingSettings.SmoothingSettings.Rank = upDownControl.Value;
            PluginSettings.PrimaryWindow.IsEnabled = false;
            PickObjectManager.IsEnabled = false;
            PluginSettings.ExternalEventRequest = SmoothingModeHandler.Instance.Raise();
        }

        private void upDownControl_ValueChanged(object sender, RoutedEventArgs args)
        {
            //Включаем кнопку только если изменяем ранг
            btnShowPreview.IsEnabled = true;
            EditingSettings.SmoothingSettings.Rank = upDownControl.Value;
        }
    }
}
