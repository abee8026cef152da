/*
 * Code-behind for a panel where the user sets an inflation degree with a slider or a text box. The
 * two stay in sync, and each slider change writes the degree, plus an angle derived from it, into
 * EditingSettings.InflationSettings. A degree of zero disables both the local preview button and
 * the primary window's apply button, and any other value enables them. Starting the mode disables
 * the primary window, turns off PickObjectManager's pick loop and raises the inflation external
 * event, keeping the request in PluginSettings.ExternalEventRequest.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ModifyTopography.Common.Settings;
using ModifyTopography.Extensions;
using ModifyTopography.Handlers.ExternalEvents.EditModeHandlers;
using ModifyTopography.UI.Tools;

namespace ModifyTopography.UI.EditModePanels
{
    public partial class InflationEditPanel : UserControl
    {
        public InflationEditPanel()
        {
            InitializeComponent();

            sliderInflationDegree.Value = 0;
            // The value was just set to 0, so the preview button starts disabled.
            btnShowPreview.IsEnabled = !sliderInflationDegree.Value.Equals(0);
        }

        private void sliderInflationDegree_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> args)
        {
            // Reaching the primary window throws if PluginSettings.PrimaryWindow is still null, so
            // the try lets the text and settings updates below run anyway.
            try
            {
                if (sliderInflationDegree.Value.Equals(0))
                {
                    btnShowPreview.IsEnabled = false;
                    PluginSettings.PrimaryWindow.btnApplyChanges.IsEnabled = false;
                }
                else
                {
                    btnShowPreview.IsEnabled = true;
                    PluginSettings.PrimaryWindow.btnApplyChanges.IsEnabled = true;
                }
            }
            catch { }
            // The handler can run before both named controls are assigned, so it stops here until
            // they exist.
            if (txbInflationDegree is null || sliderInflationDegree is null) return;

            txbInflationDegree.Text = sliderInflationDegree.Value.ToString();
            txbInflationDegree.SelectionLength = 0;
            // Moves the caret to the end of the new text so further typing appends rather than
            // inserts.
            txbInflationDegree.SelectionStart = txbInflationDegree.Text.Length;
            EditingSettings.InflationSettings.InflationDegree = sliderInflationDegree.Value;
            // Example: a degree of 50 and a degree of -50 both pass 90 to ToRadians, because the
            // sign is dropped after scaling by 1.8.
            EditingSettings.InflationSettings.AngleInflation = Extensions.Extensions.ToRadians(Math.Abs(EditingSettings.InflationSettings.InflationDegree * 1.8));
        }

        /// <summary>
        /// Lets through at most two digits, or a minus sign followed by at most two digits, so the
        /// box holds values from -99 to 99; a minus is only accepted while the box is empty. The
        /// checks look at the current text length, not the caret or selection, so a full box such
        /// as "-12" or "12" rejects every key.
        /// </summary>
        void txbInflationDegree_PreviewTextInput(object sender, TextCompositionEventArgs args)
        {
            TextBox textbox = sender as TextBox;

            if (!char.IsDigit(args.Text, 0) && !args.Text[0].Equals('-')) args.Handled = true;

            if (textbox.Text.Length > 0)
            {
                if (textbox.Text[0].Equals('-'))
                {
                    if (!(textbox.Text.Length < 3)) args.Handled = true;

                    if (!char.IsDigit(args.Text, 0)) args.Handled = true;
                }
                else
                {
                    if (!(textbox.Text.Length < 2)) args.Handled = true;
                    if (!char.IsDigit(args.Text, 0)) args.Handled = true;
                }
            }
        }

        private void txbInflationDegree_TextChanged(object sender, TextChangedEventArgs args)
        {
            if (txbInflationDegree is null) return;

            // Strips spaces, then parses; text that is not an integer, such as "-", leaves the
            // slider unchanged. When the parsed value differs from the slider's, the slider's
            // change handler rewrites the box as value.ToString().
            txbInflationDegree.Text = txbInflationDegree.Text.Replace(" ", string.Empty);

            try
            {
                sliderInflationDegree.Value = int.Parse(txbInflationDegree.Text);
            }
            catch { }
        }

        void txbInflationDegree_LostFocus(object sender, RoutedEventArgs args)
        {
            txbInflationDegree_Update();
        }

        void txbInflationDegree_MouseLeave(object sender, MouseEventArgs args)
        {
            txbInflationDegree_Update();
        }

        /// <summary>
        /// Replaces leftover entries ("-", "-0", "-00", "00" or nothing) with "0" when the box
        /// loses focus or the mouse leaves it; the resulting text change drives the slider to 0,
        /// which leaves the preview and apply buttons disabled.
        /// </summary>
        public void txbInflationDegree_Update()
        {
            if (txbInflationDegree is null) return;

            if (string.IsNullOrEmpty(txbInflationDegree.Text) || txbInflationDegree.Text.Equals("-") || txbInflationDegree.Text.Equals("-0") || txbInflationDegree.Text.Equals("-00") || txbInflationDegree.Text.Equals("00"))
                txbInflationDegree.Text = "0";
        }

        private void btnShowPreview_Click(object sender, RoutedEventArgs args)
        {
            // Zero means no inflation, so nothing is started.
            if (sliderInflationDegree.Value.Equals(0)) return;

            PluginSettings.IsShowPreviewClicked = true;
            StartInflationEditMode();
        }

        /// <summary>
        /// Disables the primary window and stops PickObjectManager's pick loop before raising the
        /// inflation external event; unlike the button handler it leaves
        /// PluginSettings.IsShowPreviewClicked as it is.
        /// </summary>
        public void StartInflationEditMode()
        {
            if (sliderInflationDegree.Value.Equals(0)) return;

            PluginSettings.PrimaryWindow.IsEnabled = false;
            PickObjectManager.IsEnabled = false;
            PluginSettings.ExternalEventRequest = InflationModeHandler.Instance.Raise();
        }
    }
}
